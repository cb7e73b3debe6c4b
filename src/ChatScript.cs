/*
 * Runs a networked chat box. Send broadcasts the typed line as a buffered RPC to every client. On
 * each client, ReceiveMessage clones a hidden template text object into the message list.
 * Re-enabling the object clears the list, keeping only the template.
 */
using UnityEngine;
using UnityEngine.UI;
public class ChatScript : MonoBehaviour {

    PhotonView photonView;
    [SerializeField]
    GameObject MessageText;
    [SerializeField]
    InputField inputField;
    // Start is called before the first frame update
    void Start()
    {
        photonView = GetComponent<PhotonView>();
    }

	[PunRPC]
    public void ReceiveMessage(string text){
		if (text.Contains("|")) {
			// Drops everything up to the first pipe and the character after it. Min keeps the
			// index in range when the pipe is last, so "a|" becomes an empty string.
			text = text.Substring(System.Math.Min(text.IndexOf("|") + 2, text.Length));
		}
        GameObject LastText = Instantiate(MessageText, MessageText.transform.parent);
        LastText.SetActive(true);
        LastText.GetComponent<Text>().text = text;
        LastText.transform.SetAsFirstSibling();
    }
    private void OnEnable()
    {
        foreach (Transform t in MessageText.transform.parent)
        {
            if (t != MessageText.transform)
            {
                Destroy(t.gameObject);

            }
        }
    }

    public void Send() {
        if (inputField.text.Trim() != string.Empty)
        {
            photonView.RPC("ReceiveMessage", PhotonTargets.AllBufferedViaServer, PhotonNetwork.playerName+": " + inputField.text);
            inputField.text = string.Empty;
        }
    }
} 
