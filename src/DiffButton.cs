/*
 * Drives one difficulty button in the menu. Start shows it locked with a price unless id is 1 or
 * the SaveSystem flag "bidiff"+id is 1. It then fills in the local kill record and the cached
 * weekly best, and asks PlayFab for the top entry of leaderboard pfrecord + (id - 1). GetScore and
 * Error refresh that text and cache it in PlayerPrefs. Press either launches the mode or buys the
 * unlock, then reruns Start to redraw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;
using System;
using UnityEngine.SceneManagement;

public class DiffButton : MonoBehaviour {

    [SerializeField]
    private int id;
    [SerializeField]
    private int cost;
    [SerializeField]
    private GameObject CostImage;
    [SerializeField]
    private GameObject LockImage;
    [SerializeField]
    private Text yourRecord;
    [SerializeField]
    private Text onlineWeek;
    /// <summary>
    /// Key prefix for the saved local record, e.g. id 2 reads "infectonR2".
    /// </summary>
    private string pref = "infectonR";
    /// <summary>
    /// Cache keys use id, while the leaderboard name uses id - 1, so id 2 reads "infection weekly1"
    /// and caches under "stored_infection weekly2".
    /// </summary>
    private string pfrecord = "infection weekly";

    // Use this for initialization
    void Start() {
        if (id == 1 || SaveSystem.GetInt("bidiff" + id) == 1) {
            LockImage.SetActive(false);
            CostImage.SetActive(false);
        }
        else {
            LockImage.SetActive(true);
            CostImage.SetActive(true);
            CostImage.GetComponent<Text>().text = cost.ToString();
        }
        yourRecord.text ="杀死" + SaveSystem.GetInt(pref + id) + "只！";
        if (PlayerPrefs.HasKey("stored_" + pfrecord + id)) {
            onlineWeek.text = PlayerPrefs.GetString("stored_" + pfrecord + id);
        }
        else {
            onlineWeek.text = "暂无";
        }
        PlayFabManager.instatiate.GetPlayerLeaderboard(pfrecord + (id - 1), PlayFabManager.Mode.OnlyFirst, GetScore, Error);
    }

    /// <summary>
    /// On failure the cached text is shown if one exists.
    /// </summary>
    private void Error(PlayFabError error) {
        if (PlayerPrefs.HasKey("stored_" + pfrecord + id)) {
            onlineWeek.text = PlayerPrefs.GetString("stored_" + pfrecord + id);
        }
        else {
            onlineWeek.text = "--";
        }
    }

    public void GetScore() {
        List<PlayerLeaderboardEntry> list = PlayFabManager.instatiate.currentTop1LB;
        if (list.Count > 0) {
            Debug.LogError("fe" + list.Count);
            PlayerLeaderboardEntry entry = list[0];
            // An entry without a display name shows a player label with a random number from 1 to
            // 9998.
            onlineWeek.text = (!string.IsNullOrEmpty(entry.DisplayName) ? entry.DisplayName : "玩家" + UnityEngine.Random.Range(1, 9999)) + "\n" + entry.StatValue + " 只";
            PlayerPrefs.SetString("stored_" + pfrecord + id,onlineWeek.text);
        }
        else {
            onlineWeek.text = "--";
        }
    }

    public void Press() {
        if (id == 1 || SaveSystem.GetInt("bidiff" + id) == 1) {
            PlayerPrefs.SetInt("biDifficult", id);
            // Solo mode leaves Photon and runs offline before loading; party mode stays online and
            // opens the lobby without auto-connecting.
            if (GameModes.Breadinfection) {
                PhotonNetwork.Disconnect();
                PhotonNetwork.offlineMode = true;
                PhotonNetwork.LoadLevel("Loading");
            }
            else if (GameModes.BreadinfectionParty) {
                PhotonNetwork.offlineMode = false;
                LobbyNetwork.AutoConnect = false;
                SceneManager.LoadScene("Lobby");
            }
        }
        else {
            // A purchase deducts cost, saves the unlock flag and calls Start again, so the lock
            // hides and the leaderboard request runs once more.
            if (MoneyPanelScript.GetMoney() >= cost) {
                FindObjectOfType<MenuScript>().Donthaveenught.SetActive(false);
                MoneyPanelScript.AddMoney(-cost,0);
                SaveSystem.SetInt("bidiff" + id, 1);
                Start();
            }
            else {
                FindObjectOfType<MenuScript>().Donthaveenught.SetActive(true);
            }
        }
    }
}
