/*
 * An abstract, serializable model for turrets that adds a name and a WeaponBO to ModelBase.
 */
using System;
using Game.Base;

namespace Game.BO
{
	[Serializable]
	public abstract class TurretBO : ModelBase
	{
		private String _name;
		private WeaponBO _weapon;

		public String Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public WeaponBO Weapon
		{
			get { return _weapon; }
			set { _weapon = value; }
		}
	}
}
