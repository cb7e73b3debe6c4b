/*
 * Removes the coupon button once the coupon is redeemed. Pressing the button opens a new coupon
 * panel.
 */
using UnityEngine;

public class CuponCode : MonoBehaviour
{

    [SerializeField]
    GameObject CouponPanel;
    public void OnEnable()
    {
        if (SaveSystem.GetInt("Coupon", 0) == 1)
            Destroy(gameObject);
    }

    private void Awake()
    {


    }
    public void Press()
    {
        Instantiate(CouponPanel);
        
    }

}
