using UnityEngine;
using UnityEngine.UI;

public class ClickSound : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Relies on ClickHelper.instance being set in Awake before this Start runs.
        GetComponent<Button>().onClick.AddListener(ClickHelper.instance.Click);
    }
}
