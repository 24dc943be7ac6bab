/*
 * On click, asks the application to quit through Application.Quit.
 */
using UnityEngine;

public class ClickQuite : MonoBehaviour {

    void OnClick()
    {
        Application.Quit();
    }
	
}
