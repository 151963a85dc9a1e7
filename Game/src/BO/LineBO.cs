/*
 * A serializable interface component that adds no members to InterfaceComponentBO.
 */
using System;

namespace Game.BO
{
	[Serializable]
	public class LineBO : InterfaceComponentBO
	{
	}
}
