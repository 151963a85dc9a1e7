/*
 * Extends InterfaceComponentBO with radio button state: a selected flag, an integer group, text
 * and value strings, separate texture names for the checked and unchecked looks, and a list of
 * EventBO entries. Every property is a plain stored value.
 */
using System.Collections.Generic;

namespace Game.BO
{
    public class RadioButtonBO : InterfaceComponentBO
    {
        #region private variables
        private bool _selected;
        private int _group ;
        private string _text;
        private string _value;
        private string _uncheckedTextureName;
        private string _checkedTextureName;

        #endregion

        #region methods
        #endregion

        #region properties
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public int Group
        {
            get { return _group; }
            set { _group = value; }
        }

        public string CheckedTextureName
        {
            get { return _checkedTextureName; }
            set { _checkedTextureName = value; }
        }

        public string UncheckedTextureName
        {
            get { return _uncheckedTextureName; }
            set { _uncheckedTextureName = value; }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// Setting this changes only this button; clearing other buttons in the same Group is left
        /// to the caller.
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }
        #endregion

        #region fields
        /// <summary>
        /// Starts empty, not null, when the button is created.
        /// </summary>
        public List<EventBO> LstEvents = new List<EventBO>();
        #endregion

        #region constructor
        #endregion
    }
}
