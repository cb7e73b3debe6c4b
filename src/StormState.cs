/*
 * Removes itself outside battle royale mode. Otherwise, each frame it sets the storm image state
 * by whether this position is in the storm.
 */
using UnityEngine;

public class StormState : MonoBehaviour
{
    void Start()
    {
        if (!IngameManager.isBattleRoyale)
        {
            Destroy(this);
        }
    }

    void Update()
    {
        if (IngameManager.isOnStorm(transform.position))
        {
            IngameManager.StormImageState(true);
        }
        else
        {
            IngameManager.StormImageState(false);
        }
    }
}
