/*
 * One weapon slot: the weapon's object, which is null when the slot is empty, and its kind.
 */
using System;
using UnityEngine;

namespace CoverShooter
{
    [Serializable]
    public struct WeaponDescription
    {
        public GameObject Item;
        public WeaponType Type;
    }
}
