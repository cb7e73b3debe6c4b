/*
 * Runs a pick-up item in the world. It stays listed in IngameManager while enabled, sets up its
 * look and physics once in Start, then polls its distance and line of sight from the main camera
 * in an endless loop. Far items have their children switched off, and items hidden behind geometry
 * are shown at the lower LOD start index. Close, visible, unblocked items show a GuiManager
 * pick-up button and are picked up automatically when the local player stands near. The added flag
 * tracks whether GuiManager holds a button for this item, and every path that clears it also
 * removes the button.
 */
using UnityEngine;
using System.Collections;
using CoverShooter;
using ExitGames.Client.Photon;

public class PickUpWeapon : MonoBehaviour {

    /// <summary>
    /// Shared yield instructions reused by every instance's loop, so waiting creates no new objects
    /// each tick.
    /// </summary>
    static WaitForSeconds w15 = new WaitForSeconds(1.5f);
    static WaitForSeconds w05 = new WaitForSeconds(0.5f);
    static WaitForSeconds w02 = new WaitForSeconds(0.2f);
    public int weaponID;
    public int allclip = -1;
    public int clip = -1;
    Transform camera;
    bool added;
    void OnEnable()
    {
        IngameManager.instance.PickUpWeapons.Add(transform);
    }

    void OnDisable()
    {
        IngameManager.instance.PickUpWeapons.Remove(transform);
    }

