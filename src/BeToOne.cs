/*
 * Swaps meshes in this object's hierarchy and prints mesh statistics. StartReplace maps each
 * model's name to the first mesh found under it. It then gives every child MeshFilter whose name
 * begins with that name the mapped mesh. GetMeshDats and Separate print vertex, UV, triangle and
 * normal counts of this object's own mesh.
 */
using System.Collections.Generic;
using UnityEngine;

public class BeToOne : MonoBehaviour
{
    [SerializeField]
    private GameObject[] models;

    private int indexStart;
    private int indexEnd;

    public void StartReplace()
    {
        // Lista 1
        MeshFilter[] meshBase = gameObject.GetComponentsInChildren<MeshFilter>();

        // Lista 2
        Dictionary<string, Mesh> meshSome = new Dictionary<string, Mesh>();
        for (int i = 0; i < models.Length; i++)
        {
           
            // Dictionary.Add throws if two models share a name, so model names must be unique.
            meshSome.Add(models[i].name, models[i].GetComponentInChildren<MeshFilter>().sharedMesh);
        }
        foreach (KeyValuePair<string, Mesh> data in meshSome)
        {
            for (int i = 0; i < meshBase.Length; i++)
            {
                // IndexOf == 0 is a prefix test: model "Rock" matches both "Rock" and "Rock_02". A
                // name that fits several models ends up with the mesh of the last one iterated.
                if (meshBase[i].name.IndexOf(data.Key) == 0)
                {

                    meshBase[i].sharedMesh = data.Value;
                }
            }

        }
    }

    public void GetMeshDats()
    {
        Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
        print(mesh.vertexCount);
        print(mesh.uv.Length);
        print(mesh.uv2.Length);
        print(mesh.uv3.Length);
        print(mesh.triangles.Length);
        print(mesh.normals.Length);
        print(mesh.subMeshCount);
        print(mesh.isReadable);
        print(mesh.indexFormat);
    }

    public void Separate()
    {
        // Reading .mesh rather than .sharedMesh gives this object its own copy of the mesh.
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        Vector3[] vertexs = mesh.vertices;
        int[] triangles = mesh.triangles;

        print(mesh.vertexCount);
        print(mesh.uv.Length);
        print(mesh.uv2.Length);
        print(mesh.uv3.Length);
        print(mesh.triangles.Length);
        print(mesh.normals.Length);
     
        GetComponent<MeshFilter>().mesh = mesh;

    }
}
