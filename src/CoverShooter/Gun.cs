/*
 * Ammo of one weapon: Clip is the loaded magazine and AllClip the reserve, and -1 means not set.
 * In Awake, if either one is negative, both are filled to MaxClip and MaxAllClip.
 */
using UnityEngine;

namespace CoverShooter
{
    public class Gun : MonoBehaviour
    {
        [Tooltip("Index of the weapon in WeaponItems.")]
        public int weaponID = -1;

        public bool isChainSaw;

        [Tooltip("Bullets in a full magazine.")]
        public int MaxClip = 30;

        [Tooltip("Reserve bullets of a fresh weapon.")]
        public int MaxAllClip = 90;

        public int Clip = -1;
        public int AllClip = -1;

        void Awake()
        {
            if (Clip < 0 || AllClip < 0)
            {
                fullAmmo();
            }
        }

        public void fullAmmo()
        {
            Clip = MaxClip;
            AllClip = MaxAllClip;
        }
    }
}
