/*
 * Turns off the listed images while the ControlFreak2 "HideJoy" button is held and turns them back
 * on when it is released; the hided flag makes each switch happen only once.
 */
using UnityEngine;
using UnityEngine.UI;
using ControlFreak2;

public class HideJoyStick : MonoBehaviour
{
	public Image[] HideImages;
	bool hided = false;
	          
	private void Start()
	{
	}
	// Update is called once per frame
	void Update()
	{
		if (CF2Input.GetButton("HideJoy"))
		{
			if (!hided)
			{
				hided = true;
				foreach (Image H in HideImages)
				{
					H.enabled = false;
				}
			}
		}
		else if(hided)
		{
			hided = false;
			foreach (Image H in HideImages)
			{
				H.enabled = true;
			}
		}
	}
}
