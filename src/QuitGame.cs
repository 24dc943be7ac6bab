/*
 * On click, gets the current Android activity through UnityPlayer and calls its exitGame method;
 * the using blocks dispose the Java references.
 */
using UnityEngine;

public class QuitGame : MonoBehaviour {

    void OnClick()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject up = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                up.Call("exitGame");
            }
        }
    }
}
