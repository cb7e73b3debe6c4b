/*
 * Gives a networked building piece its type and health. Awake sets id from the name (Plane 0, Ramp
 * 1, Wall 2, Roof 3, with a later match winning), sets vID from the first run of digits, and finds
 * the BlockPoint child. The OnHitPhoton RPC subtracts damage and shows the health bar only to the
 * attacking player. At zero or below, it takes ownership and destroys the piece over the network.
 */
using UnityEngine;

public class BuildObjScript : MonoBehaviour {

    [SerializeField] float Health = 60;
    float maxHealth;
    Transform Block;
    public int id;
    public int vID;

    public bool noSave;

    void Awake () {
        if (transform.name.Contains("Plane"))
            id = 0;
        if (transform.name.Contains("Ramp"))
            id = 1;
        if (transform.name.Contains("Wall"))
            id = 2;
        if (transform.name.Contains("Roof"))
            id = 3;
        vID = 0;
        bool start = false;
        // Only the first run of digits counts: a name such as "Wall12 (3)" gives vID 12.
        foreach (var c in transform.name) {
            if (c >= '0' && c <= '9') {
                vID = vID * 10 + (c - '0');
                start = true;
            }
            else {
                if (start) {
                    break;
                }
            }
        }
        maxHealth = Health;
        foreach (Transform item in transform) {
            if (item.name == "BlockPoint") {
                Block = item;
                break;
            }
        }
    }

    [PunRPC]
    public void OnHitPhoton(Vector3 hitpoint, float Damage, int AttackerOwnerId, PhotonMessageInfo info) {
        Health -= Damage;
        if (AttackerOwnerId == PhotonNetwork.player.ID) {
            GuiManager.instance.ShowTreeHealth(Health / maxHealth, Block, Block.position, false, false);
        }
        if (Health <= 0f)
        {
            PhotonView pView = GetComponent<PhotonView>();
            pView.TransferOwnership(PhotonNetwork.player);
            PhotonNetwork.Destroy(pView);
        }
    }
}
