/*
 * One item of a ListBO: its text, an optional value, a selection flag and its own events.
 */
using System;
using System.Collections.Generic;

namespace Game.BO
{
    [Serializable]
    public class ListItemBO
    {
        private string _text;
        private string _value;
        private bool _selected;

        public List<EventBO> LstEvents = new List<EventBO>();

        /// <summary>
        /// Leaves Value null, so ListBO.GetSelectedValue returns null, not "", when this item is
        /// selected.
        /// </summary>
        public ListItemBO(string text)
        {
            _text = text;
        }

        public ListItemBO(string text, string value)
        {
            _text = text;
            _value = value;
        }

        public string Text { get { return _text; } set { _text = value; } }
        public string Value { get { return _value; } set { _value = value; } }
        public bool Selected { get { return _selected; } set { _selected = value; } }
    }
}
