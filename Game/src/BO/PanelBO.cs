/*
 * A panel component: the shared layout plus its own event list.
 */
using System;
using System.Collections.Generic;

namespace Game.BO
{
    [Serializable]
    public class PanelBO : InterfaceComponentBO
    {
        public List<EventBO> LstEvents = new List<EventBO>();
    }
}
