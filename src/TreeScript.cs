/*
 * Handles hits on a networked tree. The first hit passes the tree id to ManageShadowOnTerrain,
 * every hit plays a squash-and-spring tween, and health below zero destroys the object over
 * Photon. The Impostor flag makes DeleteTree run once per tree, either on the first hit or in
 * OnDestroy.
 */
using UnityEngine;
using DG.Tweening;

public class TreeScript : MonoBehaviour
{
    [SerializeField] float Health=150;
    public int id;

    public float maxHealth;

    bool Impostor;
    Vector3 startScale;

    Tweener tweener;

    private void OnDestroy()
    {
        if (!Impostor)
            ManageShadowOnTerrain.DeleteTree(id);
    }

    void Awake()
    {
        maxHealth = Health;
    }

    public void Damage(float amount ,bool isMyPlayer)
    {
       if(!Impostor)
        {
            ManageShadowOnTerrain.DeleteTree(id);
            ManageShadowOnTerrain.CreateImpostor(gameObject, id);
            // Recording the scale once lets hits during a running tween spring back to the
            // original size rather than shrink further each time.
            startScale = transform.localScale;

            Impostor = true;
        }
        DOTween.Kill(transform, false);
        transform.localScale = startScale* 0.8f;
        tweener = transform.DOScale(startScale, 1f).SetEase(Ease.OutElastic);

            // For the local player's hits, 120 of 150 shows a bar at 0.8, 1.5 units above the
            // pivot.
            Health -= amount;
        if (Health < 0)
        {
            PhotonView photonView=GetComponent<PhotonView>();
            // Health of exactly 0 survives. This client takes ownership before the networked
            // destroy.
            photonView.TransferOwnership(PhotonNetwork.player);
        
        
            PhotonNetwork.Destroy(photonView);
        }
        else if (isMyPlayer)
        GuiManager.instance.ShowTreeHealth(Health / maxHealth, transform,
             (transform.position) + Vector3.up * 1.5f, false, false);

    }
}
