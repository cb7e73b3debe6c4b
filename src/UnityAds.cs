/*
 * Provides a static ad call with an empty body, so calling it does nothing.
 */
using UnityEngine;

public class UnityAds : MonoBehaviour {

    public static void ShowDefaultAd()
    {
    }
}
