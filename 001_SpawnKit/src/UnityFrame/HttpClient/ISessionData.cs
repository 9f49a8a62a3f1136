namespace UnityFrame.HttpClient
{
    /// <summary>
    /// session data of web client
    /// </summary>
    public interface ISessionData
    {
    }
}
