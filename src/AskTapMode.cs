/*
 * Passes the chosen tap mode to the input settings, then destroys this object.
 */
using UnityEngine;

public class AskTapMode : MonoBehaviour
{
    public void SetTapMode(bool _tapMode)
    {
        InputSettings.instantiate.SetTapMode(_tapMode);
        Destroy(gameObject);
    }
}
