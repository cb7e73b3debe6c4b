/*
 * Shows the UI for one game mode, stores the chosen mode id in PlayerPrefs under "Mode", and lets
 * the player cycle through the ids in vmodes. Escape quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainScript : MonoBehaviour
{


    public Elements[] ModeElements;

    public Text GameModeText, RecordText;
    public Button StartBtn;
    public GameObject OnlineAlert;

    /// <summary>
    /// Display names indexed by mode id; ModeElements is indexed by the same id.
    /// </summary>
    string[] modes = new string[] { "练习模式", "大逃杀模式", "火箭", "无限战斗", "创造模式", "在线大逃杀", "和朋友一起玩", "更多", "小队", "练习编辑", "僵尸模式", "僵尸瘟疫 (朋友)" };
    /// <summary>
    /// The only ids the next and previous buttons cycle through, in this order.
    /// </summary>
    int[] vmodes = new int[] { 0, 1, 10 };


    void Start()
    {
        // On first run the stored mode defaults to 1.
        if (!PlayerPrefs.HasKey("Mode"))
        {
            PlayerPrefs.SetInt("Mode", 1);
        }

        int mode = PlayerPrefs.GetInt("Mode", 1);
        SetModeElements(mode);
	}

	/// <summary>
	/// Hides every group, then shows the one for this id. Only ids 1, 5 and 6 set the record text;
	/// for other ids it keeps its earlier value. The start button is disabled for ids 7 and 8.
	/// </summary>
	void SetModeElements (int id) {
		for(int i = 0; i < ModeElements.Length; i++)
        {
            ModeElements[i].SetActive(false);
        }
		
		ModeElements[id].SetActive(true);
		GameModeText.text = modes[id];
        if (id == 1)
        {
            RecordText.text = "记录: " + SaveSystem.GetInt("offlinerecord", 0)+ " 胜" ;
        }
        else if(id == 5)
        {
            RecordText.text = "记录: " + SaveSystem.GetInt("multirecord", 0) + " 胜";
        }
        else if (id == 6)
        {
            RecordText.text = "记录: " + SaveSystem.GetInt("playwfrecord", 0) + " 胜";
        }

        if (id == 7 || id == 8)
        {
            StartBtn.interactable = false;
        }
        else
        {
            StartBtn.interactable = true;
        }
	}
	
	public void NextSelectMode () {

        
		int mode = PlayerPrefs.GetInt("Mode", 1);

		// Turns the stored id into its position in vmodes. If the id is not listed, the raw id is
		// used as the position, so a stored 5 becomes 6 after the increment and wraps to position
		// 0, which is id 0. A stored 10 is at position 2, steps to 3 and wraps to id 0.
		for(int i=0;i<vmodes.Length;i++){

			if(vmodes[i]==mode){
				mode=i;
				break;
			}

		}

		mode++;
		if(mode>=vmodes.Length){
			mode=0;
		}

		PlayerPrefs.SetInt("Mode",vmodes[mode]);
		SetModeElements(vmodes[mode]);

	}

	public void PrevSelectMode () {

        int mode = PlayerPrefs.GetInt("Mode", 1);

        for( int i = 0; i < vmodes.Length; i++)
        {

            if (vmodes[i] == mode)
            {
                mode = i;
                break;
            }

        }

        
		// A stored 0 is at position 0, steps to -1 and wraps to the last entry, id 10.
		mode--;

		if(mode<0){
			mode=vmodes.Length-1;
		}

		PlayerPrefs.SetInt("Mode",vmodes[mode]);
		SetModeElements(vmodes[mode]);

	}


    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.LogError("####退出");
            Application.Quit();
        }
    }

    /// <summary>
    /// A group of objects that are shown or hidden together for one mode.
    /// </summary>
    [System.Serializable]
    public class Elements
    {
        public GameObject[] e;

        public void SetActive(bool b)
        {
            for (int i = 0; i < e.Length; i++)
            {
                e[i].SetActive(b);

            }
        }
    }
}
