/*
 * A serializable holder for a list of integer group IDs, created empty.
 */
using System;
using System.Collections.Generic;

namespace Game.BO
{
	[Serializable]
	public class UnitGroupBO
	{
		private List<Int32> _lstGroupIDs = new List<int>();

		public List<int> LstGroupIDs
		{
			get { return _lstGroupIDs; }
			set { _lstGroupIDs = value; }
		}
	}
}
