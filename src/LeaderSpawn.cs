/*
 * Shows one PlayFab leaderboard as three stacked text columns. SetState records the selected
 * board, shows the loading panel and asks the shared PlayFabManager for that board by name,
 * passing GetScore and Error as callbacks. GetScore then reads the manager's top-10 list in lobby
 * mode or its top-100 list otherwise, and writes every row at once. OnEnable may first rebuild the
 * board names from the manager's sync records, and both OnEnable and Start can trigger a fetch.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class LeaderSpawn : MonoBehaviour
{
    public GameObject item;
    public GameObject Loading;
    [SerializeField]
    GameObject[] Buttons;
    [SerializeField]
    bool isLobby;

    int totalScore;
    public string PrefName;
    /// <summary>
    /// Starts with one entry, so OnEnable rebuilds the names only when this is set to an empty
    /// array.
    /// </summary>
    public string[] Names = new string[] { "online weekly" };
    [SerializeField]
    int state;
    string code = string.Empty;
    public static LeaderSpawn instatiate;
    public string privateCode = string.Empty;
    public string publicCode = string.Empty;
    Transform itemT;
    bool valt;
    string playerName;

    private void OnEnable()
    {
        instatiate = this;
        if (PlayFabManager.instatiate != null)
        {

            if(Names.Length <= 0)
            {
                foreach (var record in PlayFabManager.instatiate.syncRecords)
                {
                    if (record.Name == PrefName)
                    {
                        // The rebuilt list holds the sum records followed by the maximum records,
                        // so with two sum records and one maximum record, state 2 selects the
                        // maximum one.
                        Names = new string[record.SumRecords.Length + record.MaximumRecords.Length];
                        int index = 0;
                        foreach(var srecord in record.SumRecords)
                        {
                            Names[index++] = srecord;
                        }
                        foreach (var srecord in record.MaximumRecords)
                        {
                            Names[index++] = srecord;
                        }
                        break;
                    }
                }
            }
            // Outside the lobby, enabling refetches only when the manager reports changed player
            // data.
            if (!isLobby && PlayFabManager.instatiate.PlayerDataChanged) SetState(state);
        }
    }

    /// <summary>
    /// id indexes Names and, when buttons are set, Buttons, so it must be below both lengths.
    /// </summary>
    public void SetState(int id)
    {
        state = id;
        // Clearing valt lets the next non-empty GetScore hide the loading panel again.
        valt = false;
        Loading.SetActive(true);
        Loading.GetComponentInChildren<Text>().text = "加载中...";
        item.gameObject.SetActive(false);

        PlayFabManager.Mode mode;
        if (isLobby)
        {
            mode = PlayFabManager.Mode.isLobby;
        }
        else
        {
            mode = PlayFabManager.Mode.Standard;
        }
        PlayFabManager.instatiate.GetPlayerLeaderboard(Names[state], mode, GetScore, Error);

        if (Buttons.Length != 0)
        {
            foreach (GameObject gameObject in Buttons)
                gameObject.GetComponent<Outline>().enabled = false;
            Buttons[state].GetComponent<Outline>().enabled = true;
        }
    }


    private void Start()
    {
        if (PlayFabManager.instatiate == null) return;
        SetState(state);
    }

    private void Error(PlayFabError error)
    {
        Loading.GetComponentInChildren<Text>().text = "Upps.. Failed to load!";
        // Only this exact message gets the connection hint before the pop-up shows it.
        if ("Cannot resolve destination host" == error.ErrorMessage)
        {
            error.ErrorMessage += "\nPlease check your internet connection!";
        }
        ErrorPopUp.Show(error.ErrorMessage);
    }

    /// <summary>
    /// Takes no arguments and reads whichever list the manager holds at that moment.
    /// </summary>
    public void GetScore()
    {
        PlayFabManager PFM = PlayFabManager.instatiate;
        var list = isLobby? PFM.currentTop10LB: PFM.currentTop100LB;

        if (list.Count > 0)
        {
            if (!valt)
            {
                Loading.SetActive(false);
                valt = true;
            }

            itemT = item.transform;

            item.gameObject.SetActive(true);

            StringBuilder pos = new StringBuilder();
            StringBuilder scr = new StringBuilder();
            StringBuilder nam = new StringBuilder();
            int count = 0;
            foreach (PlayerLeaderboardEntry entry in list)
            {
                UnityEngine.Debug.Log(entry.Position + 1 + ", " + (!string.IsNullOrEmpty(entry.DisplayName) ? entry.DisplayName : entry.PlayFabId) + ", " + entry.StatValue);
                count++;
                // Entries without a display name are labelled from the sum of the id's character
                // codes modulo 10000; for an id "AB" that is 65 + 66 = 131, giving "Player 131",
                // so different ids can share a label.
                if (string.IsNullOrEmpty(entry.DisplayName))
                {
                    int sum = 0;
                    foreach (char c in entry.PlayFabId){
                        sum += c;
                    }
                    sum %= 10000;
                    playerName = "Player " + sum;
                }
                else playerName = entry.DisplayName;

                // Positions are zero-based, so the first entry prints as 1.
                pos.Append(entry.Position + 1);
                pos.Append(" ");
                pos.Append(playerName);
                pos.Append("\n");

                scr.Append(entry.StatValue);
                scr.Append("\n");

                nam.Append("_\n");
            }

            itemT.GetChild(0).GetComponent<Text>().text = pos.ToString();
            itemT.GetChild(1).GetComponent<Text>().text = scr.ToString();
            itemT.GetChild(2).GetComponent<Text>().text = nam.ToString();

            // The container's height follows the first column's preferred height, so it grows with
            // the number of rows.
            Vector2 kakar = itemT.GetComponent<RectTransform>().sizeDelta;
            kakar.y = itemT.GetChild(0).GetComponent<Text>().preferredHeight;
            itemT.GetComponent<RectTransform>().sizeDelta = kakar;

        }
        else
        {
            Loading.GetComponentInChildren<Text>().text = "No data available!";
        }
    }
   

}
