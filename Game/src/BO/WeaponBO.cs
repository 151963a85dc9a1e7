/*
 * A serializable weapon class with no members.
 */
using System;

namespace Game.BO
{
    [Serializable]
    public class WeaponBO
    {
    }
}
