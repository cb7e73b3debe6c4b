/*
 * Spawns one SecureKeysManager prefab at the origin when no object of that name exists, and keeps
 * it across scene loads.
 */
using UnityEngine;

public class KeepPrefabForAllLevels : MonoBehaviour {

    public Transform SecureKeysManager;

    void Awake()
    {
         if(GameObject.Find("SecureKeysManager") == null)
         {
             Transform secum = Instantiate(SecureKeysManager, Vector3.zero, Quaternion.identity) as Transform;
             // The Find check looks for this exact name, so without the rename the clone's default
             // name would not match and each level would spawn another.
             secum.name = "SecureKeysManager";
             DontDestroyOnLoad(secum.gameObject);

         }
    }
}
