using CoverShooter;
using UnityEngine;

/// <summary>
/// Keeps the vehicle's driver on every client. The driver's client takes over the vehicle's view;
/// the others look the driver up by id in IngameManager.CharacterMotors.
/// </summary>
public class SynchronizeVehicle : MonoBehaviour
{
    CharacterMotor user;

    public CharacterMotor User
    {
        get { return user; }
        set
        {
            user = value;
            PhotonView photonView = GetComponent<PhotonView>();
            if (photonView)
            {
                if (value)
                {
                    photonView.TransferOwnership(PhotonNetwork.player);
                }
                photonView.RPC("SetUser", PhotonTargets.Others, value ? value.GetMyID() : -1);
            }
        }
    }

    [PunRPC]
    public void SetUser(int id)
    {
        user = null;
        foreach (CharacterMotor motor in IngameManager.instance.CharacterMotors)
        {
            if (motor.GetMyID() == id)
            {
                user = motor;
                break;
            }
        }
    }
}
