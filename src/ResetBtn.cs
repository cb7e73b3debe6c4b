/*
 * Checks the Reset input every frame; when it is pressed, it loads the Reset scene and calls a
 * static method on an Android Java class.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ResetBtn : MonoBehaviour
{
	private void Update()
	{
		if (ControlFreak2.CF2Input.GetButtonDown("Reset"))
		{
			// The scene change happens after this frame, so the native call below still runs.
			SceneManager.LoadScene("Reset");
			new AndroidJavaClass("com.xiaomiad.ADManager").CallStatic("ShowInsert");
		}
	}
}
