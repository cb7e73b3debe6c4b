using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on an active object of the scene; Show opens its popup with the message.
/// </summary>
public class ErrorPopUp : MonoBehaviour
{
    static ErrorPopUp instance;

    [SerializeField]
    private GameObject popup;
    [SerializeField]
    private Text message;

    void Awake()
    {
        instance = this;
    }

    public static void Show(string text)
    {
        // MenuScript calls this from its own Awake, which may run before this one.
        if (!instance)
        {
            instance = FindObjectOfType<ErrorPopUp>();
        }
        if (!instance)
        {
            Debug.LogError(text);
            return;
        }
        instance.message.text = text;
        instance.popup.SetActive(true);
    }
}
