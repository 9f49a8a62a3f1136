/*
 * Thin static wrappers that reach the Android activity through UnityPlayer.currentActivity to read
 * its fields and call its SDK methods for account, init and login, payment, logout and error text.
 * The local account id is kept in PlayerPrefs under "uid". Init saves the account there, and
 * GetUserId and Pay read it back. Calls with an sdkError output fill it by calling PopError on the
 * activity after the main call.
 */
using UnityEngine;


namespace UnityFrame.AndroidApi
{
    /// <summary>
    /// 部分调用未做错误处理，调用方需占用保证
    /// </summary>
    public static class  DorviNixApi
    {
        /// <summary>
        /// 优先使用本地账户，若本地账户为空，使用SDK账号
        /// </summary>
        public static string GetUserId()
        {
            // A stored local id wins, and the SDK is asked only when none is stored.
            var localAccount = GetLocalUserId();
            if (!string.IsNullOrEmpty(localAccount))
                return localAccount;

            // Any SDK error text from this lookup is thrown away.
            string sdkError;
            return GetSDKUserId(out sdkError);
        }

        /// <summary>
        /// 获取渠道SDK分配的唯一标识
        /// </summary>
        public static string GetSDKUserId(out string sdkError)
        {
            sdkError = string.Empty;

            // The Java class and activity handles are released by using blocks once each call
            // returns.
            using (var jcPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var jo = jcPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    string userId = jo.Get<string>("account");
                    sdkError = jo.Call<string>("PopError");
                    return userId;
                }
            }
        }


        /// <summary>
        /// 获取支付SDK最高限额，最低为10
        /// </summary>
        public static int GetSDKMaxPrice()
        {
            string maxPrice = string.Empty;
            using (var jcPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var jo = jcPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    maxPrice = jo.Get<string>("maxPrice");
                }
            }

            int max;
            // A failed parse, or a value of zero or below, gives 100. Other values are raised to
            // at least 10: "5" gives 10 and "50" gives 50.
            if (!int.TryParse(maxPrice, out max) || max <= 0)
            {
                //默认100
                return 100;
            }

            return Mathf.Max(max, 10);
        }

        /// <summary>
        /// 主动获取一次SDK报错
        /// </summary>
        public static string GetSDKError()
        {
            using (var jcPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var jo = jcPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    return jo.Call<string>("PopError");
                }
            }
        }



        /// <summary>
        /// Sends the stored id to the activity's Init and saves the account it returns. It then
        /// logs in with that account and the Unity object and method names given for the callback.
        /// Pay reads the saved id, so this must run before Pay.
        /// </summary>
        public static string Init(out string sdkError, string unityGo, string unityMethod)
        {
            sdkError = string.Empty;

            var account = GetLocalUserId();
            using (var jcPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var jo = jcPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    account = jo.Call<string>("Init", string.Empty, account);
                    SetLocalUserId(account);
                    jo.Call("Login", account, unityGo, unityMethod);
                    sdkError = jo.Call<string>("PopError");
                    return account;
                }
            }
        }


        /// <summary>
        /// 调用SDK退出，这个方法不保证SDK一定回调，有些SDK退出只会关闭内部浮窗  
        /// </summary>
        /// <param name="quitFlag">1 退出app; 0 logout，关闭浮窗</param>
        public static void Logout(int quitFlag)
        {
            using (var jcPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var jo = jcPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("Logout", quitFlag);
                }
            }
        }

        /// <summary>
        /// 支付api
        /// </summary>
        /// <param name="sdkError">SDK支付未回调时发生异常会有错误</param>
        /// <param name="itemId">全局配置的商品ID</param>
        /// <param name="orderId">自已生成的订单ID，必须全局唯一</param>
        public static void Pay(out string sdkError, int itemId, string orderId, string notifyUrl, string extend, string unityGo, string unityMethod)
        {
            sdkError = string.Empty;
            var account = GetLocalUserId();
            using (var jcPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var jo = jcPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("Pay", account, itemId, orderId, notifyUrl, extend, unityGo, unityMethod);
                    // The error text is read right after the Pay call in the same block.
                    sdkError = jo.Call<string>("PopError");
                }
            }
        }

        public static string GetLocalUserId()
        {
            // PlayerPrefs returns an empty string for a key that was never set.
            string result = PlayerPrefs.GetString("uid") ?? string.Empty;
            return result;
        }

        public static void SetLocalUserId(string uid)
        {
            // A null id is stored as empty text.
            uid = uid ?? string.Empty;
            PlayerPrefs.SetString("uid", uid);
        }
    }
}
