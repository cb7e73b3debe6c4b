using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's name field: shows the saved "yourname", and an edit saves it and pushes it to
/// PlayFab.
/// </summary>
public class InputFieldName : MonoBehaviour
{
    void Start()
    {
        UpdateName();
    }

    public void UpdateName()
    {
        GetComponent<InputField>().text = PlayerPrefs.GetString("yourname");
    }

    // Wired to the field's end of edit.
    public void ChangeName(string newName)
    {
        newName = newName.Trim();
        if (newName == PlayerPrefs.GetString("yourname"))
        {
            return;
        }
        PlayerPrefs.SetString("yourname", newName);
        PlayerPrefs.Save();
        if (PlayFabManager.instatiate)
        {
            PlayFabManager.instatiate.UpdateDisplayName(newName, null, error => ErrorPopUp.Show(error.ErrorMessage));
        }
    }
}
