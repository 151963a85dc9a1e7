/*
 * A serializable checkbox component that holds a selected flag, caption text, a group number,
 * texture names for the checked and unchecked looks, and a list of events.
 */
using System;
using System.Collections.Generic;

namespace Game.BO
{
	[Serializable]
	public class CheckboxBO : InterfaceComponentBO
	{
		private bool _selected;
		private String _text;
		private int _group;
		private string _uncheckedTextureName;
		private string _checkedTextureName;

		/// <summary>
		/// Created empty rather than null, so events can be added right away.
		/// </summary>
		public List<EventBO> LstEvents = new List<EventBO>();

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
		public bool Selected
		{
			get { return _selected; }
			set { _selected = value; }
		}
	}
}
