/*
 * Holds one event command and up to six string parameters, stored as plain text. ButtonBO,
 * PanelBO, ListBO and ListItemBO each keep their events as a list of these.
 */
using System;

namespace Game.BO
{
    /// <summary>
    /// One command of an interface event and its parameters; parameters left out are "".
    /// </summary>
    [Serializable]
    public class EventBO
    {
        /// <summary>
        /// Each field starts as "" rather than null, so an event read with fewer parameters still
        /// compares cleanly as a string.
        /// </summary>
        private string _command = "";
        private string _parameter1 = "";
        private string _parameter2 = "";
        private string _parameter3 = "";
        private string _parameter4 = "";
        private string _parameter5 = "";
        private string _parameter6 = "";

        /// <summary>
        /// The setters store whatever they are given, null included; only the initialisers give the
        /// "" default.
        /// </summary>
        public string Command { get { return _command; } set { _command = value; } }
        public string Parameter1 { get { return _parameter1; } set { _parameter1 = value; } }
        public string Parameter2 { get { return _parameter2; } set { _parameter2 = value; } }
        public string Parameter3 { get { return _parameter3; } set { _parameter3 = value; } }
        public string Parameter4 { get { return _parameter4; } set { _parameter4 = value; } }
        public string Parameter5 { get { return _parameter5; } set { _parameter5 = value; } }
        public string Parameter6 { get { return _parameter6; } set { _parameter6 = value; } }
    }
}
