/*
 * Holds a character's team number, where equal numbers are allies, and the Cover it is using;
 * CharacterMotor adds one in Awake when it is missing.
 */
using UnityEngine;

namespace CoverShooter
{
    public class Actor : MonoBehaviour
    {
        [Tooltip("Team of the character; characters of the same side are allies.")]
        public int Side;

        [Tooltip("Cover the character is currently using, if any.")]
        public Cover Cover;
    }
}
