/*
 * On click, loads the scene at build index 0 in place of the current scene.
 */
using UnityEngine;

public class BackHome : MonoBehaviour {

    void OnClick()
    {
        Application.LoadLevel(0);
    }
	
}
