/*
 * Keeps one combined mesh of many breakable nodes, cutting a node's triangles when it is destroyed
 * and letting connected nodes collapse when they lose support. Damage or HideByName send
 * HideObject to every client. HideObject cuts the node's triangle ranges from each submesh and
 * starts DelayedDestroy. After two seconds, DelayedDestroy lowers the support count of each
 * connected node in other MergeMesh instances and hides those left with no support or no path to
 * an anchor, as found by FindRoot. Check swaps level-of-detail meshes by camera distance and
 * replays the cuts on the new mesh through HideObject(-1). Destroyed, kept in ascending order, is
 * the record every cut is rebuilt from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Needs a MeshFilter, MeshRenderer and PhotonView on the same object, and a DestroyHelper whose
/// mergeMeshes list is indexed by the mid values in connections.
/// </summary>
public class MergeMesh : MonoBehaviour
{
    // tree name
    [SerializeField]
    private string[] noDestroy;
    // mid, idの順に格納 接続するノード
    public Connections[] connections;
    // ノードの接続元の数を格納
    public int[] MeshConnectCount;

    //　接続ノードのTransformを格納
    public Transform[] Meshtrans;

    // ノードのindex
    [Serializable]
    public class IntW { public int[] i; }

    // meshのindex[index,index,index,index]
    [Serializable]
    public class IntW2 { public IntW[] i; }

    // 接続先のmeshのindexとノードのindex
    [Serializable]
    public class Connections
    {
        /// <summary>
        /// Index into DestroyHelper.mergeMeshes of each neighbour, or -1 for an anchor that
        /// FindRoot treats as ground.
        /// </summary>
        public int[] mid;
        /// <summary>
        /// Node index of each neighbour inside that MergeMesh, paired with mid by position.
        /// </summary>
        public int[] id;
    }

    [SerializeField]
    private IntW[] MeshIndex;

    // trisとmeshのindex　[trisIndex,meshIndex][trisIndex0,meshIndex0,trisIndex1,meshIndex1]の組の
    // [[index,index,index,index][index,index,index,index]]...[]の数はsubMeshの値
    [SerializeField]
    private IntW2[] MeshTrisIndex;

    [SerializeField]
    private int[] MTSub;

    [SerializeField]
    private int[] MTLod;

    // メッシュのトライアングル
    [SerializeField]
    private int[] MeshTris;

    /// <summary>
    /// Per LOD and submesh, how many triangles have already been cut ahead of each node; HideObject
    /// subtracts this from the stored start so ranges still point at the right place in the
    /// shrunken mesh.
    /// </summary>
    [SerializeField]
    // index0...indexの組の[[index],[index][index][index][index]
    private IntW2[] MeshTrisM;

    // メッシュの名前
    [SerializeField]
    private string[] MeshNames;

    // ノードのHP
    [SerializeField]
    private float[] MeshHealth;

    // ノードの最大HP
    [SerializeField]
    private float[] MeshMaxHealth;

    // ノードの座標 [index*7]が中心
    [SerializeField]
    private Vector3[] MeshRandomPoints;

    /// <summary>
    /// With isAsync off, HideObject writes the cut mesh back here, so returning to a LOD keeps its
    /// cuts.
    /// </summary>
    [SerializeField]
    private Mesh[] Lods = new Mesh[0];

    // LODの距離
    [SerializeField]
    private float[] distances = new float[] { 250, 530, 10000 };

    // 破壊したノードのindexを格納する
    public List<int> Destroyed = new List<int>();

    /// <summary>
    /// Snapshot of Destroyed for each LOD, taken when its mesh was last left, so a later return
    /// cuts only the nodes destroyed since; Awake creates four entries, which bounds the number of
    /// LODs.
    /// </summary>
    [SerializeField]
    private List<int[]> DestroyedAll = new List<int[]>();

    // 0秒 的な
    WaitForSeconds w0 = new WaitForSeconds(0);

    [SerializeField]
    private Material[] Materials;

    /// <summary>
    /// Resources paths of prefabs whose child MeshFilter holds each LOD mesh, indexed like Lods.
    /// </summary>
    [SerializeField]
    private string[] AsyncLods;

    private int[] mtii0 = new int[0];
    private int[] mtii1 = new int[0];
    private int[] mtii2 = new int[0];
    private int[] mtii3 = new int[0];

    // 壊された木を格納、削除
    public List<int> DelayDestroy = new List<int>();

    /// <summary>
    /// While true, LOD meshes are loaded on demand and arrive uncut; AsyncLodOff loads them all at
    /// once and clears this.
    /// </summary>
    [SerializeField]
    private bool isAsync = true;

    private MeshFilter meshFilter;
    private PhotonView photonView;

    // どのLodから始まるか
    [SerializeField]
    private int startIndex = 0;

    private DestroyHelper destroyHelper;

    // 距離計測
    private Vector3 campos;
    /// <summary>
    /// Squared distance to the main camera, compared as it is against distances times lodBias.
    /// </summary>
    private float dist;

    /// <summary>
    /// Shared by all instances so that only one asynchronous LOD load is awaited at a time;
    /// waitingHere marks the instance that holds it.
    /// </summary>
    private static bool waiting;
    private bool waitingHere;

    // An object disabled or destroyed during its LOD load releases the shared flag for the others.
    private void OnDisable()
    {
        if (waitingHere)
        {
            waiting = waitingHere = false;
        }
    }

    public int LodIndex;
    /// <summary>
    /// Scratch list of the nodes to cut in the current HideObject call, sized to the node count.
    /// </summary>
    private int[] Destroyc;
    /// <summary>
    /// Offsets from MeshTrisM, read for every cut node before any are updated, because positions in
    /// the current triangle array reflect only cuts from earlier calls.
    /// </summary>
    private int[] mtms = new int[0];
    private IntW[] mti = new IntW[0];
    private IntW[] mti0 = new IntW[0];
    private IntW[] mti1 = new IntW[0];
    private IntW[] mti2 = new IntW[0];
    private IntW[] mti3 = new IntW[0];

    /// <summary>
    /// Scratch shared by DelayedDestroy and FindRoot; each copies mid and id into locals before
    /// recursion can overwrite it.
    /// </summary>
    private Connections connection;

    // ノードの座標を取得
    public Vector3 GetCenter(int index)
    {
        // Each node owns seven points starting at index*7: the center, then six points used for
        // spawning effects. An index of -1 yields the origin.
        return index != -1 ? MeshRandomPoints[index * 7] : Vector3.zero;
    }

    /// <summary>
    /// Nodes named in noDestroy get an extra -1 entry in their connections and one more support, so
    /// FindRoot always finds an anchor through them and losing one neighbour never drops their
    /// count to zero.
    /// </summary>
    private void Awake()
    {
        if (enabled)
        {
            for (int j = 0; j < MeshNames.Length; j++)
            {
                bool inNoDestroy = false;
                string name = MeshNames[j];
                for (int k = 0; k < noDestroy.Length; k++)
                {
                    if (noDestroy[k] == name)
                    {
                        inNoDestroy = true;
                        break;
                    }
                }
                if (inNoDestroy)
                {
                    Connections cons = connections[j];
                    var mid = cons.mid;
                    var mr = new int[mid.Length + 1];
                    for (int k = 0; k < mid.Length; k++)
                    {
                        mr[k] = mid[k];
                    }
                    mr[mid.Length] = -1;
                    var id = cons.id;
                    var ir = new int[id.Length + 1];
                    for (int k = 0; k < id.Length; k++)
                    {
                        ir[k] = id[k];
                    }
                    ir[id.Length] = -1;
                    cons.mid = mr;
                    cons.id = ir;
                    connections[j] = cons;
                    MeshConnectCount[j]++;
                }
            }
            Destroyc = new int[Meshtrans.Length];
            mtms = new int[Meshtrans.Length];
            for (int i = 0; i < 4; i++)
            {
                DestroyedAll.Add(new int[0]);
            }
            meshFilter = GetComponent<MeshFilter>();
            photonView = GetComponent<PhotonView>();

            // Quality 1 skips LOD 0, and quality 0 skips LODs 0 and 1; Check never picks a LOD
            // below startIndex.
            if (QualitySettings.GetQualityLevel() == 1)
            {
                // HighQualityではないので、1からスタート
                startIndex = 1;
            }
            if (QualitySettings.GetQualityLevel() == 0)
            {
                // Lowなので、2からスタート
                startIndex = 2;

                // 最初のマテリアルだけ表示
                MeshRenderer mr = GetComponent<MeshRenderer>();
                // Only the first material is kept, so any further submeshes are not drawn.
                mr.sharedMaterials = new Material[] { mr.sharedMaterials[0] };
            }

            // systemMemorySize is in megabytes; with enough memory, every LOD from startIndex is
            // loaded up front and isAsync turns off.
            bool preload = isAsync && SystemInfo.systemMemorySize >= 600;
            if (preload)
            {
                AsyncLodOff(true, startIndex);
                Resources.UnloadUnusedAssets();
            }

            StartCoroutine(Check());
        }
    }

    /// <summary>
    /// The last distance becomes infinite so the farthest LOD matches any range. Higher quality
    /// levels stretch the second-to-last band: 530 becomes 1060 at level 1 and 2650 at levels 4 and
    /// 5.
    /// </summary>
    void Start()
    {
        destroyHelper = DestroyHelper.instance;
        distances[distances.Length - 1] = float.PositiveInfinity;
        switch (QualitySettings.GetQualityLevel())
        {
            case 0:
                break;
            case 1:
                distances[distances.Length - 2] *= 2;
                break;
            case 2:
                distances[distances.Length - 2] *= 3;
                break;
            case 3:
                distances[distances.Length - 2] *= 4;
                break;
            case 4:
                distances[distances.Length - 2] *= 5;
                break;
            case 5:
                distances[distances.Length - 2] *= 5;
                break;
        }
    }

    /// <summary>
    /// Every 0.1 seconds, picks the first LOD from startIndex whose limit exceeds the camera
    /// distance; if it differs from the current one, swaps the mesh and rebuilds the cuts on it.
    /// </summary>
    IEnumerator Check()
    {
        // Lodのチェック 木をplayerから見てどのくらいでLodを変更するか
        while (true)
        {
            campos = Camera.main.transform.position;
            dist = (transform.position - campos).sqrMagnitude;
            int qual;
            for (qual = startIndex; qual < Lods.Length; qual++)
            {
                if (dist < distances[qual] * QualitySettings.lodBias)
                {
                    if (LodIndex != qual)
                    {
                        if (isAsync)
                        {
                            // The load starts before the shared wait so it can progress while
                            // another instance finishes its own.
                            ResourceRequest resource= Resources.LoadAsync(AsyncLods[qual]);
                            while (waiting)
                            {
                                yield return w0;
                            }
                            waiting = waitingHere = true;
                            while (!resource.isDone)
                            {
                                yield return w0;
                            }
                            waiting = waitingHere = false;
                            meshFilter.sharedMesh = ((GameObject)resource.asset).GetComponentInChildren<MeshFilter>().sharedMesh;
                            Resources.UnloadUnusedAssets();
                        }
                        else
                        {
                            meshFilter.sharedMesh = Lods[qual];
                        }
                        // Records which nodes the outgoing mesh already has cut before switching
                        // away from it.
                        DestroyedAll[LodIndex] = Destroyed.ToArray();
                        LodIndex = qual;
                        if (Destroyed.Count > 0)
                        {
                            // A freshly loaded mesh has no cuts, so its MeshTrisM offsets are
                            // zeroed and every destroyed node is cut again. A cached mesh is recut
                            // only if nodes were destroyed since it was last shown.
                            if (isAsync || Destroyed.Count != DestroyedAll[LodIndex].Length)
                            {
                                if (isAsync)
                                {
                                    var ti = MeshTrisM[LodIndex];
                                    IntW[] i = ti.i;
                                    for (int j = 0; j < i.Length; j++)
                                    {
                                        IntW w = i[j];
                                        var x = w.i;
                                        for (int k = 0; k < x.Length; k++)
                                        {
                                            x[k] = 0;
                                        }
                                        w.i = x;
                                        i[j] = w;
                                    }
                                    ti.i = i;
                                    MeshTrisM[LodIndex] = ti;
                                }
                                HideObject(-1, default(PhotonMessageInfo));
                            }
                        }
                    }
                    break;
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    // ロードした破壊情報を反映する関数
    public void Load(int[] delaydestroy, int[] d)
    {
        bool anyNew = false;
        for (int i = 0; i < d.Length; i++)
        {
            if (!Destroyed.Contains(d[i]))
            {
                Destroyed.Add(d[i]);
                anyNew = true;
                MeshConnectCount[d[i]] = 0;
                Destroy(Meshtrans[d[i]].gameObject);
            }
        }
        if (anyNew)
        {
            HideObject(-1, default(PhotonMessageInfo)); 
        }
        DelayDestroy.AddRange(delaydestroy);
        for (int i = 0; i < delaydestroy.Length; i++)
        {
            StartCoroutine(DelayedDestroy(delaydestroy[i]));
        }
    }

	// RPCで飛ばすことが多いのでアトリビュートつけました
	// index は削除する木
    [PunRPC]
    public void HideObject(int index, PhotonMessageInfo info)
    {
        // Index -1 recuts every destroyed node not yet cut in the current mesh; any other index
        // destroys that one node. Out-of-range or already destroyed indices have no effect, so a
        // node hit by several RPCs is cut once.
        if (index < -1 || index >= MeshConnectCount.Length || index >= Meshtrans.Length)
            return;
        if (Destroyed.Contains(index))
            return;
        MeshFilter meshfilter = GetComponent<MeshFilter>();
        // MeshFilter.mesh gives this renderer its own mesh instance, so cutting does not change
        // the shared asset.
        Mesh mesh = meshfilter.mesh;
        Vector3[] vs = mesh.vertices;

        // mti holds each node's triangle start and last offset per submesh for this LOD; mti0
        // holds the triangles already cut ahead of each node.
        mti = MeshTrisIndex[LodIndex].i;

        mti0 = MeshTrisM[LodIndex].i;

        if (index != -1)
        {
            MeshConnectCount[index] = 0;
            DelayDestroy.Add(index);
            StartCoroutine(DelayedDestroy(index));
            for (int j = 0; j < 3; j++)
            {
                // Random.Range with ints excludes the upper bound, so each effect spawns at one of
                // the six points after the center.
                Pool.Spawn(4, MeshRandomPoints[UnityEngine.Random.Range(index * 7 + 1, index * 7 + 7)]);
            }
            Destroy(Meshtrans[index].gameObject);
        }
        int length=-1;
        int cutCount;
        if(index == -1)
        {
            if (isAsync)
            {
                // A freshly loaded mesh needs every destroyed node cut.
                cutCount = Destroyed.Count;
                Destroyc = Destroyed.ToArray();
            }
            else
            {
                // A cached mesh needs only the nodes missing from its snapshot.
                cutCount = 0;
                for (int i = 0; i < Destroyed.Count; i++)
                {
                    bool alreadyCut = false;
                    for (int j = 0; j < DestroyedAll[LodIndex].Length; j++)
                    {
                        if (Destroyed[i] == DestroyedAll[LodIndex][j])
                        {
                            alreadyCut = true;
                            break;
                        }
                    }
                    if (!alreadyCut)
                    {
                        Destroyc[cutCount++] = Destroyed[i];
                    }
                }
            }
        }
        else
        {
            if (Destroyed.Contains(index))
                return;
            // Destroyed stays in ascending order, which the single forward copy below relies on.
            int dex = -1;
            for (int j = 0; j < Destroyed.Count; j++)
            {
                if (Destroyed[j] > index)
                {
                    Destroyed.Insert(j, index);
                    dex = j;
                    break;
                }
            }
            if (dex == -1)
            {
                Destroyed.Add(index);
            }
            cutCount = 1;
            Destroyc[0] = index;
        }


        int[] tris;
        int[] keptTris;
        // Each submesh is rebuilt in one forward pass, copying the kept index runs between cut
        // ranges.
        for (int sm = 0; sm < mesh.subMeshCount; sm++)
        {
            tris = mesh.GetTriangles(sm);
            int[] nodeTris = mti[sm].i;
            mtii0 = mti0[sm].i;


            int subdex0 = 0;
            for (int i = 0; i < cutCount; i++)
            {
                // nodeTris holds pairs per node, triangle start then the offset of its last triangle
                // (one less than its count); a negative start means the node has no triangles in
                // this submesh.
                if (nodeTris[Destroyc[i] * 2] >= 0)
                {
                    // For example, a last offset of 4 means five triangles, or 15 indices, to
                    // drop.
                    subdex0 += (nodeTris[Destroyc[i] * 2 + 1] + 1) * 3;
                }
            }
            if (subdex0 > 0)
            {
                int keptCount = 0,copyFrom=0;
                keptTris = new int[tris.Length - subdex0];
                for (int i = 0; i < cutCount; i++)
                {
                    index = Destroyc[i];
                    // Taken before the loop below shifts any offsets.
                    mtms[i] = MeshTrisM[LodIndex].i[sm].i[index];
                }
                for (int i = 0; i < cutCount; i++)
                {
                    index = Destroyc[i];
                    // Position of the node's first triangle in the current array: the stored start
                    // minus the triangles already cut ahead of it.
                    length = nodeTris[index * 2];
                    length -= mtms[i];
                    subdex0 = nodeTris[index * 2 + 1] * 3;

                    if (length >= 0)
                    {

                        // For example, start 2 with last offset 0 copies indices 0 to 5, then
                        // skips 6 to 8 by setting copyFrom to 9.
                        for (int j = copyFrom; j < length * 3; j++)
                        {
                            keptTris[keptCount++] = tris[j];
                        }

                        copyFrom = length * 3 + subdex0 + 3;

                        subdex0 = MeshTrisIndex[LodIndex].i[sm].i[index * 2 + 1];

                        // Every node from this one on now sits that many triangles earlier; this
                        // assumes node ranges follow node order.
                        for (int j = index; j < mtii0.Length; j++)
                        {
                            mtii0[j] += subdex0 + 1;
                        }
                    }
                }

                mti0[sm].i = mtii0;

                // Copies the tail after the last cut range.
                for (int j = copyFrom; j < tris.Length; j++)
                {
                    keptTris[keptCount++] = tris[j];
                }
                mesh.SetTriangles(keptTris, sm);
            }
        }
        MeshTrisM[LodIndex].i = mti0;
        meshfilter.mesh = mesh;
        // Keeps the cut mesh, so a later return to this LOD reuses it instead of the uncut
        // original.
        if (!isAsync)
        {
            Lods[LodIndex] = mesh;
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Loads LOD meshes synchronously from Resources, from startindex when instance is true and all
    /// of them otherwise. It then shows the startindex LOD and switches Check to the Lods array.
    /// Lods must be at least as long as AsyncLods.
    /// </summary>
    public void AsyncLodOff(bool instance, int startindex = 0)
    {
        if (instance)
        {
            for (int i = startindex; i < AsyncLods.Length; i++)
            {

                Lods[i] = ((GameObject)Resources.Load(AsyncLods[i])).GetComponentInChildren<MeshFilter>().sharedMesh;
            }
        }
        else
        {
            for (int i = 0; i < AsyncLods.Length; i++)
            {
                Lods[i] = ((GameObject)Resources.Load(AsyncLods[i])).GetComponentInChildren<MeshFilter>().sharedMesh;
            }
        }
        GetComponent<MeshFilter>().sharedMesh = Lods[startindex];
        isAsync = false;
        LodIndex = startindex;
    }

    /// <summary>
    /// After two seconds, each neighbour loses one support and is hidden when none remain or when
    /// its remaining supports cannot reach an anchor. Hiding a neighbour starts its own
    /// DelayedDestroy, so collapse spreads in two-second steps.
    /// </summary>
    IEnumerator DelayedDestroy(int index)
    {
        yield return new WaitForSeconds(2);// Destroy delay
        DelayDestroy.Remove(index);
        connection = connections[index];
        int[] mid = connection.mid;
        int[] id = connection.id;
        for (int i = 0; i < mid.Length; i++)
        {
            if (mid[i] != -1)
            {
                MergeMesh mm = destroyHelper.mergeMeshes[mid[i]];
                // rootb is static and shared, so it is reset before each search and seeded with
                // the node being checked so the search never loops back to it.
                rootb.Clear();
                rootb.Add(mid[i] * 1000 + id[i]);
                if (--mm.MeshConnectCount[id[i]] == 0 || (!mm.FindRoot(id[i]) && mm.MeshConnectCount[id[i]] > 0))
                {
                    mm.HideObject(id[i], default(PhotonMessageInfo));
                }
            }
        }
    }
    /// <summary>
    /// Keys are mid*1000+id, which stay distinct only while node indices are below 1000.
    /// </summary>
    static List<int> rootb = new List<int>();
    /// <summary>
    /// Depth-first search through connections for a -1 entry. Destroyed nodes, with a count of 0,
    /// are dead ends, and rootb stops revisits so cycles end. Callers must clear rootb first.
    /// </summary>
    public bool FindRoot(int index)
    {
        if (MeshConnectCount[index] > 0)
        {
            connection = connections[index];
            int[] mid = connection.mid;
            int[] id = connection.id;
            for (int i = 0; i < mid.Length; i++)
            {
                if (mid[i] == -1)
                {
                    return true;
                }
                else
                {
                    if (!rootb.Contains(mid[i] * 1000 + id[i]))
                    {
                        MergeMesh mm = destroyHelper.mergeMeshes[mid[i]];
                        rootb.Add(mid[i] * 1000 + id[i]);
                        if (mm.FindRoot(id[i]))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the same name lookup as Damage, but destroys the node outright on every client.
    /// </summary>
    public void HideByName(string ObjName)
    {
        int node=-1;
        for (int k = 0; k < noDestroy.Length; k++)
        {
            if (noDestroy[k] == ObjName)
            {
                return;
            }
        }
        for (int i = 0; i < MeshNames.Length; i++)
        {
            if (MeshNames[i] == ObjName)
            {
                node = i;
                break;
            }
        }
        if (node != -1)
        {
           // On the receiving side, Photon supplies the PhotonMessageInfo argument itself.
           photonView.RPC("HideObject", PhotonTargets.All, node);
        }
    } 
    /// <summary>
    /// Returns the index of the node hit, or -1 for protected or unknown names.
    /// </summary>
    public int Damage(float amount, GameObject g, bool isMyPlayer)
    {
        int node = -1;
        for (int k = 0; k < noDestroy.Length; k++)
        {
            if (noDestroy[k] == g.name)
            {
                return -1;
            }
        }
        for (int i = 0; i < MeshNames.Length; i++)
        {
            if (MeshNames[i] == g.name)
            {
                node = i;
                break;
            }
        }
        if (node != -1)
        {
            // For example, 60 damage removes 0.5 health; only a value below zero, not exactly
            // zero, destroys the node.
            MeshHealth[node] -= amount / 120;

            if (MeshHealth[node] < 0)
            {
                // ここでRPCを呼び出して破壊
                photonView.RPC("HideObject", PhotonTargets.All, node);
            }
            else if (isMyPlayer)
            {
                // Only the local player's hits show the health bar and effects.
                GuiManager.instance.ShowTreeHealth(MeshHealth[node] / MeshMaxHealth[node], g.transform, MeshRandomPoints[node * 7], false, false);
                // パーティクル
                for (int i = 0; i < 3; i++)
                {
                    Pool.Spawn(3, MeshRandomPoints[UnityEngine.Random.Range(node * 7 + 1, node * 7 + 7)]);
                }
            }
        }
        else
        {
            // ほんとはリストの中にあるはず
            Debug.LogError("Dont Exist" + g.name + ", " + transform.name);
        }
        return node;
    }
}
