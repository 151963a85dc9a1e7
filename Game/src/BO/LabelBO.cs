/*
 * A serializable label component that keeps its current text next to a separate original text,
 * with nothing linking the two.
 */
using System;

namespace Game.BO
{
	[Serializable]
	public class LabelBO : InterfaceComponentBO
	{
		private string _originalText;
		private string _text;

		#region AccesorsMutators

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

		#endregion
	}
}
