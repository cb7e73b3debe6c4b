/*
 * Dresses a character with a hat, a skin material and a hair or hairless head mesh. Awake records
 * the renderers' starting meshes as the hair versions. It then takes hat and skin IDs from saved
 * values for a local model, or from Photon instantiation data for a networked one. RefreshClothes
 * swaps the hat under the head bone, switches head meshes through a LodScript or directly on the
 * LOD renderers, and applies per-hat pose arrays. LoadClothes and SaveClothes pair up to spawn
 * every hat for positioning and then store their transforms back into those arrays.
 */
using UnityEngine;

public class SkinManager : MonoBehaviour
{
    [SerializeField] Transform Head;
    [SerializeField] public bool isMan = true;
    [SerializeField] SkinnedMeshRenderer renderer;
    [SerializeField] SkinnedMeshRenderer rendererLod1;
    [SerializeField] SkinnedMeshRenderer rendererLod2;
    /// <summary>
    /// Filled in Awake from the renderers' starting meshes, so the hair branch of RefreshClothes
    /// restores whatever meshes the prefab began with.
    /// </summary>
    Mesh HairModel;
    Mesh HairModelLod1;
    Mesh HairModelLod2;
    [SerializeField] Mesh NoHairModel;
    [SerializeField] Mesh NoHairModelLod1;
    [SerializeField] Mesh NoHairModelLod2;
    [SerializeField] ClothItems clothItems;
    public int characterID = 0;

    /// <summary>
    /// These arrays are indexed by hat ID in step with clothItems.HatModels, and RefreshClothes
    /// reads all of them at the same index.
    /// </summary>
    [SerializeField] Vector3[] HatPoses;
    [SerializeField] Quaternion[] HatAngles;
    [SerializeField] Vector3[] HatScale;
    [SerializeField] bool[] NoHair;
    [SerializeField] LodScript lodScript;
    GameObject Hat;
    Transform[] Hats;

    /// <summary>
    /// When the fields are unassigned, falls back to the first child that has a SkinnedMeshRenderer
    /// and to the Animator's head bone.
    /// </summary>
    void Setup()
    {
        if (renderer == null)
            for (int i = 0; i < transform.childCount; i++)
            {
                renderer = transform.GetChild(i).GetComponent<SkinnedMeshRenderer>();
                if (renderer)
                {
                    break;
                }
            }
        if (Head == null)
            Head = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
    }

    void Awake()
    {
        Setup();
        HairModel = renderer.sharedMesh;
        if (rendererLod1)
        {
            HairModelLod1 = rendererLod1.sharedMesh;
        }
        if (rendererLod2)
        {
            HairModelLod2 = rendererLod2.sharedMesh;
        }
        PhotonView pView = GetComponent<PhotonView>();

        if (!pView)
        {
            RefreshClothes(SaveSystem.GetInt("Hat" + characterID));
            RefreshSkin(SaveSystem.GetInt("Skin" + characterID));

            renderer.quality = SkinQuality.Bone4;
        }
        else
        {
            // A networked copy reads its hat ID from slot 0 and its skin ID from slot 3; skin 0 is
            // skipped, which leaves the prefab's own material.
            RefreshClothes((int)pView.instantiationData[0]);

            int SkinID = (int)pView.instantiationData[3];
            if (SkinID != 0)
                RefreshSkin(SkinID);

        }
        lodScript = renderer.GetComponent<LodScript>();


        CoverShooter.CharacterMotor cm = GetComponent<CoverShooter.CharacterMotor>();
        // For the local player's own model, LOD switching is turned off. Each LodScript is
        // disabled and pinned to Lods[0], and each LODGroup is disabled with only its first
        // level's renderers enabled.
        if (cm && cm.isMyPlayer)
        {
            LodScript[] lodScripts = GetComponentsInChildren<LodScript>();
            foreach (LodScript ls in lodScripts)
            {
                ls.enabled = false;

                SkinnedMeshRenderer s = ls.GetComponent<SkinnedMeshRenderer>();
                if (s)
                {
                    s.sharedMesh = ls.Lods[0];
                }
                else
                {
                    ls.GetComponent<MeshFilter>().sharedMesh = ls.Lods[0];
                }
            }

            LODGroup[] LodGroups = GetComponentsInChildren<LODGroup>();
            foreach (LODGroup l in LodGroups)
            {
                l.enabled = false;
                LOD[] lods = l.GetLODs();
                foreach (LOD lo in lods)
                {
                    foreach (Renderer r in lo.renderers)
                    {
                        r.enabled = false;
                    }
                }
                foreach (Renderer r in lods[0].renderers)
                {
                    r.enabled = true;
                }
            }
        }
    }

