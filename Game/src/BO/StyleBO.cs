/*
 * A serializable, named visual style that holds border, background, text and list-item colours as
 * TV_COLOR values, a background-visible flag, a text alignment and a font. Every member is a plain
 * get/set pair with no checks.
 */
using System;
using MTV3D65;

namespace Game.BO
{
	[Serializable]
	public class StyleBO
	{
		private String _name;
		private TV_COLOR _borderColor;
		private TV_COLOR _backgroundColor;
		private bool _backgroundVisible;
		private TV_COLOR _textColor;
		/// <summary>
		/// The alignment is a free string, and this class does not limit which values it may take.
		/// </summary>
		private String _textAlignment;
		private FontBO _font;
		private TV_COLOR _listItemColor;

		#region AccesorsMutators

		public TV_COLOR ListItemColor
		{
			get { return _listItemColor; }
			set { _listItemColor = value; }
		}

		public FontBO Font
		{
			get { return _font; }
			set { _font = value; }
		}

		public String TextAlignment
		{
			get { return _textAlignment; }
			set { _textAlignment = value; }
		}

		public TV_COLOR BackgroundColor
		{
			get { return _backgroundColor; }
			set { _backgroundColor = value; }
		}

		public bool BackgroundVisible
		{
			get { return _backgroundVisible; }
			set { _backgroundVisible = value; }
		}

		public TV_COLOR TextColor
		{
			get { return _textColor; }
			set { _textColor = value; }
		}

		public TV_COLOR BorderColor
		{
			get { return _borderColor; }
			set { _borderColor = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		#endregion
	}
}
