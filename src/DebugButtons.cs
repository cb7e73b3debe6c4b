/*
 * Debug button handlers; PressResetGame only quits the application.
 */
using UnityEngine;
#pragma warning disable CS0618 // Type or member is obsolete
public class DebugButtons : MonoBehaviour
{
	public void PressGetMoney()
    {

    }
     public void PressResetGame()
    {
	    	Application.Quit();
    }
}
