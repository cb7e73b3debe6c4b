/*
 * Checks the typed coupon against one fixed code, ignoring case. A match grants 200 money, saves
 * the redemption, makes the coupon button remove itself, and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class CuponCodePanel : MonoBehaviour
{
    [SerializeField]
    InputField inputField;
    [SerializeField]
    GameObject BadCode;
    public void Send()
    {
        if(inputField.text.ToLower() == "200money") {
            MoneyPanelScript.AddMoney(200, 1);
            SaveSystem.SetInt("Coupon", 1);
            CuponCode cupon = FindObjectOfType<CuponCode>();
            if(cupon != null)
            {
                cupon.OnEnable();
            }
            Destroy(gameObject);
        }
        else
        {
            BadCode.SetActive(true);
        }
    }

    public void Back()
    {
        Destroy(gameObject);
    }
}
