using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TinyMessage : MonoBehaviour
{
    public string url = "http://popup.example/message";
    public string url2 = "http://popup.example/message";

    public GameObject PupUp;
    public RectTransform PupUpBG;
    public Text PupUpText;

    public RawImage AdsImg;

    string MessageUrl = string.Empty;

    private bool isUrl2;

    public static bool instaold;

    IEnumerator DownloadImage(string imgurl)
    {    
        using (WWW www = new WWW(imgurl))
        {
            yield return www;

            Vector2 downsize = new Vector2(300 , 250);

            RenderTexture renderTexture = new RenderTexture((int) downsize.x, (int) downsize.y, 32);

            Graphics.Blit(www.texture, renderTexture); 

            AdsImg.texture = renderTexture;

            PupUpBG.sizeDelta = new Vector2(www.texture.width , www.texture.height + 50);
            PupUpText.rectTransform.anchoredPosition = new Vector2(www.texture.width / -2 + 35, 30);
        }
    }

    IEnumerator Start()
    {
        if (SaveSystem.GetInt("Instagarmsecond",0) == 1)
        {
            PupUp.gameObject.SetActive(false);
            yield break;
        }

        if (SaveSystem.GetInt("Instagarmsecond", 0) == 0)
        {
            SaveSystem.SetInt("Instagarmsecond", 1);
            isUrl2 = true;
        }


#if !UNITY_EDITOR 

        string urlToUse = "";
        if (isUrl2)
            urlToUse = url2;
        else
            urlToUse = url;
    
        using (WWW www = new WWW(urlToUse))
        {
            yield return www;

            if (www.text == "null" || string.IsNullOrEmpty(www.text))
            {
                PupUp.gameObject.SetActive(false);
                Destroy(gameObject);
                yield break;
            }

            string[] textSplitter = System.Text.RegularExpressions.Regex.Split(www.text, "!'");
            string message = textSplitter[0];
            MessageUrl = textSplitter[1];

            if (!string.IsNullOrEmpty(textSplitter[2]))
            {
                StartCoroutine(DownloadImage(textSplitter[2]));
            }
            else
            {
                PupUpBG.sizeDelta = new Vector2(340, 100);
                PupUpText.rectTransform.anchoredPosition = new Vector2(0, 30);
            }

            if (!string.IsNullOrEmpty(message))
            {

                if (string.IsNullOrEmpty(MessageUrl))
                {
                    MessageUrl = message;
                    message = "Go to link for more informations";
                }

                PupUpText.text = message;
            }

            else
            {
                PupUp.gameObject.SetActive(false);
                Destroy(gameObject);
            }
        }
    
#endif

    }

    //for showing Ad message and setting a website 
    public void OpenLink()
    {
      
        if (MessageUrl != string.Empty && IsWebLink(MessageUrl))
        {
            Application.OpenURL(MessageUrl);
        }

      
        PressOk();
    }

    //closing Add message pop-up 
    public void PressOk()
    {
        PupUp.SetActive(false);
    }

    private static bool IsWebLink(string link)
    {
        System.Uri uri;
        return System.Uri.TryCreate(link, System.UriKind.Absolute, out uri)
            && (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps);
    }

}
