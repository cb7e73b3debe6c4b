using UnityEngine;
using CoverShooter;

public class VehicleCharacterCollider : MonoBehaviour
{
    static string tag;
    void OnTriggerEnter(Collider collision)
    {

        // Contacts within this object's own hierarchy are ignored. Any other root not tagged
        // Player or Enemy resets the local player's VehicleID to -1.
        if (transform.root != collision.transform.root)
        {
            tag = collision.transform.root.tag;

            if (tag != "Player" && tag != "Enemy")
                CharacterMotor.myPlayer.VehicleID = -1;
        }
    }
}
