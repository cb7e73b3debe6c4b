using UnityEngine;

public class copytrees : MonoBehaviour {

	//The terrain to copy from.
	public Terrain sourceTerrain;
	
	//The terrain to copy to
	public Terrain workTerain;
	 
	// Use this for initialization
	void Start () {
		
		//Make a new array of TreeInstances
		TreeInstance[] copiedTreeInstances = new TreeInstance[sourceTerrain.terrainData.treeInstances.Length];
		//Go through each tree instance in the old array and copy the info to the new array
		for(int n =0;n<copiedTreeInstances.Length;n++){
            TreeInstance temp = new TreeInstance();
			temp.position = sourceTerrain.terrainData.treeInstances[n].position;
			temp.widthScale = sourceTerrain.terrainData.treeInstances[n].widthScale;
			temp.heightScale = sourceTerrain.terrainData.treeInstances[n].heightScale;
			temp.color = sourceTerrain.terrainData.treeInstances[n].color;
			temp.lightmapColor = sourceTerrain.terrainData.treeInstances[n].lightmapColor;
			// prototypeIndex is copied as it is, so the work terrain needs the same tree
			// prototypes in the same order.
			temp.prototypeIndex = sourceTerrain.terrainData.treeInstances[n].prototypeIndex;
            copiedTreeInstances[n] = temp;
        }
        
        //Set the tree instances to the new terrain
        TerrainData tempData = workTerain.terrainData;
        // Replaces every tree on the work terrain, not only adding to them.
        tempData.treeInstances = copiedTreeInstances;
        workTerain.terrainData = tempData;
	}
	
	// Update is called once per frame
	void Update () {
	}  
}
