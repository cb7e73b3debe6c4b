using UnityEngine;

/// <summary>
/// Freezes the child's current skinned pose into a static mesh on Targetmesh.
/// </summary>
public class Bakemesh : MonoBehaviour
{
    public MeshFilter Targetmesh;
    // Use this for initialization
    void Start()
    {
        Mesh baked_mesh = new Mesh();
        GetComponentInChildren<SkinnedMeshRenderer>().BakeMesh(baked_mesh);
        Targetmesh.sharedMesh = baked_mesh;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
