/*
 * A named collection of interface textures, with a lookup from a texture's name to its texture ID.
 */
using System.Collections.Generic;

namespace Game.BO
{
	public class TextureCollection_Interface
	{
		private string _name;
		public List<TextureBO> LstInterfaceTextures = new List<TextureBO>();

		public TextureCollection_Interface(string collectionName)
		{
			_name = collectionName;
		}

		/// <summary>
		/// Scans the list in order and returns the TextureID of the first name that matches
		/// exactly, so with duplicate names the earliest entry wins. Returns 0 when nothing matches
		/// or the list is empty.
		/// </summary>
		public int GetTextureByName(string name)
		{
			for (int i = 0; i < LstInterfaceTextures.Count; i++)
			{
				if (LstInterfaceTextures[i].Name == name)
				{
					return LstInterfaceTextures[i].TextureID;
				}
			}
			return 0;
		}

		#region AccesorsMutators

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		#endregion
	}
}
