/*
 * Opens and closes a hinged child door and shows or hides the local player's pick-up button for it
 * by distance. Start applies the serialized state, then checks every half second whether the
 * living local player, not in a vehicle, is within ButtonDistance of the door. added records
 * whether the button is shown, so GuiManager gets one add and one remove each time the player
 * crosses that range. When networked, ChangeState toggles through a buffered RPC so that players
 * who join later replay it. SetState keeps this transform in IngameManager.closedDoors only while
 * the door is closed.
 */
using System.Collections;
using CoverShooter;
using UnityEngine;

/// <summary>
/// A door whose child named "Door" swings open by OpenAngle. Near the local player that child gets
/// a pick-up button, and GuiManager.PickUp turns the door by it. Closed doors are listed in
/// IngameManager.closedDoors.
/// </summary>
public class DoorScript : MonoBehaviour
{
    public bool isOpen;
    [SerializeField]
    float OpenAngle = 90;
    [SerializeField]
    float ButtonDistance = 4;

    static WaitForSeconds w05 = new WaitForSeconds(0.5f);
    Transform door;
    Quaternion closedRotation;
    bool added;

    void Awake()
    {
        foreach (Transform item in transform)
        {
            if (item.name == "Door")
            {
                door = item;
                break;
            }
        }
        // The closed pose is taken in Awake, before any SetState, so opening is measured from the
        // rotation placed in the scene.
        closedRotation = door.localRotation;
    }

    IEnumerator Start()
    {
        SetState(isOpen);
        while (true)
        {
            yield return w05;
            CharacterMotor player = CharacterMotor.myPlayer;
            bool near = player && player.IsAlive && !player.VehicleMode
                && Vector3.Distance(CharacterMotor.myPlayerT.position, door.position) < ButtonDistance;
            if (near && !added)
            {
                added = true;
                GuiManager.instance.AddPickUpButton(door);
            }
            else if (!near && added)
            {
                added = false;
                GuiManager.instance.RemovePickUpButton(door);
            }
        }
    }

    public void ChangeState()
    {
        PhotonView photonView = GetComponent<PhotonView>();
        if (photonView)
        {
            photonView.RPC("SetState", PhotonTargets.AllBuffered, !isOpen);
        }
        else
        {
            SetState(!isOpen);
        }
    }

    [PunRPC]
    public void SetState(bool open)
    {
        isOpen = open;
        // Opening turns the door OpenAngle degrees about its local Y from the closed pose, so 90
        // gives a quarter turn; closing returns it to that pose exactly.
        door.localRotation = open ? closedRotation * Quaternion.Euler(0, OpenAngle, 0) : closedRotation;
        if (open)
        {
            IngameManager.instance.closedDoors.Remove(transform);
        }
        else if (!IngameManager.instance.closedDoors.Contains(transform))
        {
            IngameManager.instance.closedDoors.Add(transform);
        }
    }

    /// <summary>
    /// Takes away the button and the list entry, checking first whether the managers still exist.
    /// </summary>
    void OnDestroy()
    {
        if (added && GuiManager.instance)
        {
            GuiManager.instance.RemovePickUpButton(door);
        }
        if (IngameManager.instance)
        {
            IngameManager.instance.closedDoors.Remove(transform);
        }
    }
}
