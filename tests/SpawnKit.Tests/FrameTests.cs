// Rules of the UnityFrame layer: RandomUtil, HttpUtil/CommonHttpArgs, RBHttpClient's signature and wire,
// StaticCache's lookups and message texts, the singleton rigs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using PelreBex.Data.Transfer;
using UnityEngine;
using UnityFrame.Cache;
using UnityFrame.HttpClient;
using UnityFrame.HttpClient.TALLELIO;
using UnityFrame.Utils;
using Xunit;

/// <summary>
/// Checks of the frame layer that need no game server. The one test that uses the wire runs its own
/// HttpListener on a free loopback port.
/// </summary>
public class FrameTests
{
    [Fact]
    public void RandomUtil_PicksOnlyFromTheFirstLengthItemsWithoutRepeats()
    {
        var src = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
        // An empty list gives the type's default, 0 for int, and a count of 0 gives null rather
        // than an empty array.
        Assert.Equal(0, RandomUtil.PickOne(new List<int>()));
        Assert.Null(RandomUtil.PickMulti(src, 0));
        // Asking for 5 from the first 3 gives all three in list order, 1, 2, 3, with nothing
        // shuffled.
        Assert.Equal(new[] { 1, 2, 3 }, RandomUtil.PickMulti(src, 5, 3));   // num >= length: the first ones
        // The picks are random, so 200 rounds make a stray value or a repeat likely to show up.
        for (int n = 0; n < 200; n++)
        {
            // A length of 4 limits picks to the first four items, which are the values 1 to 4.
            Assert.InRange(RandomUtil.PickOne(src, 4), 1, 4);
            foreach (int num in new[] { 2, 5 })                               // num <= length/2, and the swap branch
            {
                // A repeated pick would bring the distinct count below num. Each value must come
                // from the first eight items, 1 to 8.
                int[] got = RandomUtil.PickMulti(src, num, 8, new int[10]);
                Assert.Equal(num, got.Distinct().Count());
                Assert.All(got, v => Assert.InRange(v, 1, 8));
            }
        }
    }

    [Fact]
    public void HttpUtil_JoinsArgsToTheUrlAndSkipsNullValues()
    {
        // c is added straight to the collection with a null value, not through SetValue, to show
        // that null values are dropped from the url.
        var args = new CommonHttpArgs();
        args.SetValue("a", "1");
        args.SetValue("b", "x y&z");
        args.GetCollection().Add("c", null);
        // With the escape flag true, the space becomes %20 and & becomes %26, so b's value stays
        // one parameter. c does not appear at all.
        Assert.Equal("http://h/game.do?a=1&b=x%20y%26z", HttpUtil.BuildQueryUrl("http://h/game.do", args.GetCollection(), true));
        // Without the flag the values go in raw. A url that already has a query gets the args
        // joined after it with &, not a second ?.
        Assert.Equal("http://h/g?v=3&a=1&b=x y&z", HttpUtil.BuildQueryUrl("http://h/g?v=3", args.GetCollection()));
        // No args leave the url unchanged, with no trailing ?.
        Assert.Equal("http://h/g", HttpUtil.BuildQueryUrl("http://h/g", new NameValueCollection()));
    }

    /// <summary>
    /// Lowercase hex MD5 of the UTF-8 text, used to recompute the signature the client sends.
    /// </summary>
    static string Md5(string text)
    {
        using (var md5 = MD5.Create())
            return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
    }

    static long SysNow()
    {
        // Whole seconds since the fixed local-time epoch in the code, rounded. The sigTime check
        // below uses the same units.
        return (long)Math.Round((DateTime.Now - new DateTime(2000, 1, 1)).TotalSeconds);
    }

