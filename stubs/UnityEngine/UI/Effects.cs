// Stand-in for UnityEngine.UI's mesh effects: BaseMeshEffect, Shadow, Outline (enabled state only).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
    }

    public class Outline : Shadow
    {
    }
}
