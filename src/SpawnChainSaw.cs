/*
 * Spawns a chainsaw model under this transform. The index comes from the saved "ChainS" value for
 * a local model, or from slot 1 of the root PhotonView's instantiation data for a networked one.
 */
using UnityEngine;

public class SpawnChainSaw : MonoBehaviour
{
    [SerializeField] private ClothItems clothItems;
    private void Awake()
    {
        PhotonView p = transform.root.GetComponent<PhotonView>();
        if (!p)
        {
            SetChainSaw(SaveSystem.GetInt("ChainS"));
        }
        else
        {
            SetChainSaw((int)p.instantiationData[1]);
        }
    }

    private void SetChainSaw(int Id)
    {
        Instantiate<GameObject>(clothItems.ChainSawModels[Id], transform);
    }

}
