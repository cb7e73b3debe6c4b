/*
 * Fills an input field with the saved room name, or else a random one from Room1 to Room9999;
 * Change saves the field's text back.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomName : MonoBehaviour
{
	private InputField inputField;

	private void Start()
	{
		inputField = GetComponent<InputField>();
		if (PlayerPrefs.HasKey("RoomName"))
		{
			inputField.text = PlayerPrefs.GetString("RoomName");
		}
		else
		{
			inputField.text = "Room" + Random.Range(1, 10000);
		}
	}

	public void Change()
	{
		// The name is stored only when Change runs, so a generated name is not saved before then.
		PlayerPrefs.SetString("RoomName", inputField.text);
	}

	private void Update()
	{
	}
}