    IEnumerator Start()
    {
        // A weaponID of -1 marks a non-weapon item: it gets a random horizontal push between -40
        // and 40 on x and z, and uses its own child renderer and particles.
        if(weaponID == -1)
        {
            Rigidbody myRigidbody = GetComponent<Rigidbody>();
            if (myRigidbody)
            {
                myRigidbody.AddForce(new Vector3(Random.Range(-40, 40), 0, Random.Range(-40, 40)));
            }
            
            renderer = GetComponentInChildren<Renderer>();
            ps = GetComponentInChildren<ParticleSystem>().gameObject;
        }
        else
        {
            // The weapon index comes from the first instantiation datum; it is added to weaponID
            // and indexes Materials and Effects.
            object[] datas = GetComponent<PhotonView>().instantiationData;
            int Weapon = (int)datas[0];
            weaponID += Weapon;
            // Extra data carries ammo, slot 1 as allclip and slot 2 as clip (so at least three
            // entries are needed); the item then gets a rotation-locked, high-drag rigidbody and a
            // solid collider.
            if (datas.Length > 1)
            {
                allclip = (int)datas[1];
                clip = (int)datas[2];
                Rigidbody myRigidbody = gameObject.AddComponent<Rigidbody>();
                myRigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
                myRigidbody.drag = 6;
                GetComponent<Collider>().isTrigger = false;
                gameObject.AddComponent<DestroyRigidbody>();
            }
            ParticleSystem particles = GetComponentInChildren<ParticleSystem>();
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            // A prefab that already has particles keeps them; otherwise every renderer takes the
            // weapon's material and the weapon's effect is spawned as a child.
            if (particles)
            {
                ps = particles.gameObject;
            }
            else
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].sharedMaterial = Materials[Weapon];
                }
                ps = Instantiate(Effects[Weapon], transform) as GameObject;
            }
            // The first renderer drives the isVisible test in the loop, so the item needs at least
            // one renderer.
            renderer = renderers[0];
            renderers = null;
        }
        LodScript = GetComponentInChildren<LodScript>();
        // A missing LodScript is logged and then added, so the loop can always set startIndex.
        if(LodScript == null)
        {
            Debug.LogError("Nincs LodScriptje!!!", transform);
            LodScript = gameObject.AddComponent<LodScript>();
        }
        camera = Camera.main.transform;
        // Only the root collider is kept and child colliders are destroyed; if the root has none,
        // every collider is removed.
        Collider collider = GetComponent<Collider>();
        Collider[] baseColliders = GetComponentsInChildren<Collider>();
        for (int i = 0; i < baseColliders.Length; i++)
        {
            if (baseColliders[i] != collider)
            {
                Destroy(baseColliders[i]);
            }
        }
        collider = null;
        baseColliders = null;
        float dist = 0f;
        bool Disabled = false;
        // Wait 0.2 s while a button is shown, 1.5 s when the last distance exceeded 50 times the
        // LOD bias (100 units at bias 2), else 0.5 s; the first pass waits 0.5 s because dist
        // starts at 0.
        while (true)
        {
            if (added)
            {
                yield return w02;
            }
            else if (dist > 50f * QualitySettings.lodBias)
            {
                yield return w15;
            }
            else
            {
                yield return w05;
            }
            dist = Vector3.Distance(camera.position, transform.position);
            // Beyond 30 times the LOD bias (60 units at bias 2) the children are switched off;
            // Disabled makes this happen once rather than every tick.
            if(dist > 30f * QualitySettings.lodBias)
            {
                if (!Disabled)
                {
                    Disabled = true;
                    foreach (Transform item in transform)
                    {
                        item.gameObject.SetActive(false);
                    }
                }
                if (added)
                {
                    added = false;
                    GuiManager.instance.RemovePickUpButton(transform);
                }
            }
            else if(Physics.Raycast(camera.position, transform.position - camera.position, out hit, dist, layerMask) && hit.transform != transform)
            {
                // Reached when the ray from the camera hits something else first: the item is
                // shown at LOD index 1 and gets no button.
                if (Disabled)
                {
                    Disabled = false;
                    foreach (Transform item in transform)
                    {
                        item.gameObject.SetActive(true);
                    }
                }
                if(LodScript)
                    LodScript.startIndex = 1;
                if (added)
                {
                    added = false;
                    GuiManager.instance.RemovePickUpButton(transform);
                }
            }
            else
            {
                // Clear line of sight within range: the children are restored and LOD index 0 is
                // used.
                if (Disabled)
                {
                    Disabled = false;
                    foreach (Transform item in transform)
                    {
                        item.gameObject.SetActive(true);
                    }
                }
                if (LodScript)
                    LodScript.startIndex = 0;
                // A button needs the item within 8 units and rendered, a living local player not
                // in a vehicle, and either the build toggle off or a non-weapon item.
                if (dist < 8f && renderer.isVisible && CharacterMotor.myPlayer && CharacterMotor.myPlayer.IsAlive
                    && !CharacterMotor.myPlayer.VehicleMode && (!GuiManager.instance.buildBtn.isOn || weaponID == -1))
				{        
                    if (!added)
                    {
                        added = true;
                        GuiManager.instance.AddPickUpButton(transform);
                    }
                    if (IngameManager.myPlayer)
                    {
                        // Automatic pick-up happens when the player's position raised one unit is
                        // within 1.4 units; weapons also need an empty slot.
                        if(weaponID == -1)
							{if (Vector3.Distance(IngameManager.myPlayer.position + PickUpoffset, transform.position) < 1.4f)
                            {
                                GuiManager.instance.PickUp(transform, true);
                            }}
                        else if (CharacterMotor.myPlayer.emptySlot && Vector3.Distance(IngameManager.myPlayer.position + PickUpoffset, transform.position) < 1.4f)							{GuiManager.instance.PickUp(transform, true);}
                    }
                }
                else if (added)
                {
                    added = false;
                    GuiManager.instance.RemovePickUpButton(transform);
                }
            }
        }
    }

    /// <summary>
    /// If the item is destroyed while its button is shown, the button is removed so GuiManager does
    /// not keep this transform.
    /// </summary>
    void OnDestroy()
    {
        if (added)
        {
            added = false;
            GuiManager.instance.RemovePickUpButton(transform);
        }
    }
    [SerializeField]
    GameObject[] Effects;
    Renderer renderer;
    GameObject ps;
    LayerMask layerMask = -45057;

    public Material[] Materials;

    /// <summary>
    /// One hit record shared by all instances; each loop reads it right after its own raycast.
    /// </summary>
    static RaycastHit hit = new RaycastHit();

    /// <summary>
    /// Added to the player's position before the 1.4-unit pick-up distance test.
    /// </summary>
    static Vector3 PickUpoffset = new Vector3(0, 1f, 0);

    private LodScript LodScript;
}
