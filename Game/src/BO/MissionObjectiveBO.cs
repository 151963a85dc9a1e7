/*
 * A mission objective that holds only its name.
 */
using System;

namespace Game.BO
{
    [Serializable]
    public class MissionObjectiveBO
    {
        private string _name;

        public string Name { get { return _name; } set { _name = value; } }
    }
}
