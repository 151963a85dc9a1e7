/*
 * Extends InterfaceComponentBO with a text box's state: OriginalText and Text are stored
 * separately alongside a TextIsWrapped flag, and no setter changes any other field, so keeping the
 * three in step is up to the code that sets them.
 */
using System;

namespace Game.BO
{
    [Serializable]
    public class TextBoxBO : InterfaceComponentBO
    {
        #region private variables
        private string _originalText;
        private string _text;
        private bool _textIsWrapped;
        #endregion

        #region methods
        #endregion

        #region properties
        public string OriginalText
        {
            get { return _originalText; }
            set { _originalText = value; }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public bool TextIsWrapped
        {
            get { return _textIsWrapped; }
            set { _textIsWrapped = value; }
        }
        #endregion

        #region fields
        #endregion

        #region constructor
        #endregion
    }
}
