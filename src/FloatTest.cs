/*
 * Saves a float through PlayerPrefsElite, then reads it with plain PlayerPrefs only if VerifyFloat
 * accepts that key, logging success.
 */
using UnityEngine;

public class FloatTest : MonoBehaviour {

    float myFloat;
    public float newFloat;

    void Start()
    {

        //SET FLOAT
        myFloat = 1.0f;
        PlayerPrefsElite.SetFloat("myFloat", myFloat);


        //CHECK IF VERIFIED , THEN GET FLOAT
        if (PlayerPrefsElite.VerifyFloat("myFloat"))
        {
            newFloat = PlayerPrefs.GetFloat("myFloat");
            Debug.Log("myFloat return true");
        }
    }
}
