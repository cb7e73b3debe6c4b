/*
 * Manages tree and lightmap edits for one terrain through a static instance set in Awake.
 * DeleteTree and RemoveShadow only queue their input and start a coroutine if none is pending.
 * Wait sinks the queued trees after 0.05 s, and Wait2 paints the queued polygons into a copy of
 * the terrain lightmap after 0.5 s. Repair, run from Awake, moves trees back to the positions of
 * matching TreeScript objects, and CreateImpostor gives a GameObject the mesh and material set for
 * a tree's prototype.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManageShadowOnTerrain : MonoBehaviour
{
    private static ManageShadowOnTerrain instance;
    private Terrain terrain;
    List<Vector3[]> PolyChecks = new List<Vector3[]>();
    [SerializeField]
    TreeInstance[] treeInstances;
    [SerializeField]
    TreeScript[] repairTrees;
    List<int> HideTree = new List<int>();
    [SerializeField]
    Color fillcolor;
    public bool Edit;

    [SerializeField]
    Mesh[] TreeMeshes;

    [SerializeField]
    Material[] TreeMaterials;

    /// <summary>
    /// Needs Awake to have run, since it reads the static instance. RGB is scaled by 0.9 and alpha
    /// is kept, so (1, 0.5, 0.2) becomes (0.9, 0.45, 0.18). Reading mr.material gives the renderer
    /// its own material instance.
    /// </summary>
    public static void CreateImpostor(GameObject obj, int id)
    {
        MeshFilter mf = obj.AddComponent<MeshFilter>();
        MeshRenderer mr = obj.AddComponent<MeshRenderer>();

        var terrainData = instance.terrain.terrainData;
        var td = terrainData.treeInstances[id];
        GameObject prefab = terrainData.treePrototypes[td.prototypeIndex].prefab;

        mf.sharedMesh = instance.TreeMeshes[td.prototypeIndex];

        mr.material = instance.TreeMaterials[td.prototypeIndex];

        Color c = td.color;
        c.r = c.r * 0.9f;
        c.g = c.g * 0.9f;
        c.b = c.b * 0.9f;
        mr.material.color = c;
    }


    /// <summary>
    /// Not null while a batch is pending; calls made in that time only add to the lists.
    /// </summary>
    Coroutine waitc, waitc2;

    void Awake()
    {
        // The lightmap copy is static, so it is cleared here to force a fresh copy for this
        // terrain.
        texture = null;
        instance = this;
        terrain = GetComponent<Terrain>();
        Repair();
        enabled = false;
    }

    public void CopyTreeInstances()
    {
        terrain = GetComponent<Terrain>();
        treeInstances = terrain.terrainData.treeInstances;

    }

    /// <summary>
    /// Tree ids are indices into the terrain's tree instance array; deletions within 0.05 s are
    /// applied as one batch.
    /// </summary>
    public static void DeleteTree(int id)
    {
        if (instance.terrain != null)
        {
            instance.HideTree.Add(id);

            if (instance.waitc == null)
            {
                instance.waitc = instance.StartCoroutine(instance.Wait());
            }
        }
    }

    IEnumerator Wait()
    {

        yield return new WaitForSeconds(0.05f);

        Terrain t = Terrain.activeTerrain;
        TerrainData d = instance.terrain.terrainData;
        TreeInstance[] v = d.treeInstances;

        for (int j = 0; j < HideTree.Count; j++)
        {
            // Tree positions are normalized to terrain size, as Repair shows, so this moves a tree
            // 200 terrain heights downward and out of view without removing it from the array.
            v[HideTree[j]].position = v[HideTree[j]].position + Vector3.down * 200f;
        }

        // The edited array is assigned back through the property, which is how the terrain picks
        // up the new positions.
        d.treeInstances = v;
        instance.terrain.terrainData = d;

        HideTree.Clear();
        instance.waitc = null;
    }

    IEnumerator Wait2()
    {

        yield return new WaitForSeconds(0.5f);

        LightmapData[] m = LightmapSettings.lightmaps;
        // The lightmap is copied only once; later batches paint onto the same copy.
        if (!texture)
        {
            var lmap = m[instance.terrain.lightmapIndex].lightmapColor;
            texture = new Texture2D(lmap.width, lmap.height, lmap.format, false);

            Graphics.CopyTexture(lmap, texture);
        }
        // Pixels per world unit on each axis. For a 1000 by 1000 terrain and a 1024 pixel lightmap
        // both are 1.024, and sx is 1.
        float widthScale = texture.width / terrain.terrainData.size.x;
        float heightScale = texture.height / terrain.terrainData.size.z;
        Vector3 terrainpos = terrain.GetPosition();
        float sx = terrain.terrainData.size.x/ terrain.terrainData.size.z;

        for (int i=0;i< PolyChecks.Count;i++)
        {

            Vector3[] poly = PolyChecks[i];
            float minX = poly[0].x;
            float maxX = minX;
            float minZ = poly[0].z;
            float maxZ = minZ;

            for (int j=1; j< poly.Length; j++)
            {
                float v = poly[j].x;
                if (minX > v)
                    minX = v;
                if (maxX < v)
                    maxX = v;

                v =poly[j].z;
                if (minZ > v)
                    minZ = v;
                if (maxZ < v)
                    maxZ = v;
            }

            // The colour at the polygon's bounding-box min corner becomes the fill for every pixel
            // inside it.
            Color c = texture.GetPixel(Mathf.RoundToInt((minX - terrainpos.x) * sx * widthScale), Mathf.RoundToInt((minZ - terrainpos.z) * heightScale));

            // The pixel bounds are exclusive, so pixels on the max row and column are not tested.
            maxX= Mathf.RoundToInt((maxX - terrainpos.x) * widthScale);
            maxZ= Mathf.RoundToInt((maxZ - terrainpos.z) * heightScale);

            for (int z = Mathf.RoundToInt((minZ - terrainpos.z) * heightScale); z < maxZ; z++)
            {
                for (int x = Mathf.RoundToInt((minX - terrainpos.x) * widthScale); x < maxX; x++)
                {
                    
                    // Converts the pixel back to world x and z before the polygon test.
                    if (Pnpoly(ref poly, x / widthScale + terrainpos.x, z / heightScale + terrainpos.z))
                    {
                        texture.SetPixel(Mathf.RoundToInt(x * sx), z, c);
                    }
                }
            }
        }

        PolyChecks.Clear();

        
        // Apply uploads the painted pixels; the lightmap entry is then replaced with the copy.
        texture.Apply();

        m[instance.terrain.lightmapIndex].lightmapColor = texture;
        LightmapSettings.lightmaps = m;

        instance.waitc2 = null;
    }

    /// <summary>
    /// Even-odd ray test in the x and z plane: every edge that crosses the line at z to the right
    /// of x flips the result. For the unit square and point (0.5, 0.5), only the edge at x = 1
    /// qualifies, so the result is true.
    /// </summary>
    static bool Pnpoly(ref Vector3[] poly, float x, float z)
    {
        int c = poly.Length;
        int i, j;
        bool r = false;

        for (  i = 0, j = c - 1; i < c; j = i++)
        {
            if (((poly[i].z > z) != (poly[j].z > z))
                && (x < (poly[j].x - poly[i].x) * (z - poly[i].z) / (poly[j].z - poly[i].z) + poly[i].x))
            {
                r = !r;

            }
        }

        return r;
    }

    static Texture2D texture;

    /// <summary>
    /// Ignored if no instance exists or the polygon has fewer than 3 points; polygons added within
    /// 0.5 s share one repaint.
    /// </summary>
    public static void RemoveShadow(Vector3[] poly)
    {
        if (!instance || poly.Length < 3)
        {
            return;
        }

        instance.PolyChecks.Add(poly);

        if (instance.waitc2 == null)
        {
            instance.waitc2 = instance.StartCoroutine(instance.Wait2());
        }
    }

    /// <summary>
    /// Collects the scene's TreeScript objects for Repair to match by id.
    /// </summary>
    public void FillTrees()
    {
        repairTrees = FindObjectsOfType<TreeScript>();
    }

    /// <summary>
    /// Every tree index is checked against each TreeScript, and a match's world position is
    /// rewritten as a normalized offset. With the terrain at (100, 0, 100), size (1000, 600, 1000)
    /// and the object at (600, 300, 350), the result is (0.5, 0.5, 0.25). Trees without a match
    /// keep their position.
    /// </summary>
    public void Repair()
    {
        if (!terrain)
            terrain = GetComponent<Terrain>();
        TerrainData d = terrain.terrainData;
        TreeInstance[] t = d.treeInstances;
        Vector3 size = terrain.terrainData.size;

        for (int i = 0; i < d.treeInstanceCount; i++)
        {
            for (int j = 0; j < repairTrees.Length; j++)
            {
                if (repairTrees[j].id == i)
                {
                    Vector3 v = repairTrees[j].transform.position;
                    v -= terrain.GetPosition();
                    v.x = v.x / size.x;
                    v.y = v.y / size.y;
                    v.z = v.z / size.z;
                    t[i].position = v;

                    break;
                }
            }


        }

        d.treeInstances = t;
        terrain.terrainData = d;
    }
}