    [Fact]
    public void RBHttpClient_SignsSigTimeTokenRidAndArgsWithMd5()
    {
        var session = new RBClientSession { rid = Guid.NewGuid(), token = "flex-tok", GameApiUrl = "http://127.0.0.1:1/game.do" };
        var client = new RBHttpClient(session);
        long before = SysNow();
        client.AddFormSign(true, true, "car", 7);
        NameValueCollection form = client.FormArgs.GetCollection();
        long ts = long.Parse(form["sigTime"]);
        // The one-second slack on each side covers a rounding or a clock tick between the two
        // readings.
        Assert.InRange(ts, before - 1, SysNow() + 1);
        // The signature is MD5 of sigTime, then the token with no separator, then |rid, then each
        // value after a |, as in "<ts>flex-tok|<rid>|car|7".
        Assert.Equal(Md5(ts + "flex-tok|" + session.rid + "|car|7"), form["sig"]);

        // the sign-in signs with the app's static token and without the role id
        var open = new RBHttpClient(session, false);
        open.AddFormSign(false, false, "uid1");
        form = open.FormArgs.GetCollection();
        // The static app token takes the session token's place and the rid part is gone, leaving
        // sigTime + token + |uid1.
        Assert.Equal(Md5(form["sigTime"] + GlobalCache.APPStaticToken + "|uid1"), form["sig"]);
    }

    // Runs a request coroutine to its end, waiting on each WWW it yields.
    static void Drive(IEnumerator routine)
    {
        // A yielded WWW is polled every 5 ms until it is done or 20 seconds have passed. Any other
        // yielded value resumes the routine at once. On a timeout the routine goes on anyway and
        // reads a request that has not finished.
        while (routine.MoveNext())
        {
            var www = routine.Current as WWW;
            DateTime until = DateTime.UtcNow.AddSeconds(20);
            while (www != null && !www.isDone && DateTime.UtcNow < until)
                Thread.Sleep(5);
        }
    }

    [Fact]
    public void RBHttpClient_PostsTheFormAsProtobufWithTheAuthCookieAndDecodesTheReply()
    {
        // A one-shot server on a free loopback port answers exactly one request on its own thread,
        // so the client can be driven from this thread.
        int port = GameHost.FreePort();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        string body = null, cookie = null;
        var serve = new Thread(() =>
        {
            HttpListenerContext ctx = listener.GetContext();
            var ms = new MemoryStream();
            ctx.Request.InputStream.CopyTo(ms);
            // The posted body is decoded from its DTO bytes to a string, which the checks below
            // read as the form text.
            body = DTOUtil.FromBytes<string>(ms.ToArray());
            cookie = ctx.Request.Headers["Cookie"];
            // The reply carries an error code plus a LocalState detail, which the message text
            // later joins after a line break.
            var reply = DTOUtil.CreateDTO(EnumMessageCode.BaseLackofDiamond, new DTOAssetList());
            reply.LocalState = "need 10";
            byte[] bytes = DTOUtil.ToBytes(reply);
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        });
        serve.Start();
        try
        {
            var session = new RBClientSession { rid = Guid.NewGuid(), token = "t", auth = "AUTH1", GameApiUrl = "http://127.0.0.1:" + port + "/game.do" };
            var client = new RBHttpClient(session);
            client.AddFormArgs("action", "race.addgas");
            client.AddFormSign();
            DTORig<DTOAssetList> got = null;
            Drive(client.RequestDTO<DTOAssetList>(d => got = d));
            // The join is bounded at 5 s, so a request that never arrives fails the asserts
            // instead of hanging the run.
            serve.Join(5000);

            // Args keep the order they were added in: action comes first and the sign fields
            // follow.
            Assert.StartsWith("action=race.addgas&sigTime=", body);
            Assert.Contains("&sig=" + client.FormArgs.GetCollection()["sig"], body);
            Assert.Equal("RBForm=AUTH1", cookie);
            Assert.Equal((int)EnumMessageCode.BaseLackofDiamond, got.MsgCode);
            // The text for the code from the static cache, then \n, then the LocalState the server
            // sent.
            Assert.Equal("钻石不足，无法完成\nneed 10", StaticCache.Instance.GetMessageText(got));
        }
        finally
        {
            // Stopping the listener in finally frees the port even when an assert fails.
            listener.Stop();
        }

        // nothing listening: the handler still runs, with DataFormartError and the network's error as LocalState
        var down = new RBHttpClient(new RBClientSession { GameApiUrl = "http://127.0.0.1:" + GameHost.FreePort() + "/game.do" });
        DTORig<DTOAssetList> failed = null;
        Drive(down.RequestDTO<DTOAssetList>(d => failed = d));
        Assert.Equal((int)EnumMessageCode.DataFormartError, failed.MsgCode);
        Assert.False(string.IsNullOrEmpty(failed.LocalState));
        Assert.Equal("数据格式错误\n" + failed.LocalState, StaticCache.Instance.GetMessageText(failed));
        bool handled = false;                                             // raw bytes: no handler runs on an error
        // RequestBytes takes two callbacks. Both set the flag, and the test expects neither to run
        // when the connection fails.
        Drive(down.RequestBytes(b => handled = true, t => handled = true));
        Assert.False(handled);
    }

