/*
 * Shows a money change as text, coloured by sign, with zero using the increase colour; Destroyer
 * refreshes the shared money panel when one exists and then removes this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddmoneyAnim : MonoBehaviour {
    [SerializeField]
    private Color increseColor;
    [SerializeField]
    private Color degreseColor;
    [SerializeField]
    private Text text;

    public void Set(int add) {
        if (add < 0) {
            text.color = degreseColor;
        }
        else {
            text.color = increseColor;
        }
        text.text = add.ToString();
    }

    public void Destroyer() {
        if (MoneyPanelScript.instance) {
            MoneyPanelScript.instance.RefreshMoneyText();
        }
        Destroy(gameObject);
    }
}
