/*
 * Empty component that marks an object as cover, which Actor.Cover refers to.
 */
using UnityEngine;

namespace CoverShooter
{
    public class Cover : MonoBehaviour
    {
    }
}
