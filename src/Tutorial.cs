/*
 * Shows the tutorial text for the saved "Mode", default 1, or destroys itself when that entry is
 * empty; Mode must be a valid index into TutorialTexts.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{

    public string[] TutorialTexts;
    void Start()
    {
        if (TutorialTexts[PlayerPrefs.GetInt("Mode", 1)] == string.Empty)
        {
            Destroy(gameObject);

        }
        else
        {
            GetComponent<UnityEngine.UI.Text>().text = TutorialTexts[PlayerPrefs.GetInt("Mode", 1)];
        }

    }

    public void DestroyG()
    {
        Destroy(gameObject);
    }
}
