/*
 * On start, writes "Ver " and the application version into the attached Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowVersion : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Text>().text = "Ver "+Application.version;
    }
}
