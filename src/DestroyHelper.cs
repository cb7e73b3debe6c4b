using UnityEngine;

/// <summary>
/// Scene registry of the houses. mergeMeshes is indexed by the mid of MergeMesh's baked connection
/// tables, so the scene must keep it in that order.
/// </summary>
public class DestroyHelper : MonoBehaviour
{
    public static DestroyHelper instance;

    public MergeMesh[] mergeMeshes;

    void Awake()
    {
        instance = this;
    }
}
