/*
 * Drives a share button. Pressing it sends an image loaded from Resources, along with a text, to
 * NatShare and disables the button. Two seconds later it increments the persisted "Share" count.
 * The first share, while the count is still zero, opens a follow-up panel; later shares pay a
 * money reward and re-enable the button. Once the stored count exceeds three, the button object is
 * removed on load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NatShareU;
using UnityEngine.UI;

public class Share : MonoBehaviour
{
    [SerializeField] GameObject SharePanel;
    [SerializeField] string ShareText;
    [SerializeField] int reward = 10;
    [SerializeField] string ShareImageName = "ShareImage";
    /// <summary>
    /// Keeps the link suffix from being appended to ShareText more than once across repeated
    /// presses.
    /// </summary>
    bool added = false;

    int num = 0;
    private void Awake()
    {
        if (SaveSystem.GetInt("Share") > 3)
        {
            Destroy(this.gameObject);
        }
    }
    public void PressShare()
    {
        if (!added)
        {
            added = true;
            ShareText += " https://www.instagram.com/examplegame/";
        }

        Texture2D currentTexture = Resources.Load(ShareImageName) as Texture2D;
        Debug.LogError("kere: " + currentTexture);

        // The path is chosen by the stored count as read before the coroutine increments it.
        if (SaveSystem.GetInt("Share") > 0)
        {
            NatShare.Share(currentTexture, ShareText);
            GetComponent<Button>().interactable = false;
            StartCoroutine(Wait2());
        }
        else
        {
            NatShare.Share(currentTexture, ShareText);
            GetComponent<Button>().interactable = false;
            StartCoroutine(Wait());
        }

    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(2);
        SaveSystem.SetInt("Share", SaveSystem.GetInt("Share") + 1);
        GetComponent<Button>().interactable = true;
        SharePanel.SetActive(true);

    }


    IEnumerator Wait2()
    {
        yield return new WaitForSeconds(2);
        SaveSystem.SetInt("Share", SaveSystem.GetInt("Share") + 1);
        MoneyPanelScript.AddMoney(reward,0);
        num++;
        if (num > 3)
        {
            Destroy(this.gameObject);
        }
        else
            GetComponent<Button>().interactable = true;
    }

}