    public void ShowHat(int id)
    {
        RefreshClothes(id);
    }

    public void ShowSkin(int id)
    {
        RefreshSkin(id);
    }


    public void RefreshSkin(int id)
    {
        renderer.sharedMaterial = clothItems.CharacterSkins[characterID].skinDats[id].SkinMaterial;
    }

    public void RefreshClothes(int hatID)
    {
        // Only one hat exists at a time: the previous instance is destroyed before the new one is
        // parented to the head bone.
        if (Hat != null)
            Destroy(Hat);
        Hat = Instantiate(clothItems.HatModels[hatID], Head);
        Transform t = Hat.transform;

        // Head meshes are swapped only when a hairless mesh is assigned. A hat whose NoHair entry
        // is true installs the three hairless meshes; any other hat restores the recorded hair
        // meshes.
        if (NoHairModel)
        {
            if (NoHair[hatID])
            {
                if (!lodScript)
                {
                    lodScript = renderer.GetComponent<LodScript>();
                }
                // A LodScript receives all three meshes as one array. Without one, the renderers
                // are set directly, and the write is skipped when the mesh is already in place.
                if (lodScript)
                {
                    lodScript.SetLods(new Mesh[] { NoHairModel, NoHairModelLod1, NoHairModelLod2 });
                }
                else if (renderer.sharedMesh != NoHairModel)
                {
                    renderer.sharedMesh = NoHairModel;
                    if (rendererLod1)
                    {
                        rendererLod1.sharedMesh = NoHairModelLod1;
                    }
                    if (rendererLod2)
                    {
                        rendererLod2.sharedMesh = NoHairModelLod2;
                    }
                }
            }
            else
            if (lodScript)
            {
                lodScript.SetLods(new Mesh[] { HairModel, HairModelLod1, HairModelLod2 });
            }
            else if (renderer.sharedMesh != HairModel)
            {
                renderer.sharedMesh = HairModel;
                if (rendererLod1)
                {
                    rendererLod1.sharedMesh = HairModelLod1;
                }
                if (rendererLod2)
                {
                    rendererLod2.sharedMesh = HairModelLod2;
                }
            }
        }
        if (t)
        {
            t.localPosition = HatPoses[hatID];
            t.localRotation = HatAngles[hatID];
            t.localScale = HatScale[hatID];
        }
    }

    public void LoadClothes()
    {
        Setup();
        Hats = new Transform[clothItems.HatModels.Length];
        bool init = false;
        // An empty HatPoses array marks first-time setup. All four arrays are sized to the hat
        // count, NoHair defaults to true, and the spawned hats keep their prefab transforms.
        if (HatPoses.Length < 1)
        {
            HatPoses = new Vector3[Hats.Length];
            HatAngles = new Quaternion[Hats.Length];
            HatScale = new Vector3[Hats.Length];
            NoHair = new bool[Hats.Length];
            for (int i = 0; i < NoHair.Length; i++)
            {
                NoHair[i] = true;
            }

            init = true;
        }


        for (int i = 0; i < Hats.Length; i++)
        {
            Hats[i] = Instantiate<GameObject>(clothItems.HatModels[i], Head).transform;
            Hats[i].name = Hats[i].gameObject.name + i;
            if (!init)
            {
                Hats[i].localPosition = HatPoses[i];
                Hats[i].localRotation = HatAngles[i];
                Hats[i].localScale = HatScale[i];
            }
        }
    }

    public void SaveClothes()
    {
        // Relies on LoadClothes having filled Hats; DestroyImmediate removes the helper hats at
        // once, including outside play mode.
        for (int i = 0; i < Hats.Length; i++)
        {
            HatPoses[i] = Hats[i].localPosition;
            HatAngles[i] = Hats[i].localRotation;
            HatScale[i] = Hats[i].localScale;
            DestroyImmediate(Hats[i].gameObject);
        }
    }
}
