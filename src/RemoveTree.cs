using System.Collections.Generic;
using UnityEngine;

public class RemoveTree : MonoBehaviour
{
	[Range(0f, 100f)]
	public float percent = 80f;

	/// <summary>
	/// Rebuilds the tree array removing about percent of the trees; the kept ones stay at their own
	/// indices. Slots that are never picked stay default(TreeInstance), with all fields zero.
	/// </summary>
	private void Start()
	{
		Terrain terrain = GetComponent<Terrain>();
		TreeInstance[] trees = new TreeInstance[terrain.terrainData.treeInstances.Length];
		List<int> usedIndices = new List<int>();
		// Runs for ceil(n * (100 - percent) / 100) picks, so 5 trees at 50 percent give 3 picks.
		for (int i = 0; i < trees.Length * (100f - percent) / 100f; i++)
		{
			int index = Random.Range(0, trees.Length);
			int attempts = 0;
			// Retries are capped at 1000 so the loop always ends. After the cap a repeated index
			// can be kept, which leaves fewer distinct trees.
			while (usedIndices.Contains(index))
			{
				index = Random.Range(0, trees.Length);
				if (++attempts == 1000)
				{
					break;
				}
			}
			usedIndices.Add(index);
			TreeInstance treeInstance = default(TreeInstance);
			treeInstance.position = terrain.terrainData.treeInstances[index].position;
			treeInstance.widthScale = terrain.terrainData.treeInstances[index].widthScale;
			treeInstance.heightScale = terrain.terrainData.treeInstances[index].heightScale;
			treeInstance.color = terrain.terrainData.treeInstances[index].color;
			treeInstance.lightmapColor = terrain.terrainData.treeInstances[index].lightmapColor;
			treeInstance.prototypeIndex = terrain.terrainData.treeInstances[index].prototypeIndex;
			trees[index] = treeInstance;
		}
		TerrainData terrainData = terrain.terrainData;
		terrainData.treeInstances = trees;
		terrain.terrainData = terrainData;
	}

	private void Update()
	{
	}
}
