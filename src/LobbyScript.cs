/*
 * Spawns the local player at a randomly chosen spawn point through Photon, using the prefab for
 * the saved character and passing its saved hat, chain, horse skin and skin as instantiation data.
 */
using UnityEngine;

public class LobbyScript : MonoBehaviour
{
    Transform myPlayer;

    [SerializeField]
    private Transform[] SpawnPoints;

    private void SpawnPlayer(Vector3 pos, Quaternion rotation)
    {
        float dist = Random.Range(0f, 5f);
        object[] datas = new object[] { SaveSystem.GetInt("Hat" + SaveSystem.GetInt("Character", 0)), SaveSystem.GetInt("ChainS", 0), SaveSystem.GetInt("HorseSkin", 0), SaveSystem.GetInt("Skin" + SaveSystem.GetInt("Character", 0), 0) };
        myPlayer = PhotonNetwork.Instantiate("Player" + SaveSystem.GetInt("Character", 0), pos, rotation, 0, datas).transform;
    }

    private void Start()
    {
        int pos = Random.Range(0, SpawnPoints.Length);
        SpawnPlayer(SpawnPoints[pos].position, SpawnPoints[pos].rotation);
    }
}
