/*
 * Entering a trigger under another root tagged neither Player nor Enemy sets the local player's
 * VehicleID to -1; its own hierarchy is ignored.
 */
using UnityEngine;
using CoverShooter;

public class VehicleCharacterCollider : MonoBehaviour
{
    static string rootTag;
    void OnTriggerEnter(Collider collision)
    {

        if (transform.root != collision.transform.root)
        {
            rootTag = collision.transform.root.tag;

            if (rootTag != "Player" && rootTag != "Enemy")
                CharacterMotor.myPlayer.VehicleID = -1;
        }
    }
}
