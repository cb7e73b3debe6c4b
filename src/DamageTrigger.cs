/*
 * Deals 50 damage on every physics step while a player's or enemy's root stays in the trigger.
 */
using UnityEngine;

public class DamageTrigger : MonoBehaviour
{
    static string tag;
    public SynchronizeVehicle syncVehicle;

    void OnTriggerStay(Collider other)
    {
        tag = other.transform.root.tag;
        if (tag == "Player" || tag == "Enemy") {
            // With a vehicle, damage goes by RPC to all clients, credited to the vehicle's user.
            // Without one, only the owner of the touched object applies the damage locally, with
            // -1 as attacker id.
            if (syncVehicle)
            {
                if (syncVehicle.User)
                    other.transform.root.GetComponent<PhotonView>().RPC("OnHitPhoton", PhotonTargets.All, Vector3.zero, 50f, syncVehicle.User.GetMyID());
            }
            else
            {
                if (other.GetComponent<PhotonView>().isMine)
                {
                    CoverShooter.CharacterHealth health = other.GetComponent<CoverShooter.CharacterHealth>();
                    if (health)
                    { health.Deal(50f, false, -1); }
                    Bot bot = other.GetComponent<Bot>();
                    if (bot)
                    {
                        bot.OnHitPhoton(Vector3.zero, 50f, -1, default(PhotonMessageInfo));
                    }
                }
            }
        }
    }
}
