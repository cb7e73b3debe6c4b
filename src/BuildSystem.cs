/*
 * Runs grid-based building around the local player. While building is on, it keeps fifteen preview
 * objects laid on a 5-unit grid with 3.75-unit levels, turns them to the camera's nearest quarter
 * turn, picks one by a raycast, tints them red or white, and on fire spawns the matching networked
 * piece through Photon. Edit mode swaps the previews for an edit panel over the targeted preview
 * or existing piece. On leaving, the panel's rotation and variation become a replacement piece.
 * Per-type choices in RotationId and VariationID, indexed by selectedObject, are shared by
 * previews, edit mode and spawning.
 */
using UnityEngine;

public class BuildSystem : MonoBehaviour
{
    /// <summary>
    /// Grid cell edge in world units; every vertical use multiplies it by 0.75, so 5 gives
    /// 3.75-unit levels.
    /// </summary>
    private float Snap = 5f;

    /// <summary>
    /// Added to the player position both for the grid lookup and as the raycast origin, so both
    /// start 3 units above the player.
    /// </summary>
    public Vector3 posOffset = new Vector3(0, 3, 0);

    public int selectedObject=0;
    /// <summary>
    /// Prefab name stems indexed by selectedObject (0 plane, 1 ramp, 2 wall, 3 roof). Spawned names
    /// add a variation number, previews prefix Fake and panels prefix Edit: Wall with variation 1
    /// gives Wall1, FakeWall1 or EditWall.
    /// </summary>
    string[] Objects = new string[] { "Plane", "Ramp", "Wall","Roof" };

    [SerializeField]
    float HeightOffset = 0.2f;//a levegőben lévő FakeObjects magassága

    /// <summary>
    /// Quarter-turn count 0..3 per type; RotateObject keeps walls at 0 or 2, and 2 makes
    /// SpawnObject move the wall one cell and turn it 180 degrees.
    /// </summary>
    public int[] RotationId = new int[4];//[plane,ramp,wall,roof]//Előző rotációk elmentése
    public int[] VariationID = new int[4];//Előző variációk elmentése

    /// <summary>
    /// Index i holds i*90 degrees, so a nearest-angle search over it yields an ID in the same 0..3
    /// scheme as RotationId.
    /// </summary>
    float[] rns = new float[] { 0, 90, 180, 270 };//wall rotációkhoz segédtömb

    /// <summary>
    /// One preview per FakePoses entry; loops bounded by FakeObjects.Length index FakePoses, so
    /// both arrays must keep the same length.
    /// </summary>
    Transform[] FakeObjects = new Transform[15]; //FakeObjectok listája

    /// <summary>
    /// Entries 0-8 are the player's level, 9 is one level up and 10-14 one level down; world
    /// offsets scale x and z by Snap and y by Snap*0.75.
    /// </summary>
    Vector3Int[] FakePoses = {
        new Vector3Int(0,0,0),//0.center
        new Vector3Int(0,0,1),//1.up
        new Vector3Int(1,0,0),//2.right
        new Vector3Int(0,0,-1),//3.down
        new Vector3Int(-1,0,0),//4.left
        new Vector3Int(1,0,1),//5.upright
        new Vector3Int(-1,0,1),//6.upleft
        new Vector3Int(-1,0,-1),//7.downleft
        new Vector3Int(1,0,-1),//8.downright
        new Vector3Int(0,1,0),//9.centerTop
        new Vector3Int(0,-1,0),//10.centerBottom
        new Vector3Int(0,-1,1),//11.upBottom
        new Vector3Int(1,-1,0),//12.rightBottom
        new Vector3Int(0,-1,-1),//13.downBottom
        new Vector3Int(-1,-1,0),//14.leftBottom
    };//FakeObjekctok pozícióinak eltérése a pozicíóhoz képest(megegyező x,z eltérést csak egy helyre raktunk mert egymásra merőlegesek)

    Quaternion[] FakeRotates = new Quaternion[] { Quaternion.Euler(0, 0, 0), Quaternion.Euler(0, 90, 0), Quaternion.Euler(0, 180, 0), Quaternion.Euler(0, 270, 0), };

    /// <summary>
    /// Reused hit buffer for RaycastNonAlloc; hits past 255 along one ray are dropped.
    /// </summary>
    RaycastHit[] results = new RaycastHit[255];

