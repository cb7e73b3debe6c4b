/*
 * Swaps the mesh shown by a mesh or skinned renderer according to the squared distance to the main
 * camera, polling in coroutines that wake about every 0.15 seconds. OnEnable picks the path:
 * skinned renderers use Check, mesh filters use Check2 with meshes already in Lods, and async
 * objects either preload their meshes from Resources and use Check2, or stream one level at a time
 * through Check3. Start runs after OnEnable, so the renderer fields it reads for the optional
 * material levels are already set. Two static members are shared by every instance: a cache of
 * diffuse material copies and a flag that lets only one streaming load finish at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LodScript : MonoBehaviour
{


    public Mesh[] Lods = new Mesh[0];

    /// <summary>
    /// Stores the caller's array itself, since arrays are reference types, so later edits by the
    /// caller change the levels used here.
    /// </summary>
    public void SetLods(Mesh[] _Lods)
    {
        Lods = _Lods;
    }

    /// <summary>
    /// Resources paths, one per level at the same index as Lods; each is loaded as a GameObject and
    /// the mesh of its first child MeshFilter is taken.
    /// </summary>
    [SerializeField]
    string[] AsyncLods;
    MeshFilter meshFilter;
    MeshRenderer meshRenderer;
    SkinnedMeshRenderer skinnedMeshRenderer;
    /// <summary>
    /// Squared-distance thresholds, one per level, scanned in order; the first one larger than the
    /// squared distance picks the level. Start replaces the last entry with infinity.
    /// </summary>
    public float[] distances = new float[] { 4000f, 400000f };
    /// <summary>
    /// Used only by Check, the skinned renderer path.
    /// </summary>
    public float Multiplier = 1f;
    /// <summary>
    /// Levels below this index are never chosen; quality levels 0 and 1 set it to 1.
    /// </summary>
    public int startIndex;

    [SerializeField]
    bool MaterialLod;

    /// <summary>
    /// One material array per level, filled only when MaterialLod is set.
    /// </summary>
    List<Material[]> materials = new List<Material[]>();

    [SerializeField]
    bool isAsync;

    /// <summary>
    /// For n levels, adds n-1 references to the renderer's own materials and then one array of
    /// diffuse copies for the last level, so with 3 levels entries 0 and 1 keep the originals and
    /// entry 2 holds the copies. If the renderer already shows the last mesh, the copies are
    /// applied at once.
    /// </summary>
    void CreateLodMaterials()
    {
        Material[] m = null;
        if (skinnedMeshRenderer)
        {
            m = skinnedMeshRenderer.sharedMaterials;
        }
        else
        {
            m = meshRenderer.sharedMaterials;
        }
        int i = 0;

        for (i = 0; i < Lods.Length - 1; i++)
        {
            materials.Add(m);
        }

        Material[] spriteMat = new Material[m.Length];

        for (i = 0; i < m.Length; i++)
        {
            Material diffuseCopy;
            // The static cache is keyed by source material, so every instance that uses the same
            // material shares a single copy.
            if (materialD.TryGetValue(m[i], out diffuseCopy))
            {
                spriteMat[i] = diffuseCopy;
            }
            else
            {
                diffuseCopy = Instantiate(m[i]);
                diffuseCopy.shader = Shader.Find("Mobile/Diffuse");
                materialD.Add(m[i], diffuseCopy);
                spriteMat[i] = diffuseCopy;
            }
        }

        materials.Add(spriteMat);

        if (skinnedMeshRenderer)
        {
            if (skinnedMeshRenderer.sharedMesh == Lods[Lods.Length - 1])
            {
                skinnedMeshRenderer.sharedMaterials = spriteMat;
            }
        }
        else if (meshFilter.sharedMesh == Lods[Lods.Length - 1])
        {
            meshRenderer.sharedMaterials = spriteMat;
        }
    }


    void Start()
    {
        if (MaterialLod)
        {
            CreateLodMaterials();
        }
        // With an infinite last threshold the scan always finds a level, so a far object falls
        // back to the last mesh.
        distances[distances.Length - 1] = Mathf.Infinity;

    }
    [SerializeField]
    int LodIndex;
    /// <summary>
    /// Shared by all instances and never cleared here.
    /// </summary>
    private static Dictionary<Material, Material> materialD = new Dictionary<Material, Material>();

    void OnEnable()
    {
        // A skinned renderer takes priority, and the method returns before the mesh filter fields
        // are read.
        skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        if (skinnedMeshRenderer)
        {

            StartCoroutine(Check());
            for (int i = 0; i < Lods.Length; i++)
            {
                if (skinnedMeshRenderer.sharedMesh == Lods[i])
                {
                    LodIndex = i;
                    break;
                }
            }
            return;
        }
        meshFilter = GetComponent<MeshFilter>();
        meshRenderer = GetComponent<MeshRenderer>();

        if (isAsync == false)
        {
            for (int i = 0; i < Lods.Length; i++)
            {
                if (meshFilter.sharedMesh == Lods[i])
                {
                    LodIndex = i;
                    break;
                }
            }
            StartCoroutine(Check2());
        }
        else
        {
            // Quality levels 0 and 1 skip level 0 entirely. Higher levels push the second-to-last
            // threshold out, for example 4000 times 3 gives 12000 at levels 4 and 5.
            // Only the first enable scales the threshold, so re-enabling does not grow it again.
            int level = qualityApplied ? -1 : QualitySettings.GetQualityLevel();
            // Set before the switch, so only the first enable reads the quality level; later
            // enables take level -1 and match no case.
            qualityApplied = true;

            switch (level)
            {
                case 0:
                    startIndex = 1;
                    break;
                case 1:
                    startIndex = 1;
                    distances[distances.Length - 2] *= 2f;
                    break;
                case 2:
                    distances[distances.Length - 2] *= 2.5f;
                    break;
                case 3:
                    distances[distances.Length - 2] *= 2.5f;
                    break;
                case 4:
                    distances[distances.Length - 2] *= 3f;
                    break;
                case 5:
                    distances[distances.Length - 2] *= 3f;
                    break;
            }

            // SystemInfo.systemMemorySize is in megabytes, so devices with at least 600 MB load
            // every level up front and then switch meshes directly. Smaller devices stream each
            // level when it is needed.
            bool isAsyncLod = isAsync && (SystemInfo.systemMemorySize >= 600) ? true : false;


            if (isAsyncLod)
            {
                AsyncLodOff(startIndex);

                for (int i = 0; i < Lods.Length; i++)
                {
                    if (meshFilter.sharedMesh == Lods[i])
                    {
                        LodIndex = i;
                        break;
                    }
                }
                StartCoroutine(Check2());
            }
            else
            {
                StartCoroutine(Check3());
            }

        }

        return;
    }

    /// <summary>
    /// Loads the level meshes synchronously from startIndex to the end of AsyncLods and writes them
    /// into Lods, which must be at least that long. It then shows level 0 and clears isAsync, so a
    /// later enable takes the synchronous path.
    /// </summary>
    public void AsyncLodOff(int startIndex = 0)
    {
        for (int i = startIndex; i < AsyncLods.Length; i++)
        {
            Lods[i] = ((GameObject)Resources.Load(AsyncLods[i])).GetComponentInChildren<MeshFilter>().sharedMesh;
        }
        GetComponent<MeshFilter>().sharedMesh = Lods[0];
        LodIndex = 0;
        isAsync = false;
    }
    [SerializeField]
    Mesh[] InsideMeshes;
    [SerializeField]
    MeshFilter[] InsideMeshFilters;
    Vector3 campos;
    float dist;
    /// <summary>
    /// With lodBias 1 and Multiplier 1, a camera 50 units away gives 2500, which is below 4000, so
    /// level 0 is chosen. At 100 units it gives 10000, which falls to the infinite last threshold
    /// and picks level 1. The mesh and materials are assigned only when the level changes.
    /// </summary>
    IEnumerator Check()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.05f);

            // Camera.main is read on every tick, so a change of main camera is picked up without
            // restarting the loop.
            campos = Camera.main.transform.position;
            dist = (transform.position - campos).sqrMagnitude;

            for (int i = startIndex; i < Lods.Length; i++)
            {
                if (dist < distances[i] * QualitySettings.lodBias * Multiplier)
                {
                    if (skinnedMeshRenderer.sharedMesh != Lods[i])
                    {
                        skinnedMeshRenderer.sharedMesh = Lods[i];

                        if (MaterialLod && materials.Count > 0)
                        {
                            skinnedMeshRenderer.sharedMaterials = materials[i];
                        }
                    }
                    break;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Same scan as Check, for a MeshFilter and without Multiplier.
    /// </summary>
    IEnumerator Check2()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.05f);

            campos = Camera.main.transform.position;
            dist = (transform.position - campos).sqrMagnitude;

            for (int i = startIndex; i < Lods.Length; i++)
            {
                if (dist < distances[i] * QualitySettings.lodBias)
                {
                    if (meshFilter.sharedMesh != Lods[i])
                    {
                        meshFilter.sharedMesh = Lods[i];
                        if (MaterialLod && materials.Count > 0)
                        {
                            meshRenderer.sharedMaterials = materials[i];
                        }
                    }
                    break;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Static, so it is shared by all instances; waitingHere records whether this instance is the
    /// one holding it.
    /// </summary>
    static bool waiting = false;
    bool waitingHere;
    bool qualityApplied;

    // An instance disabled or destroyed during its load releases the shared flag for the others.
    void OnDisable()
    {
        if (waitingHere)
        {
            waiting = waitingHere = false;
        }
    }

    /// <summary>
    /// LodIndex here records the level requested rather than the mesh shown. The request starts at
    /// once, but the coroutine then waits until no other instance holds the shared flag, takes the
    /// flag while its request completes, releases it, and assigns the loaded mesh.
    /// </summary>
    IEnumerator Check3()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.05f);

            campos = Camera.main.transform.position;
            dist = (transform.position - campos).sqrMagnitude;
            int i = 0;

            for (i = startIndex; i < Lods.Length; i++)
            {
                if (dist < distances[i] * QualitySettings.lodBias)
                {
                    if (LodIndex != i)
                    {
                        // Set before the load so the following ticks do not request the same level
                        // again.
                        LodIndex = i;

                        ResourceRequest rr = Resources.LoadAsync(AsyncLods[i]);
                        while (waiting)
                        {
                            yield return w0;
                        }

                        waiting = waitingHere = true;
                        while (!rr.isDone)
                        {
                            yield return w0;
                        }
                        waiting = waitingHere = false;
                        meshFilter.sharedMesh = ((GameObject)rr.asset).GetComponentInChildren<MeshFilter>().sharedMesh;
                        // Lets Unity free the previous level's mesh now that no filter references
                        // it.
                        Resources.UnloadUnusedAssets();
                    }
                    break;
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// One zero-second wait object reused by every loop iteration, so polling a load allocates
    /// nothing new.
    /// </summary>
    WaitForSeconds w0 = new WaitForSeconds(0f);
}
