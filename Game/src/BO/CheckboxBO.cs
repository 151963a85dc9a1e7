using System;
using System.Collections.Generic;

namespace Game.BO
{
	[Serializable]
	public class CheckboxBO : InterfaceComponentBO
	{
		/// <summary>
		/// A plain flag; setting it neither swaps textures nor raises LstEvents.
		/// </summary>
		private bool _selected;
		private String _text;
		private int _group;
		private string _unchekcedTextureName;
		private string _chekcedTextureName;

		/// <summary>
		/// Created empty per checkbox, so events can be added without a null check.
		/// </summary>
		public List<EventBO> LstEvents = new List<EventBO>();

		public int Group
		{
			get { return _group; }
			set { _group = value; }
		}
		public string ChekcedTextureName
		{
			get { return _chekcedTextureName; }
			set { _chekcedTextureName = value; }
		}
		public string UnchekcedTextureName
		{
			get { return _unchekcedTextureName; }
			set { _unchekcedTextureName = value; }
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