    /// <summary>
    /// Horizontal directions in the same index order as rns, so the index closest to the flattened
    /// camera forward becomes angleID.
    /// </summary>
    Vector3[] Angles = new Vector3[4] // casting for actual calculations
    {
        Vector3.forward,//0.
        Vector3.right,//90.
        Vector3.back,//180.
        Vector3.left//270.
    };

    /// <summary>
    /// Set in Awake to the last BuildSystem awakened; ColliderStart reads buildMaterial through it.
    /// </summary>
    public static BuildSystem instantiate;
    /// <summary>
    /// Wood stock; it only limits placement in battle royale and the two Breadinfection modes.
    /// </summary>
    int WoodCount = 0;

    public PhysicMaterial buildMaterial;

    /// <summary>
    /// Materials the previews render with; FakeColor rewrites their colour, so one call retints
    /// every preview at once.
    /// </summary>
    [SerializeField] private Material[] FakeMaterials;
    Color Red = new Color(1, 0, 0, 0.5f);
    Color White = new Color(1, 1, 1, 0.5f);

    private bool isOn;//be van e kapcsolva az építés

    
    
    public bool EditMode;
    private GameObject EditPanel;
    /// <summary>
    /// Edit panel position; Update leaves edit mode once the player is more than 10 units from it.
    /// </summary>
    private Vector3 EditObjectPos;
    /// <summary>
    /// Build rotation and variation saved when editing starts on an existing piece, or -1 when it
    /// starts on a preview; leaving edit mode restores them unless they are -1.
    /// </summary>
    private int lastRotationID;
    private int lastVariationID;
    /// <summary>
    /// Half a cell in x and z and half a level in y, (2.5, 1.875, 2.5) with Snap 5, subtracted so
    /// previews sit at cell centres.
    /// </summary>
    private Vector3 SnapOffset;

    Vector3 pos;
    /// <summary>
    /// Cell the previews were last laid around; Update compares it with NewGrid to decide when to
    /// respawn them.
    /// </summary>
    Vector3Int Grid;
    Vector3Int NewGrid;
    /// <summary>
    /// Preview targeted in the previous frame; firing only places once the same preview is targeted
    /// on a later frame too.
    /// </summary>
    private FakeObjectScript lastFos;
    private FakeObjectScript fos;
    /// <summary>
    /// Rebuilt by every Update raycast: editFos is the preview edit mode opens on, editCollided the
    /// existing piece behind it or null.
    /// </summary>
    private FakeObjectScript editFos;
    private GameObject editCollided;