    // Its construction waits, at most a second, for a second one to begin, as two first readers at once would.
    class Slow
    {
        /// <summary>
        /// Counts constructions across threads. The test resets it before trying each rig.
        /// </summary>
        public static int made;

        public Slow()
        {
            Interlocked.Increment(ref made);
            // If a rig let both threads construct, the second construction releases the first at
            // once and made ends at 2. With a working rig the single construction waits out the
            // full second.
            SpinWait.SpinUntil(() => made > 1, 1000);
        }
    }

    [Fact]
    public void SingletonRigs_MakeOneInstanceWhenTwoThreadsAskFirst()
    {
        // Each rig is tried in turn: the generic Instance property, then the form that takes a
        // factory.
        foreach (Func<Slow> rig in new Func<Slow>[] { () => SingletonRig<Slow>.Instance, () => SingletonXRig<Slow>.Instance(() => new Slow()) })
        {
            Slow.made = 0;
            Slow first = null;
            // Both this thread and the other ask for the instance before any exists, which is the
            // race the rig must survive.
            var other = new Thread(() => first = rig());
            other.Start();
            Slow second = rig();
            other.Join();
            Assert.Equal(1, Slow.made);
            Assert.Same(first, second);
        }
    }

    [Fact]
    public void StaticCache_FindsConfigByItsOwnKeyAndMessageTextsByCode()
    {
        StaticCache cache = StaticCache.Instance;
        Assert.Equal("50000金币", cache.getShopWare(7).WareName);
        Assert.Equal(500, cache.getCarLevelCost(2)[0].Value);         // keyed by level, not by list position
        Assert.Equal(2000, cache.getHeroLevelCost(3)[0].Value);
        Assert.Null(cache.getHeroLevelCost(1));                        // level 1 costs nothing: no entry
        Assert.Equal("吃到600金币", cache.GetMissionStage(303).EvalList[1].EvalMemo);
        Assert.Equal(1, cache.GetMissionEval(5).RevertFlag);           // "fewer than 3 crashes" counts down to a fail
        // A stage id with no entry gives null, not an exception.
        Assert.Null(cache.GetMissionStage(109));

        // a hero's max props: (MaxLv / 5) levels of each buff, score and coin in percent, the others in value
        StaticHeroItem hero = cache.getHero(1);
        Assert.Equal(20, hero.MaxLv);
        // With MaxLv 20, 20 / 5 gives 4 levels for each of the three value props. The two percent
        // props read 20.
        Assert.Equal(new[] { 20, 20, 4, 4, 4 }, new[] { hero.MaxProp1, hero.MaxProp2, hero.MaxProp3, hero.MaxProp4, hero.MaxProp5 });

        Assert.Equal("钻石不足，无法完成", cache.GetMessageText((int)EnumMessageCode.BaseLackofDiamond));
        // An unknown code gives an empty string, not null.
        Assert.Equal(string.Empty, cache.GetMessageText(987654));
        // This overload reads the code from the DTO that CreateCode builds.
        Assert.Equal("未找到角色", cache.GetMessageText(DTOUtil.CreateCode(EnumMessageCode.BaseMissRole)));
        // A null DTO gives an empty string too.
        Assert.Equal(string.Empty, cache.GetMessageText((DTORig)null));
    }
}
