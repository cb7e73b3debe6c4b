/*
 * Drives the waiting-room screen of a networked room. On enable it sets labels and the start
 * button from room visibility and master role. For visible rooms it runs a half-second polling
 * coroutine that derives a countdown from a shared room start timestamp and the player count. When
 * the countdown ends or 30 players are listed, the master client hides and closes the room and
 * loads "Western" after one second, while also publishing a player-scaled game length as a room
 * property. A master switch re-runs the enable setup, and a disconnect outside offline mode
 * returns to scene 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CurrentRoomCanvas : MonoBehaviour
{
	[SerializeField]
	private Text playerHeader;

	[SerializeField]
	private Transform TransformPLG;

	public Text StartText;

	public Text StartText2;

	public Button StartButton;

	[SerializeField]
	private int lobbyStart;

	[SerializeField]
	private Text TipText;

	[SerializeField]
	private Text GameTimeText;

	[SerializeField]
	private GameObject SetGameTime;

	[SerializeField]
	private string Tip;

	public Text RoomName;

	private bool started;

	public GameObject StartIsAvailable;

	private object outGametime;

	public void OnEnable()
	{
		// The button is taken from the label's parent, so StartText must sit under a Button.
		StartButton = StartText.transform.parent.GetComponent<Button>();
		StartButton.interactable = false;
		StartText.text = "等待更多玩家 (3:30)";
		// For names containing the marker, the first five characters are dropped.
		if (PhotonNetwork.room.Name.Contains("PRIV_"))
		{
			RoomName.text = "房间名称: " + PhotonNetwork.room.Name.Substring(5);
		}
		else
		{
			RoomName.text = "房间名称: " + PhotonNetwork.room.Name;
		}
		// Hidden rooms start by hand with a game time field that only the master can edit, while
		// visible rooms use the countdown.
		if (!PhotonNetwork.room.IsVisible)
		{
			if (TipText)
			{
				TipText.text = Tip;
			}
			SetGameTime.SetActive(value: true);
			StartButton.interactable = true;
			if (PhotonNetwork.isMasterClient)
			{
				StartText.text = "开始";
				SetGameTime.GetComponentInChildren<InputField>().readOnly = false;
			}
			else
			{
				StartText.text = "等待主机响应!";
				SetGameTime.GetComponentInChildren<InputField>().readOnly = true;
			}
		}
		else
		{
			SetGameTime.SetActive(value: false);
			GameTimeText.gameObject.SetActive(value: true);
			StartButton.interactable = false;
			playerHeader.text = "玩家(" + TransformPLG.childCount + "):";
			StartCoroutine(CheckPlayers());
		}
		StartIsAvailable.SetActive(value: false);
		StartText2.text = StartText.text;
	}

	public void OnClickStartSync()
	{
		if (PhotonNetwork.isMasterClient && !started)
		{
			// The started flag keeps the countdown and a click from both triggering a level load.
			started = true;
			LoadingCanvas.Show();
			// Hiding and closing the room stops new joins before the scene loads.
			PhotonNetwork.room.IsVisible = false;
			PhotonNetwork.room.IsOpen = false;
			StartCoroutine(LoadLevel());
		}
	}

	private IEnumerator LoadLevel()
	{
		yield return new WaitForSeconds(1f);
		if (SceneManagerHelper.ActiveSceneName != "Western")
		{
			PhotonNetwork.LoadLevel("Western");
		}
	}

	public void OnClickStartDelayed()
	{
		OnClickStartSync();
	}

	private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
		OnEnable();
	}

	private IEnumerator CheckPlayers()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			lobbyStart = -1;
			int countdownSeconds = 210;
			if (PhotonNetwork.room != null)
			{
				// Only the master writes the shared start time; other clients count from their own
				// timestamp until the property arrives.
				if (!PhotonNetwork.room.CustomProperties.ContainsKey("LobbyStart"))
				{
					if (PhotonNetwork.isMasterClient)
					{
						Hashtable customProperties = new Hashtable
						{
							{
								"LobbyStart",
								PhotonNetwork.ServerTimestamp
							},
							{ "newBuild", true }
						};
						PhotonNetwork.room.SetCustomProperties(customProperties);
					}
					lobbyStart = PhotonNetwork.ServerTimestamp;
				}
				else
				{
					lobbyStart = (int)PhotonNetwork.room.CustomProperties["LobbyStart"];
				}
			}
			if (lobbyStart != -1)
			{
				// The wait shrinks as players join: with 10 listed players it is round(210/44*35)
				// = 167 seconds, minus the elapsed milliseconds divided by 1000.
				float secondsLeft = Mathf.RoundToInt(countdownSeconds / 44f * (45f - TransformPLG.childCount)) - (PhotonNetwork.ServerTimestamp - lobbyStart) / 1000f;
				if (secondsLeft < 0f || TransformPLG.childCount >= 30)
				{
					secondsLeft = 0f;
					StartText.text = "开始游戏";
					StartText2.text = StartText.text;
					// An automatic start needs at least two listed players.
					if (TransformPLG.childCount > 1)
					{
						OnClickStartSync();
					}
				}
				else
				{
					int minutes = Mathf.FloorToInt(secondsLeft / 60f);
					int seconds = Mathf.FloorToInt(secondsLeft % 60f);
					StartText.text = $"等待更多玩家 ({minutes}:{seconds:00})";
					StartText2.text = StartText.text;
					StartButton.interactable = false;
					StartIsAvailable.SetActive(value: false);
				}
				if (PhotonNetwork.room.IsVisible && TransformPLG.childCount > 1)
				{
					// For example, 15 players gives 6+4*0.5 = 8 minutes, and 30 players gives 10.
					int gameMinutes = Mathf.FloorToInt(6f + 4f * (TransformPLG.childCount / 30f));
					GameTimeText.text = "游戏时间: " + gameMinutes + " 分钟";
					// The property is written only when missing or changed, so it is not resent on
					// every poll.
					if (!PhotonNetwork.room.CustomProperties.TryGetValue("GameTime", out outGametime) || (int)outGametime != gameMinutes)
					{
						Hashtable customProperties = new Hashtable
						{
							{ "GameTime", gameMinutes }
						};
						PhotonNetwork.room.SetCustomProperties(customProperties);
					}
				}
			}
			playerHeader.text = "玩家(" + TransformPLG.childCount + "):";
		}
	}

	public void OnDisconnectedFromPhoton()
	{
		Debug.LogError("devuser: " + PhotonNetwork.offlineMode);
		// In offline mode the room is kept and no scene is loaded.
		if (!PhotonNetwork.offlineMode)
		{
			PhotonNetwork.LeaveRoom();
			PhotonNetwork.Disconnect();
			PhotonNetwork.LoadLevel(0);
			MenuScript.Disconnected = true;
			print("OnDisconnectedFromPhoton");
		}
	}
}