    /// <summary>
    /// Toggles edit mode. Entering needs a preview targeted by the last Update, derives rotation,
    /// variation and flip from the existing piece hit or from the build settings, hides previews
    /// and spawns the panel. Leaving reads the panel back, replaces an existing piece when the new
    /// shape still connects, restores build settings and, when restart is true, brings the previews
    /// back.
    /// </summary>
    public void EditModeOn(bool restart)//építés módosítása
    {
        if (!EditMode)
        {
            // With no targeted preview nothing happens, so pressing Edit while aiming at nothing
            // has no effect.
            if (editFos)//ha van selectolva object
            {
                foreach (GameObject GuiObj in GuiManager.instance.EditModeOn)
                {
                    GuiObj.SetActive(true);
                }
                foreach (GameObject GuiObj in GuiManager.instance.EditModeOff)
                {
                    GuiObj.SetActive(false);
                }



                int rID = 0;
                bool flipped = false;



                        int vID ;


                        if (editCollided)
                        {
                            // Editing an existing piece must not change the current build
                            // selection, so the settings are saved here and put back when edit
                            // mode ends.
                            lastRotationID = RotationId[selectedObject];
                            lastVariationID = VariationID[selectedObject];

                            // The old piece is only hidden, so it can be shown again if the edit
                            // fails.
                            foreach (MeshRenderer meshRenderer in editCollided.GetComponentsInChildren<MeshRenderer>())
                            {
                                meshRenderer.enabled = false;
                            }
                            float ymodelrotation = editCollided.transform.eulerAngles.y;

                            float minDist = float.PositiveInfinity;
                            // Snaps the piece's yaw to the nearest quarter turn: 265 degrees is 5
                            // from 270, so rID becomes 3.
                            for (int i = 0; i < rns.Length; i++)
                            {
                                float dist = Mathf.Abs(Mathf.DeltaAngle(rns[i], ymodelrotation));
                                if (dist < minDist)
                                {
                                    minDist = dist;
                                    rID = i;
                                }
                            }

                            vID = editCollided.GetComponent<BuildObjScript>().vID;

                            // A wall more than 2 units from the targeted preview is passed as
                            // flipped; SpawnObject places flipped walls 5 units from their
                            // preview.
                            if(selectedObject==2 && Vector3.Distance(editFos.transform.position, editCollided.transform.position) > 2f)
                            {
                                flipped = true;
                            }
                            else
                            {
                                flipped = false;
                            }

                            EditObjectPos = editCollided.transform.position;
                        }
                        else
                        {
                            // -1 marks editing that began on an empty preview, so the panel's
                            // result becomes the new build setting.
                            lastRotationID = -1;
                            lastVariationID = -1;

                            if(selectedObject == 2)//rotation wall
                            {
                                // For walls the panel rotation comes only from the camera
                                // direction; the wall's own RotationId decides flipping instead.
                                rID = Mathf.Abs(angleID) % 4;

                                // A flipped wall's panel goes where SpawnObject would put it, one
                                // cell along the facing and turned half round: for rID 1 it sits 5
                                // units along +x and rID becomes 3.
                                if (RotationId[selectedObject] == 2)
                                {
                                    flipped = true;

                                    Vector3 deltaPos=Vector3.zero;

                                    switch (rID)//mennyivel rotálva van
                                    {
                                        case 0:
                                            deltaPos = new Vector3(0, 0, 5);
                                            break;
                                        case 1:
                                            deltaPos = new Vector3(5, 0, 0);
                                            break;
                                        case 2:
                                            deltaPos = new Vector3(0, 0, -5);
                                            break;
                                        case 3:
                                            deltaPos = new Vector3(-5, 0, 0);
                                            break;
                                    }
                                    rID = (rID + 2) % 4;

                                    EditObjectPos = editFos.transform.position + deltaPos;
                                }
                                else
                                {
                                    EditObjectPos = editFos.transform.position;
                                }
                            }
                            else
                            {
                                // Other types combine camera heading and chosen rotation: angleID
                                // 3 with RotationId 2 gives (3+2)%4 = 1.
                                rID = (Mathf.Abs(angleID) + RotationId[selectedObject]) % 4;
                                EditObjectPos = editFos.transform.position;
                            }
                            vID = VariationID[selectedObject];
                        }
                    





                    // Show(false) runs while EditMode is still false; with EditMode already true,
                    // Show would call EditModeOn(false) and leave edit mode before entering it.
                    Show(false);

                    EditMode = true;
                    // Only the wall panel is rotated here; the other panels get rID through Set.
                    EditPanel = Instantiate(Resources.Load("Edit" + Objects[selectedObject], typeof(GameObject))) as GameObject;
                    EditPanel.transform.position = EditObjectPos;
                    if (selectedObject == 2)
                    {
                        EditPanel.transform.rotation = Quaternion.Euler(0, rID * 90, 0);
                    }


                    // A panel may carry EditObjectScript, EditRampScript or both, and each one
                    // present receives the derived values.
                    EditObjectScript EOS = EditPanel.GetComponent<EditObjectScript>();
                    if (EOS)
                    {
                        EOS.Set(rID, vID, flipped);
                    }
                    EditRampScript ERS = EditPanel.GetComponent<EditRampScript>();
                    if (ERS)
                    {
                        ERS.Set(rID, vID);
                    }

                    



            }
        }
        else
        {

            EditMode = false;
            // Only the edit GUI is hidden here; the build GUI returns only when restart is true.
            foreach (GameObject GuiObj in GuiManager.instance.EditModeOn)
            {
                GuiObj.SetActive(false);
            }

            int rID = 0;
            Quaternion newRot = Quaternion.identity;

            //ki van
            EditObjectScript EOS= EditPanel.GetComponent<EditObjectScript>();
            if (EOS)
            {
                // RotationId is zeroed because newRot already holds the panel's absolute rotation;
                // otherwise SpawnObject would add further quarter turns, or shift and flip a wall
                // again.
                RotationId[selectedObject] = 0;
                if (selectedObject == 2)
                {
                    // A wall's stored rotation becomes 2 if the panel ended flipped and 0
                    // otherwise.
                    if (EOS.fliped)
                    {
                        rID = 2;
                    }
                    else
                    {
                        rID = 0;
                    }
                }
                else
                {
                    // Turns the panel's absolute rotation into one relative to the camera heading,
                    // wrapped to 0..3: rotationID 1 with angleID 3 gives -2, then 2.
                    int newRotationID = EOS.rotationID - angleID;
                    if (newRotationID < 0)
                    {
                        newRotationID=newRotationID + 4;
                    }
                    Debug.LogError("komex: " + newRotationID + ", " + EOS.rotationID + ", " + angleID);
                    rID = newRotationID;
                }

                // The spawn rotation is absolute and does not involve angleID.
                newRot =Quaternion.Euler(0, EOS.rotationID * 90, 0);


                VariationID[selectedObject] = EOS.id;
            }

            EditRampScript ERS=EditPanel.GetComponent<EditRampScript>();
            if (ERS)
            {
                // Same relative conversion for ramp panels.
                int newRotationID = ERS.rotationID - angleID;
                if (newRotationID < 0)
                {
                    newRotationID = newRotationID + 4;
                }
                RotationId[selectedObject] = 0;
                rID = newRotationID;

                newRot = Quaternion.Euler(0, ERS.rotationID * 90, 0);
                VariationID[selectedObject] = ERS.id;


            }

            //if van felyBentSelected object
            if (editCollided)
            {
                // The old networked piece is left out of the connection check below. It is
                // destroyed over the network only when the edited piece replaces it; ownership is
                // taken first so this client is allowed to destroy it.
                editCollided.SetActive(true);
                PhotonView PV = editCollided.GetComponent<PhotonView>();
                string editTag = editCollided.tag;
                editCollided.tag = "Player";

                // Builds a preview of the edited shape at the panel position to test whether it
                // still connects, using variation 0 when the chosen variation has no prefab.
                GameObject Fake = Resources.Load("Fake" + Objects[selectedObject] + VariationID[selectedObject],typeof(GameObject)) as GameObject;
                if (Fake == null)
                {
                    Fake = Resources.Load("Fake" + Objects[selectedObject] + "0", typeof(GameObject)) as GameObject;//ha nem található a modell default
                }

                Transform Tmp = Instantiate(Fake, EditObjectPos, newRot).transform;

                bool EditSuccess=Tmp.GetComponent<FakeObjectScript>().CheckConnect();//ha lehetséges lerakni még, de az name nem pass

                // On success the old networked piece is replaced by a new one at the same
                // position, spawned with newRot and the RotationId set above.
                if (EditSuccess)
                {
                    PV.TransferOwnership(PhotonNetwork.player);
                    PhotonNetwork.Destroy(PV);
                    SpawnObject(selectedObject, RotationId[selectedObject], VariationID[selectedObject], EditObjectPos, newRot);
                }
                else
                {
                    // The piece stays as it was: it is shown again under its own tag.
                    editCollided.tag = editTag;
                    foreach (MeshRenderer meshRenderer in editCollided.GetComponentsInChildren<MeshRenderer>())
                    {
                        meshRenderer.enabled = true;
                    }
                }

                // The test preview is removed whatever the result.
                Destroy(Tmp.gameObject);

                




            }
            // When editing began on an existing piece, the saved build rotation and variation are
            // restored; otherwise the panel's values stay as the new build settings.
            if (lastRotationID != -1)
            {

                rID = lastRotationID;
                VariationID[selectedObject] = lastVariationID;
            }
            


            RotationId[selectedObject] = rID;

            // With restart the previews are rebuilt and told to reapply the new rotation;
            // Show(false) passes false, so leaving through it does not respawn the previews it
            // just destroyed.
            if (restart)
            {
                Show(true);
                foreach (Transform FakeObject in FakeObjects)
                {
                    FakeObject.GetComponent<FakeObjectScript>().ApplyRotation();
                }
                foreach (GameObject GuiObj in GuiManager.instance.EditModeOff)
                {
                    GuiObj.SetActive(true);
                } 
            }
            Destroy(EditPanel);
        }


    }

