/*
 * Starts a purchase. The code is kept in the static PayCode, where SDK.PayBack reads it, and then
 * passed to the Android activity's Pay method.
 */
using UnityEngine;

public class ShangCheng : MonoBehaviour {


    public static string PayCode;
    public void Pay(string code)
    {
        PayCode = code;

        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject up = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                up.Call("Pay", code);
            }
        }
    }
}
