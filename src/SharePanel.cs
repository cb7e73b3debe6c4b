/*
 * Follow-up panel shown after a first share: ShareAgain hides it and shares again, while Later
 * only hides it.
 */
using UnityEngine;

public class SharePanel : MonoBehaviour
{
    [SerializeField] Share share;
    public void ShareAgain()
    {
        this.gameObject.SetActive(false);
        share.PressShare();
        
    }

    public void Later()
    {
        this.gameObject.SetActive(false);
    }
}
