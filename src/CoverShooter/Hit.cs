/*
 * Pairs the attacking object with the damage it deals.
 */
using UnityEngine;

namespace CoverShooter
{
    public struct Hit
    {
        public GameObject Attacker;
        public float Damage;
    }
}
