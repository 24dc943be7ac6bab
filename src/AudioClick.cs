/*
 * Keeps this button's sprite in step with the saved music setting. Start shows the current state;
 * OnClick flips the setting, updates the sprite, then has AudioCtrl.Check start or stop sound.
 */
using UnityEngine;

public class AudioClick : MonoBehaviour {

	// Use this for initialization
	void Start () {
	    if (AudioCtrl.isMusic)
        {
            GetComponent<UISprite>().spriteName = "anjian-8";
        }
        else
        {
            GetComponent<UISprite>().spriteName = "anjian-9";
        }
	}

    void OnClick()
    {
        AudioCtrl.isMusic = !AudioCtrl.isMusic;
        if (AudioCtrl.isMusic)
        {
            GetComponent<UISprite>().spriteName = "anjian-8";
        }
        else
        {
            GetComponent<UISprite>().spriteName = "anjian-9";
        }
        AudioCtrl.Ctrl.Check();
    }
	
}
