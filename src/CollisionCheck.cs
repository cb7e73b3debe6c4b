/*
 * Waits for the character's first sustained contact after a one-second grace period, then reacts
 * once. That contact deals 100 damage to any MergeMesh on the touched object's root. Two seconds
 * later Wait restores the physics step and turns off emoji. It also sets weapon input, shows the
 * local player's or practice UI, hides running bots, and removes this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CoverShooter;
public class CollisionCheck : MonoBehaviour
{
    bool collided = false;
    float startTime;
    CharacterMotor characterMotor;
    void Awake()
    {
        startTime = Time.time + 1f;
        characterMotor = GetComponent<CharacterMotor>();
        // Only the local player's copy changes the global physics step: 0.02 until landing, then
        // 0.025 in Wait.
        if (characterMotor.isMyPlayer)
            Time.fixedDeltaTime = 0.02f;
    }

    void OnCollisionStay(Collision collision)
    {
        if (!collided)
        {
            if(startTime < Time.time)
            {
                collided = true;
                StartCoroutine(Wait());
                MergeMesh merge = collision.collider.transform.root.GetComponent<MergeMesh>();
                if (merge)
                    merge.Damage(100, collision.collider.gameObject, false);
            }
        }
    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(2);
        if(characterMotor.isMyPlayer)
            Time.fixedDeltaTime = 0.025f;
        characterMotor.OffEmoji(true, false);
        characterMotor.InputWeapon(1);
        if (characterMotor.isMyPlayer)
        {
            IngameManager.instance.ShowWhenJumped();
        }
        if (characterMotor.isBot)
        {
            if (characterMotor.isRun)
                characterMotor.Hide();
        }
        if (PlayerPrefs.GetInt("Mode", 1) == 9)
        {
            PracticeEditingLoader practice = FindObjectOfType<PracticeEditingLoader>();
            if (practice)
                practice.ShowPracticeEditing();
        }
        Destroy(this);
    }
}
