/*
 * Stores three lives and a random score under one key as a joined string (3 and 42 give "342"),
 * then logs when CompareEncrypt matches.
 */
using UnityEngine;

public class EncryptTest : MonoBehaviour {

    int Lives;
    int Scores;

    void Start()
    {
        Lives = 3;
        Scores = Random.Range(0, 10000);

        PlayerPrefsElite.Encrypt("Combined", Lives.ToString() + Scores.ToString());

        if (PlayerPrefsElite.CompareEncrypt("Combined", Lives.ToString() + Scores.ToString()))
        {
            Debug.Log("It's true");
        }
        
    }

}
