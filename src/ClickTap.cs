/*
 * On click, plays the shared tap sound through the AudioCtrl instance held in Ctrl.
 */
using UnityEngine;

public class ClickTap : MonoBehaviour {

    void OnClick()
    {
        AudioCtrl.Ctrl.PlayTap();
    }
}
