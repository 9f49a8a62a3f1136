// The game as the job tests play it. GameHost (one per test class that uses it) starts the game server stand-in,
// the GameServer.dll built into the test output, on a free loopback port and names it to the client through
// SPAWNKIT_API and GlobalCache's session. Play drives the player as typed commands do (Program.Start,
// Program.Execute) and reads back what it shows; each test runs in its own working folder, so PlayerPrefs.txt, and with it the account, is its own.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityFrame.Cache;
using UnityFrame.HttpClient.TALLELIO;
using Xunit;

public sealed class GameHost : IDisposable
{
    readonly Process server;

    public GameHost()
    {
        int port = FreePort();
        var psi = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true };
        psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
        psi.ArgumentList.Add(port.ToString());
        server = Process.Start(psi);
        var up = new ManualResetEventSlim();
        // the first line says it listens (or, with no data, that it has exited); then one line per request: read and dropped
        server.OutputDataReceived += (s, e) => up.Set();
        server.BeginOutputReadLine();
        up.Wait(TimeSpan.FromSeconds(20));
        string api = "http://127.0.0.1:" + port;
        Environment.SetEnvironmentVariable("SPAWNKIT_API", api);
        // GlobalCache takes SPAWNKIT_API when first used; another test class may have used it before this server
        GlobalCache.Instance.Session.GameApiUrl = api + "/game.do";
        GlobalCache.Instance.Session.OpenApiUrl = api + "/open.do";
    }

    public static int FreePort()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        return port;
    }

    public void Dispose()
    {
        server.Kill();
        server.WaitForExit();
    }
}

public static class Play
{
    // A new account: no PlayerPrefs.txt in the working folder, so the SDK signs in a new one.
    public static string Fresh()
    {
        File.Delete("PlayerPrefs.txt");
        return Boot();
    }

    // Starts the game anew on a clean engine, as a restart of the app: the account in PlayerPrefs.txt stays.
    public static string Boot()
    {
        Engine.Reset();
        // what a restart clears of the game's static state: the mute a race sets, the mission progress MapUI
        // fetches once, a pending trip to the shop and a loading mark
        DataHolder.mMuteBGM = DataHolder.mMuteSND = false;
        DataHolder.SetMissionInfo(null);
        DataHolder.Instance().gotoShop = false;
        Components.Loading.Hide();
        return Program.Start();
    }

    // A new account with its role in the Menu; returns the role's name.
    public static string ToMenu()
    {
        Fresh();
        return CreateRole();
    }

    // Submits the name the role-name panel holds (a random one at first); the names are few, so when the server
    // finds it taken, the alert is closed and the server's hint name submitted. Returns the role's name.
    public static string CreateRole()
    {
        string name = Ui<UIInput>("LoginPanel/nameTF").value;
        Run("ok");
        if (Application.loadedLevelName != "Menu")
        {
            Run("ok");
            name = Ui<UIInput>("LoginPanel/nameTF").value;
            Run("ok");
        }
        Assert.Equal("Menu", Application.loadedLevelName);
        return name;
    }

    // From the Menu to a score race: the lobby, play, and "go on" past the hero and car offers.
    public static string ToRace()
    {
        string log = Run("ok", "ok", "down", "ok", "down", "ok");
        Driving();
        return log;
    }

    // A second at a time until the race scores: loaded, race.start (or mission.start) answered, the countdown
    // over. ("wait" runs frames while a request is out, so a race's first seconds depend on the server's speed.)
    public static void Driving()
    {
        Assert.Equal("Racing", Application.loadedLevelName);
        for (int i = 0; i < 30 && Score() == 0; i++)
            Run("wait 1");
        Assert.True(Score() > 0, "the race does not start");
    }

    public static float Score()
    {
        return float.Parse(Text("GameUIController/scoreTF"));
    }

    public static float Km()
    {
        return float.Parse(Text("GameUIController/distanceTF").Replace("km", string.Empty), System.Globalization.CultureInfo.InvariantCulture);
    }

    public static float Speed()
    {
        return float.Parse(Text("GameUIController/speedTF").Replace("km/h", string.Empty));
    }

    public static string Run(params string[] commands)
    {
        return string.Concat(commands.Select(Program.Execute));
    }

    public static string Screen()
    {
        return Program.Execute("screen");
    }

    // The active object at a path under the scene's UI Root, as the screen prints it.
    public static T Ui<T>(string path) where T : Component
    {
        GameObject go = GameObject.Find("UI Root/" + path);
        Assert.True(go != null, "no active " + path);
        return go.GetComponent<T>();
    }

    public static string Text(string path)
    {
        return Ui<UILabel>(path).text;
    }

    public static string Sprite(string path)
    {
        return Ui<UISprite>(path).spriteName;
    }

    public static float Bar(string path)
    {
        return Ui<UIProgressBar>(path).value;
    }

    // A score race the role drives on the server through the game's own calls (the race start and end the
    // Racing scene makes): it wears the car and reports the score, coins and diamonds. The screens see it after Boot.
    public static void ServerRace(int score, int coin, int diamond = 0)
    {
        Host host = new GameObject("host").AddComponent<Host>();
        Guid race = Guid.Empty;
        RBHttpFacade.ScoreRaceStart(host, d => race = d.Data.RaceId);
        Run("wait 0");
        Assert.NotEqual(Guid.Empty, race);
        int code = -1;
        RBHttpFacade.ScoreRaceEnd(host, d => code = d.MsgCode, race, score, coin, diamond, string.Empty);
        Run("wait 0");
        Assert.Equal(0, code);
        UnityEngine.Object.Destroy(host.gameObject);
    }

    // Other players with a score each, signed in and out through the game's calls before this test's own account.
    public static void OtherPlayers(int count, int score)
    {
        Engine.Reset();
        for (int i = 0; i < count; i++)
        {
            SignUp();
            ServerRace(score + i, 0);
        }
    }

    // A new account and its role on the server, signed in through the game's calls; returns the object that asked.
    public static Host SignUp()
    {
        Host host = new GameObject("host").AddComponent<Host>();
        string uid = Guid.NewGuid().ToString("N");
        RBHttpFacade.Login(host, d => { }, uid);
        Run("wait 0");
        RBHttpFacade.RoleInit2(host, d => { }, "p" + uid.Substring(0, 10), string.Empty);
        Run("wait 0");
        return host;
    }

    public class Host : MonoBehaviour
    {
    }
}
