// Stand-in for Unity's Java bridge (AndroidJavaClass, AndroidJavaObject) and for the game's Android activity,
// com.unity3d.player.UnityPlayer.currentActivity, with its billing. There is no Java and no device here: the
// activity answers MusicIsOpen with true, quits the game on exitGame, and hands Pay to Billing, which answers unpaid.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            if (methodName == "MusicIsOpen") return (ReturnType)(object)true;
            if (methodName == "exitGame") Application.Quit();
            if (methodName == "Pay") Billing.Pay((string)args[0]);
            return default(ReturnType);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
        public FieldType GetStatic<FieldType>(string fieldName) { return (FieldType)(object)new AndroidJavaObject(); }
    }

    // stand-in for the activity's billing: it answers unpaid ("0") to the object named SDK, as UnitySendMessage
    // does; only a test's own call to AnswerPaidInTest makes it answer "1"
    public static class Billing
    {
        static bool paid;
        public static void AnswerPaidInTest(bool value) { paid = value; }
        internal static void Pay(string code) { GameObject.Find("SDK").SendMessage("PayBack", paid ? "1" : "0"); }
    }
}
