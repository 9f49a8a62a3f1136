// Stand-in for the Unity engine's Java bridge (AndroidJavaClass, AndroidJavaObject) and, behind
// AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"),
// for the channel SDK's activity (sign-in and billing):
//   Init(channelUid, account)   returns the account, creating one (a new GUID) when it is empty
//   Login(account, go, method)  calls go.method(account) on the next frame, as UnitySendMessage
//   Pay(account, itemId, orderId, notifyUrl, extend, go, method)
//                               answers on the next frame with go.method("1"): not paid. The answer comes
//                               from the private static field ChannelActivity.paid, which nothing here sets;
//                               only a test may switch it (by reflection).
//   Logout(flag)                does nothing
//   fields "account" (the signed-in account) and "maxPrice" (empty: no limit given); PopError reads empty.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public virtual T Get<T>(string fieldName)
        {
            throw new InvalidOperationException("No Java field " + fieldName + " here.");
        }

        public virtual T Call<T>(string methodName, params object[] args)
        {
            throw new InvalidOperationException("No Java method " + methodName + " here.");
        }

        public virtual void Call(string methodName, params object[] args)
        {
            Call<object>(methodName, args);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return (T)(object)new ChannelActivity();
            throw new InvalidOperationException("No Java field " + className + "." + fieldName + " here.");
        }
    }

    // The channel SDK's activity.
    sealed class ChannelActivity : AndroidJavaObject
    {
        static bool paid;
        static string account = string.Empty;

        internal static void Reset()
        {
            paid = false;
            account = string.Empty;
        }

        public override T Get<T>(string fieldName)
        {
            switch (fieldName)
            {
                case "account":
                    return (T)(object)account;
                case "maxPrice":
                    return (T)(object)string.Empty;
            }
            return base.Get<T>(fieldName);
        }

        public override T Call<T>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "Init":
                    account = args[1] as string;
                    if (string.IsNullOrEmpty(account))
                        account = Guid.NewGuid().ToString("N");
                    return (T)(object)account;
                case "PopError":
                    return (T)(object)string.Empty;
                case "Login":
                    Answer((string)args[1], (string)args[2], account);
                    return default(T);
                case "Pay":
                    Answer((string)args[5], (string)args[6], paid ? "0" : "1");
                    return default(T);
                case "Logout":
                    return default(T);
            }
            return base.Call<T>(methodName, args);
        }

        static void Answer(string goName, string method, string message)
        {
            Engine.NextFrame(() =>
            {
                GameObject go = GameObject.Find(goName);
                if (go == null)
                    Debug.Log("SendMessage: object " + goName + " not found!");
                else
                    go.SendMessage(method, message);
            });
        }
    }
}