    /// <summary>
    /// On lays previews around the player's current cell with a white tint; off destroys every
    /// preview and leaves edit mode without restarting them.
    /// </summary>
    public void Show(bool state)
    {

        isOn = state;

        if (state)//On
        {
            NewGrid = PosToGrid(CoverShooter.CharacterMotor.myPlayerT.position + posOffset);

            SpawnFakeObjects();
            FakeColor(false);
        }
        else
        {
            for(int i = 0; i < FakeObjects.Length; i++)
            {
                if (FakeObjects[i])
                {
                    Destroy(FakeObjects[i].gameObject);
                }
            }
            if (EditMode)
            {
                EditModeOn(false);
            }
        }
    }

    /// <summary>
    /// count may be negative; Update passes -1 for each placed piece.
    /// </summary>
    public void SetWood(int count)
    {
        WoodCount += count;
        GuiManager.instance.WoodText.text = WoodCount.ToString();
    }

    public void Reset()
    {
        if (EditMode)
        {
            // restart false leaves the previews unspawned.
            EditModeOn(false);
        }
    }

    private void Awake()
    {
        SnapOffset = new Vector3(Snap / 2, Snap / 2 * 0.75f, Snap / 2);
        instantiate = this;
    }

    private void Start()
    {
        
        GuiManager.instance.WoodText.text = WoodCount.ToString();
        // The wood counter is only shown in the modes where placement costs wood.
        if (!IngameManager.isBattleRoyale && !GameModes.Breadinfection && !GameModes.BreadinfectionParty)
        {
            GuiManager.instance.WoodText.transform.parent.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Leaves edit mode first, then destroys the previews and nulls their slots so SpawnFakeObjects
    /// loads prefabs of the new type instead of reusing the old ones.
    /// </summary>
    public void ChangeObject(int objID)
    {
        if (EditMode)
        {
            EditModeOn(true);
        }
        selectedObject = objID;
        GuiManager.instance.BuildItems.UpdateSelected();
        for (int i = 0; i < FakeObjects.Length; i++)
        {
            if (FakeObjects[i])
            {
                Destroy(FakeObjects[i].gameObject);
                FakeObjects[i] = null;
            }
        }

        SpawnFakeObjects();
    }

    public void RotateObject()
    {
        // Walls toggle 0, 2, 0 because 2+2 exceeds 3; other types cycle 0, 1, 2, 3, 0.
        if (selectedObject == 2)
        {
            RotationId[selectedObject] += 2;
        }
        else
        {
            RotationId[selectedObject]++;
        }

        if (RotationId[selectedObject] > 3)
        {
            RotationId[selectedObject] = 0;
        }
    }

    /// <summary>
    /// Adopts NewGrid as Grid, creates any missing previews from the current type and variation,
    /// hides all of them and puts preview i at cell Grid + FakePoses[i].
    /// </summary>
    public void SpawnFakeObjects()
    {
        Grid = NewGrid;

        for (int i = 0; i < FakeObjects.Length; i++)
        {
            if (!FakeObjects[i])
            {




                GameObject Fake = Resources.Load("Fake" + Objects[selectedObject] + VariationID[selectedObject], typeof(GameObject)) as GameObject;
                if (Fake == null)
                {
                    Debug.LogWarning("Nincs ilyen fakeObject!");
                    Fake = Resources.Load("Fake" + Objects[selectedObject] + "0", typeof(GameObject)) as GameObject;//ha nem található a modell default
                }




                FakeObjects[i] = Instantiate(Fake).transform;

                foreach(Transform t in FakeObjects[i])
                {
                    // Appends the preview index to each child name, keeping names distinct across
                    // the fifteen copies.
                    t.name = t.name + i;
                }

            }

            FakeObjects[i].GetComponent<FakeObjectScript>().Hide();
            // Example: Grid (3,1,0) at index 0 gives (15,5,0), y scaled to 3.75, then minus
            // SnapOffset and plus HeightOffset gives (12.5, 2.075, -2.5).
            pos = (Vector3)(Grid + FakePoses[i]) * Snap; pos.y *= 0.75f; FakeObjects[i].position = pos - SnapOffset + Vector3.up * HeightOffset;
        }

        if (selectedObject == 1)//ramp height fix
        {
            FakeObjects[9].position = new Vector3(0, 3.75f, 0);
        }

        // Clearing lastFos makes Update treat the next target as new and show it.
        if (lastFos)
        {
            lastFos.Hide();
            lastFos = null;
        }
    }

    /// <summary>
    /// Spawns the real piece over Photon and returns it. Walls use rotationID only when it is 2:
    /// the wall moves 5 units along the nearest quarter-turn facing of rotation and turns 180
    /// degrees. Yaw 90 gives rID 1, a move of (5,0,0) and a final yaw of 270. Other types add
    /// rotationID quarter turns to rotation.
    /// </summary>
    public GameObject SpawnObject(int selectedObject, int rotationID,int vID, Vector3 pos, Quaternion rotation)
    {
        GameObject R;
        if (selectedObject == 2)//wall
        {
            if (rotationID == 2)
            {
                float minDist = float.PositiveInfinity;
                int rID = 0;
                for (int i = 0; i < rns.Length; i++)
                {
                    float dist = Mathf.Abs(Mathf.DeltaAngle(rns[i], rotation.eulerAngles.y));
                    if (dist < minDist)
                    {
                        minDist = dist;
                        rID = i;
                    }
                }

                Vector3 deltaPos = Vector3.zero;

                switch (rID)//mennyivel rotálva van
                {
                    case 0:
                        deltaPos = new Vector3(0, 0, 5);
                        break;
                    case 1:
                        deltaPos = new Vector3(5, 0, 0);
                        break;
                    case 2:
                        deltaPos = new Vector3(0, 0, -5);
                        break;
                    case 3:
                        deltaPos = new Vector3(-5, 0, 0);
                        break;
                }


                pos = pos + deltaPos;
                rotation *= Quaternion.Euler(0, 180, 0);
            }

            

            // If the call returns nothing for this variation, variation 0 is spawned and renamed
            // to the requested name, such as Wall3.
            R = PhotonNetwork.Instantiate(Objects[selectedObject] + vID, pos, rotation, 0);
            if (!R)
            {
                R = PhotonNetwork.Instantiate(Objects[selectedObject] + 0, pos, rotation, 0);
                R.name= Objects[selectedObject] + vID;
            }
        }
        else
        {
            R = PhotonNetwork.Instantiate(Objects[selectedObject] + vID, pos, rotation * Quaternion.Euler(0, 90 * rotationID, 0), 0);
            if (!R)
            {
                R = PhotonNetwork.Instantiate(Objects[selectedObject] + 0, pos, rotation * Quaternion.Euler(0, 90 * rotationID, 0), 0);
                R.name= Objects[selectedObject] + vID;
            }
        }

        return R;
    }

    /// <summary>
    /// Local counterpart of SpawnObject that instantiates from Resources; it reads the
    /// selectedObject field rather than taking a type, so it always spawns the selected type.
    /// </summary>
    public GameObject SpawnSimpleObject(int _rotationID, int vID, Vector3 pos, Quaternion rotation)
    {

        GameObject R;
        if (selectedObject == 2)//wall
        {
            if (_rotationID == 2)
            {
                float minDist = float.PositiveInfinity;
                int rID = 0;
                for (int i = 0; i < rns.Length; i++)
                {
                    float dist = Mathf.Abs(Mathf.DeltaAngle(rns[i], rotation.eulerAngles.y));
                    if (dist < minDist)
                    {
                        minDist = dist;
                        rID = i;
                    }
                }

                Vector3 deltaPos = Vector3.zero;

                switch (rID)//mennyivel rotálva van
                {
                    case 0:
                        deltaPos = new Vector3(0, 0, 5);
                        break;
                    case 1:
                        deltaPos = new Vector3(5, 0, 0);
                        break;
                    case 2:
                        deltaPos = new Vector3(0, 0, -5);
                        break;
                    case 3:
                        deltaPos = new Vector3(-5, 0, 0);
                        break;
                }


                pos = pos + deltaPos;
                rotation *= Quaternion.Euler(0, 180, 0);
            }


            GameObject TMP=Resources.Load(Objects[selectedObject] + vID, typeof(GameObject)) as GameObject;

            if(TMP)
            {
                R = Instantiate(TMP, pos, rotation);
            }
            else
            {
                R =Instantiate(Resources.Load(Objects[selectedObject] + 0, typeof(GameObject)), pos, rotation) as GameObject;
                R.name = Objects[selectedObject] + vID;
            }
            
        }
        else
        {
            GameObject TMP = Resources.Load(Objects[selectedObject] + vID, typeof(GameObject)) as GameObject;
            if (TMP)
            {
                R =Instantiate(TMP, pos, rotation * Quaternion.Euler(0, 90 * _rotationID, 0));
            }
            else
            {
                R=Instantiate(Resources.Load(Objects[selectedObject] + 0, typeof(GameObject)), pos, rotation * Quaternion.Euler(0, 90 * _rotationID, 0)) as GameObject;
                R.name = Objects[selectedObject] + vID;
            }
        }
        return R;
    }


    public Vector3Int PosToGrid(Vector3 pos)
    {
        // Ceiling division gives each half-open cell one index: x in (10,15] gives 3, and y uses
        // the 3.75-unit level, so y 3 gives ceil(0.8) = 1.
        return new Vector3Int(
                Mathf.CeilToInt(pos.x / Snap),
                Mathf.CeilToInt(pos.y / Snap / 0.75f),
                Mathf.CeilToInt(pos.z / Snap));
    }

    public Vector3 GridToPos(Vector3Int pos)
    {
        // Returns the cell's upper corner, scaling like PosToGrid without the SnapOffset that
        // previews subtract.
        return new Vector3(
                pos.x * Snap,
                pos.y * Snap*0.75f,
                pos.z * Snap);
    }

    public void FakeColor(bool red)
    {
        if (red) foreach (var t in FakeMaterials) t.color = Red;
        else foreach (var t in FakeMaterials) t.color = White;

        // Update compares its tint with lastRed, so the shared materials are only rewritten when
        // the tint changes.
        lastRed = red;
    }

    int angleID;
    Transform myPlayer;
    private FakeObjectScript nowFos;
    private bool lastRed;
    private float BuildTimer;
    private float TFireTime;
    private bool TFireOn;
    private bool isRed;
    /// <summary>
    /// Handles edit toggling every frame. While building is on, it keeps previews around the
    /// player, picks the targeted preview by raycast, sets the tint, places pieces on fire and
    /// reads type and rotation keys.
    /// </summary>
    void Update()
    {
        if (ControlFreak2.CF2Input.GetButtonDown("Edit"))
        {
            EditModeOn(true);
        }
        myPlayer = CoverShooter.CharacterMotor.myPlayerT;
        // Walking more than 10 units from the panel leaves edit mode with restart.
        if (EditMode && myPlayer && Vector3.Distance(myPlayer.position, EditObjectPos) > 10f)
        {
            EditModeOn(true);
        }



        #region BuildNewerVersion
        if (!isOn)
        {
            return;
        }

        NewGrid = PosToGrid(CoverShooter.CharacterMotor.myPlayerT.position + posOffset);


        // Previews are respawned only when the player changes cell; otherwise they are just
        // repositioned.
        if (Grid != NewGrid)
        {
            SpawnFakeObjects();
        }
        else if (FakeObjects[0] == null)
        {
            // Without previews there is nothing to target, so the frame ends here.
            return;
        }
        else
        {
            for (int i = 0; i < FakeObjects.Length; i++)
            {
                pos = (Vector3)(Grid + FakePoses[i]) * Snap; pos.y *= 0.75f; FakeObjects[i].position = pos - SnapOffset + Vector3.up * HeightOffset;
            }
        } // moving fakes to right place

        float dmin = float.PositiveInfinity;
        angleID = 0;
        Transform CameraT = Camera.main.transform;

        Vector3 camForward = CameraT.forward;

        // Flattening makes the choice depend only on horizontal heading; ties keep the lower
        // index, so a heading exactly between forward and right gives 0.
        camForward.y = 0;

        float d = 0;
        for (int i = 0; i < Angles.Length; i++)
        {
            d = Vector3.Angle(camForward, Angles[i]);
            if (dmin > d)
            {
                dmin = d;
                angleID = i;
            }
        }

        Quaternion realrotation = Quaternion.Euler(0, 90 * angleID, 0);
        for (int i = 0; i < FakeObjects.Length; i++)
        {
            FakeObjects[i].rotation = realrotation;
        }

        // The ray starts at the player plus posOffset, not at the camera, and follows the camera
        // direction; ramps reach 3 units instead of 5.
        Ray cameraRay = new Ray(CoverShooter.CharacterMotor.myPlayerT.position + posOffset,
            CameraT.forward);



        int length = 5;
        if (selectedObject == 1)
        {
            length = 3;
        }

        Vector3 cameraPos = CameraT.forward;
        Vector3 tmp = CameraT.forward;
        // Targets are cleared every frame so none carries over from an earlier raycast.
        fos = null;
        editFos = null;
        editCollided = null;

        float distance1Base = float.PositiveInfinity;

        isRed = false;
        int hitCount = Physics.RaycastNonAlloc(cameraRay, results, length);
        for (int i = 0; i < hitCount; i++)
        {
            // Only trigger hits whose root holds a FakeObjectScript count as previews.
            if (results[i].collider.isTrigger)
            {
                nowFos = results[i].transform.root.GetComponent<FakeObjectScript>();
                if (nowFos)
                {
                    float dist = Vector3.Distance(CoverShooter.CharacterMotor.myPlayerT.position + posOffset, results[i].point);
                    // Only placeable targets lower distance1Base, so a farther hit can still
                    // replace a red or edit-only target found earlier.
                    if (distance1Base > dist)
                    {

                        if (!nowFos.CheckBlockPoint())
                        {
                            bool EditSuccess = nowFos.CheckConnect();//ha lehetséges lerakni még, de az name nem pass
                            if (nowFos.CheckConnect())
                            {
                                distance1Base = dist;
                                fos = nowFos;
                                editFos = nowFos;
                                editCollided = null;
                                isRed = false;
                            }
                            else//ha normál fakeobjekt és edit módban nem tud rámenni mert nincs odacsatlakozó!
                            {
                                //csatlakozówallok
                                //edit módban rámenni akkor is ha nincs utána csatolja
                                nowFos.transform.position += new Vector3(0, -3.75f, 0);
                                EditSuccess = nowFos.CheckConnect();
                                // A preview that connects one level (3.75 units) lower stays
                                // there; otherwise it is moved back and still targeted, but red,
                                // so it cannot be placed.
                                if (!nowFos.CheckBlockPoint() && nowFos.CheckConnect())//mostmár rámehet
                                {
                                    distance1Base = dist;
                                    fos = nowFos;
                                    editFos = nowFos;
                                    editCollided = null;
                                    isRed = false;
                                }
                                else
                                {
                                    nowFos.transform.position += new Vector3(0, +3.75f, 0);//visszarakjuk
                                    fos = nowFos;
                                    editFos = nowFos;
                                    editCollided = null;
                                    isRed = true;
                                }
                            }
                        }
                        else//EditMode
                        {
                            // When CheckBlockPoint is true nothing can be placed: only editFos and
                            // the piece from the first hitBlockPoints entry are kept, so Edit
                            // opens on that piece.
                            bool EditSuccess = nowFos.CheckConnect();//ha lehetséges lerakni még, de az name nem pass
                            if (nowFos.CheckConnect())
                            {
                                editFos = nowFos;
                                editCollided = nowFos.hitBlockPoints[0].transform.root.gameObject;
                            }
                        }
                    }
                }

            }
        }



        if (fos)
        {

            // In wood-costing modes an empty stock also forces red.
            if ((IngameManager.isBattleRoyale || GameModes.Breadinfection || GameModes.BreadinfectionParty) && WoodCount < 1)
            {
                isRed = true;
            }

            if (isRed != lastRed)
            {
                FakeColor(isRed);
            }

            // A newly targeted preview is only shown this frame; firing needs the same target on a
            // later frame.
            if (lastFos != fos)
            {
                if (lastFos != null)
                {
                    lastFos.Hide();
                }
                fos.Show();
                lastFos = fos;
            }
            else if (CoverShooter.ThirdPersonInput.fire && !isRed)
            {

                // At most one piece per 0.1 seconds, and none while editing.
                if (BuildTimer < Time.time && !EditMode)
                {
                    BuildTimer = Time.time + 0.1f;

                    // && binds before ||, so this passes when wood remains or the mode costs none;
                    // the stock drops by one either way.
                    if (WoodCount > 0 || !IngameManager.isBattleRoyale && !GameModes.Breadinfection && !GameModes.BreadinfectionParty)
                    {
                        SetWood(-1);

                        // Position and rotation come from the targeted preview; rotation and
                        // variation come from the stored per-type settings.
                        SpawnObject(selectedObject, RotationId[selectedObject], VariationID[selectedObject], fos.transform.position, fos.transform.rotation);

                    }

                    //spawnelni a tárgyat az adott helyre és rotátcióval
                }
            }

        }
        else if (lastFos != null)
        {
            // With no target, the previously highlighted preview is hidden.
            lastFos.Hide();
            lastFos = null;
        }
        #endregion

        #region ChangeObject
        // Keys 1-4 select wall, plane, ramp and roof, and are only read while building is on
        // because of the early return above.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            ChangeObject(2);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            ChangeObject(0);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            ChangeObject(1);
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            ChangeObject(3);
        }

        if (ControlFreak2.CF2Input.GetButtonDown("Rotation"))
        {
            RotateObject();
        }

        #endregion

    }
}
