/*
 * Offers the practice editing panel only when the saved Mode is 4. In that mode it shows the
 * button, and both the button callback and the Practice input spawn a new copy of the panel.
 */
using ControlFreak2;
using UnityEngine;

public class PracticeEditingLoader : MonoBehaviour
{
	[SerializeField]
	private GameObject PracticeEditing;

	[SerializeField]
	private GameObject PracticeEditingButton;

	private void Start()
	{
		if (PlayerPrefs.GetInt("Mode", 1) == 4)
		{
			PracticeEditingButton.SetActive(value: true);
		}
		else
		{
			Object.Destroy(PracticeEditingButton);
			// Destroying this component stops Update, so the Practice input does nothing outside
			// mode 4; Mode reads as 1 when it has never been saved.
			Object.Destroy(this);
		}
	}

	public void ShowPracticeEditing()
	{
		Object.Instantiate(PracticeEditing);
	}

	private void Update()
	{
		if (CF2Input.GetButtonDown("Practice"))
		{
			Object.Instantiate(PracticeEditing);
		}
	}
}
