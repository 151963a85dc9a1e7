using System;
using System.Collections.Generic;

namespace Game.BO
{
    /// <summary>
    /// OriginalText keeps the text as loaded, so RestoreText can put it back after ReplaceString.
    /// </summary>
    [Serializable]
    public class ButtonBO : InterfaceComponentBO
    {
        private string _text;
        private string _originalText;

        public List<EventBO> LstEvents = new List<EventBO>();

        public string Text { get { return _text; } set { _text = value; } }
        public string OriginalText { get { return _originalText; } set { _originalText = value; } }
    }
}
