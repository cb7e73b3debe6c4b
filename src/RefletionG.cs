/*
 * Press loads the scene named "Ingame 1", which replaces the current scene; Start does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RefletionG : MonoBehaviour
{
	private bool enab = true;

	private void Start()
	{
	}

	public void Press()
	{
		SceneManager.LoadScene("Ingame 1");
	}
}
