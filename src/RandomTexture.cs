/*
 * Awake picks one material at random; integer Random.Range excludes its upper bound, so every
 * index it returns is valid.
 */
using UnityEngine;

public class RandomTexture : MonoBehaviour
{
	public Material[] Materials;

	private void Awake()
	{
		GetComponent<Renderer>().material = Materials[Random.Range(0, Materials.Length)];
	}
}
