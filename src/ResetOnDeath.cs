using CoverShooter;
using UnityEngine;

/// <summary>
/// On the local player's death it starts IngameManager's GameEndCounter, which spectates the
/// living and shows the end screen once nobody is left. IngameManager.Check calls OnDead on a
/// living winner, who also gets the end screen. The counter stops when this body is removed on
/// respawn.
/// </summary>
public class ResetOnDeath : MonoBehaviour
{
    Coroutine gameEndCounter;

    public void OnDead()
    {
        CharacterMotor motor = GetComponent<CharacterMotor>();
        if (!motor || !motor.isMyPlayer || !IngameManager.instance || gameEndCounter != null)
        {
            return;
        }
        gameEndCounter = IngameManager.instance.StartCoroutine("GameEndCounter");
        CharacterHealth health = GetComponent<CharacterHealth>();
        if (health && health.Health > 0)
        {
            health.RespawnOrEndGame(false);
        }
    }

    void OnDestroy()
    {
        if (gameEndCounter != null && IngameManager.instance)
        {
            IngameManager.instance.StopCoroutine(gameEndCounter);
        }
    }
}
