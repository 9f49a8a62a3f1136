namespace UnityFrame.HttpClient
{
    /// <summary>
    /// session data of web client
    /// </summary>
    public interface ISessionData
    {
        string sidKey { get; }
        string sid { get; set; }
        string tokenKey { get; }
        string token { get; set; }
        string authKey { get; }
        string auth { get; set; }
    }
}
