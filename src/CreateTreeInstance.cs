/*
 * Replaces terrain tree instances with prefab objects that carry a TreeScript. Create skips any
 * index already claimed by an existing TreeScript id, so repeated runs don't duplicate trees.
 * prototypeIndex picks the prefab, so prefabs follow the terrain's prototype order.
 */
using UnityEngine;

public class CreateTreeInstance : MonoBehaviour
{
    [SerializeField]
    GameObject[] prefabs;
    [SerializeField]
    TreeScript[] repairTrees;
    public void Create()
    {
        Terrain terrain = GetComponent<Terrain>();
        repairTrees = FindObjectsOfType<TreeScript>();


        for (int treeInstanceIndex = 0; treeInstanceIndex < terrain.terrainData.treeInstanceCount; ++treeInstanceIndex)
        {
            bool isEmpty = false;

            for (int i = 0; i < repairTrees.Length; i++)
            {
                if (repairTrees[i].id == treeInstanceIndex)
                {
                    isEmpty = true;
                    break;
                }
            }
            if (isEmpty)
                continue;

            TreeInstance instance = terrain.terrainData.treeInstances[treeInstanceIndex];

            // Tree positions are normalized to 0–1 of terrain size. Multiplying by the size and
            // adding the terrain origin gives world space, so x 0.5 on a 1000-unit terrain at
            // origin becomes 500.
            Vector3 position = terrain.terrainData.size;
            position.x *= instance.position.x;
            position.y *= instance.position.y;
            position.z *= instance.position.z;
            position += terrain.GetPosition();


            GameObject add = Instantiate<GameObject>(prefabs[instance.prototypeIndex], position, Quaternion.Euler(0, instance.rotation * Mathf.Rad2Deg, 0));


            Vector3 scale = add.transform.localScale;

            scale.x *= instance.widthScale;
            scale.y *= instance.heightScale;
            scale.z *= instance.widthScale;

            add.transform.localScale = scale;
            add.GetComponent<TreeScript>().id = treeInstanceIndex;

        }
    }
}
