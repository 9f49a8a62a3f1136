// Rules of a race: PlayerCache's speeds and rates, the mission goals (MissionEvalPair, MissionConditionTile's
// text), MissionCalcPrize through mission races, and the pickups' HitItem and the colliders' trigger handlers
// in a running score race on an emptied road, for what a race does not reliably meet: the test places the items
// and calls OnTriggerEnter/Exit at once, as the engine's trigger pass would.
// The races run the player's Racing scene against the game server stand-in (GameHost), on a role made for the test.
using System;
using System.Collections.Generic;
using System.Threading;
using PelreBex.Data.Transfer;
using SpawnKit;
using UnityEngine;
using UnityFrame.HttpClient.TALLELIO;
using Xunit;

public class RaceTests : IClassFixture<GameHost>
{
    #region server and race
    // Simulated seconds at 60 frames each, a request out taking real time (the network is near instant against
    // simulated time), then frames until none is pending.
    static void Drive(float seconds)
    {
        for (int i = 0; i < seconds * 60; i++)
        {
            if (Engine.Pending > 0)
                Thread.Sleep(1);
            Engine.Step();
        }
        Play.Run("wait 0");
    }

    // A new role on the server, its state in DataHolder as LoadingUI keeps it.
    static void NewRole()
    {
        Engine.Reset();
        Scenes.RegisterAll();
        Play.Host host = Play.SignUp();
        RBHttpFacade.GetRoleInfo(host, d => DataHolder.SetUserBasicInfo(d.Data));
        RBHttpFacade.GetRoleDetail(host, d => DataHolder.SetUserDetailInfo(d.Data), 0);
        RBHttpFacade.MissionGetRole(host, d => DataHolder.SetMissionInfo(d.Data.RoleInfo));
        Play.Run("wait 0");
        Assert.NotNull(DataHolder.GetMissionInfo());
    }

    // Loads Racing as Loading2 would and drives through the start and the countdown.
    static PlayerController StartRace(int stageId)
    {
        DataHolder.Instance().game_mode = stageId > 0 ? DataHolder.GAME_MODE.PASS : DataHolder.GAME_MODE.MATCH;
        DataHolder.SetCurrentMissionId(stageId);
        DataHolder.SetMissionMapId(stageId / 100);
        Engine.LoadFirstScene(EnumScene.Racing.ToString());
        Drive(5f);
        Assert.False(PlayerCache.instance.gamePause);
        return PlayerController.instance;
    }

    // Stops the spawners and recycles what they placed, so the test's own items are the only ones met; NPC cars
    // drive on past the last track placed.
    static void EmptyRoad()
    {
        SpawnManager.instance.StopAllCoroutines();
        SpawnTrack.instance.LastLen = float.MaxValue;
        foreach (GameObject go in Engine.Objects)
        {
            PoolItemBase item = go.GetComponent<PoolItemBase>();
            if (item != null && item.activeFlag && (item is PoolMove || go.GetComponentInChildren<PropItemBase>() != null))
                item.SetActive(false);
        }
    }

    static GameObject Pooled(string key, float dz, float x = 0f)
    {
        GameObject go = PoolManager.instance.LoadObject(key);
        go.transform.parent = null;
        go.transform.position = new Vector3(x, 0f, PlayerController.instance.playerTf.position.z + dz);
        go.GetComponent<PoolItemBase>().SetActive(true);
        return go;
    }

    static T Prop<T>(string key, float dz) where T : PropItemBase
    {
        return Pooled(key, dz).GetComponentInChildren<T>();
    }

    // What the physics engine would do: the trigger's scripts get OnTriggerEnter/Exit with the other collider.
    static void Trigger(string message, Component trigger, Component other)
    {
        Collider col = other.GetComponent<Collider>() ?? other.gameObject.AddComponent<BoxCollider>();
        trigger.SendMessage(message, col);
    }
    #endregion

    [Fact]
    public void PlayerCache_SpeedsScaleTheRawPartsAndRatesNeverReadEmptyWhileOilRemains()
    {
        PlayerCache cache = PlayerCache.instance;
        cache.Reset();
        Assert.True(cache.gamePause);
        cache.SetSpeedBuff(5f, 3.6f, 2f);
        cache.SetSpeed(20f, 3.6f, 2f);
        Assert.Equal(50f, cache.realSpeed, 3);                        // 20*2 + 5*2
        Assert.Equal(90f, cache.showSpeed, 3);                        // (20+5)*3.6, from the raw parts
        Assert.Equal(40f, cache.logicSpeed, 3);
        cache.SetSpeed(20f, 1f, 0f);                                  // no scale: the raw value
        Assert.Equal(30f, cache.realSpeed, 3);
        Assert.Equal(25f, cache.showSpeed, 3);

        cache.oilRate = 0.4f;
        cache.gasRate = 99.9f;
        cache.score = 10.9f;
        Assert.Equal(1, cache.showOilRate);
        Assert.Equal(99, cache.showGasRate);
        Assert.Equal(10, cache.showScore);
        cache.oilRate = 0f;
        Assert.Equal(0, cache.showOilRate);
        cache.oilRate = 37.8f;
        Assert.Equal(37, cache.showOilRate);

        cache.Reset(false);
        Assert.False(cache.gamePause);
        Assert.Equal(0f, cache.realSpeed);
        Assert.Equal(100, cache.showOilRate);
    }

    [Fact]
    public void MissionEvalPair_TimeGoalClampsCountsDownFailsAtTheLimitAndADeferAddsTime()
    {
        var time = new PlayerController.MissionEvalPair { EvalType = 2, maxValue = 60f, cdValue = 60f, countDownFlag = true };
        time.AddCurValue(45f, true, true);
        Assert.Equal(15f, time.cdValue);
        Assert.False(time.FailFlag());
        time.AddCurValue(30f, true, true);
        Assert.Equal(60f, time.curValue);                             // clamped at the limit
        Assert.Equal(0f, time.cdValue);
        Assert.True(time.FailFlag());
        time.AddMaxValue(20f);                                        // mission.defer
        Assert.Equal(new[] { 60f, 80f, 20f }, new[] { time.curValue, time.maxValue, time.cdValue });
        Assert.False(time.FailFlag());

        var coins = new PlayerController.MissionEvalPair { EvalType = 3, maxValue = 200f };
        coins.SetCurValue(250f, false);
        Assert.Equal(250f, coins.curValue);                           // unclamped counts go on
        Assert.False(coins.FailFlag());                               // only count-down goals fail by reaching the limit
    }

    [Fact]
    public void MissionConditionTile_WritesEachGoalTypeAndFlagsTheMetOnes()
    {
        Engine.Reset();
        var tile = new GameObject("condition").AddComponent<MissionConditionTile>();
        tile.progressTF = tile.gameObject.AddComponent<UILabel>();
        tile.flag = new GameObject("flag");
        Engine.Step();
        Assert.False(tile.flag.activeSelf);

        tile.UpdateValue(2, 3725f, 60f);
        Assert.Equal("[b][44e23c]剩余时间：01:02:05[-][-]", tile.progressTF.text);
        tile.UpdateValue(2, 0f, 60f);
        Assert.Equal("[b][ff0000]剩余时间：00:00:00[-][-]", tile.progressTF.text);
        Assert.False(tile.flag.activeSelf);                           // time goals never show the flag
        tile.UpdateValue(1, 1500f, 5000f);
        Assert.Equal("[b][ff0000]1.50km/5km[-][-]", tile.progressTF.text);
        tile.UpdateValue(4, 2000.7f, 2000f);
        Assert.Equal("[b][44e23c]表现分达到：2000/2000[-][-]", tile.progressTF.text);
        Assert.True(tile.flag.activeSelf);
        tile.UpdateValue(7, 1f, 2f);
        Assert.Equal("[b][ff0000]1/2[-][-]", tile.progressTF.text);
        Assert.False(tile.flag.activeSelf);
    }

    // Runs a mission race on stage 101 (drive 1 km) until the win dialog shows; returns the coins the role
    // had before.
    static int WinStage101()
    {
        int before = DataHolder.GetCoin();
        PlayerController pc = StartRace(101);
        PlayerController.MissionEvalPair goal = pc.GetMissionEvalPair(0);
        Assert.Equal(1, goal.EvalType);
        Assert.Equal(1000f, goal.maxValue);                           // km in the config, metres in the race
        for (int i = 0; i < 90 && !GameUIController.Static.MissionWin.activeSelf; i++)
            Drive(1f);
        Assert.True(GameUIController.Static.MissionWin.activeSelf);
        return before;
    }

    [Fact]
    public void MissionCalcPrize_PaysTheStagePrizeOnlyOnTheFirstClearOfTheFurthestStage()
    {
        NewRole();
        PlayerCache cache = PlayerCache.instance;
        int perScore = 1000;                                          // PlayerConfig.prizeCoinPerScore

        int before = WinStage101();
        int runCoins = Convert.ToInt32(cache.score / perScore);      // a level 1 hero has no coin buff
        Assert.Equal(runCoins + 200, cache.coinPrize);                // the run's coins and stage 101's prize, shown on the win dialog
        Assert.Equal(0, cache.diamondPrize);
        Assert.Equal(before + runCoins + 200, DataHolder.GetCoin());
        Assert.Equal(2, DataHolder.GetMissionIndex(1));               // the server opened 102
        Drive(1.5f);
        Assert.Equal((runCoins + 200).ToString(), MissionWinUI.Static.coinTF.text);

        before = WinStage101();                                       // again: no longer the furthest stage
        runCoins = Convert.ToInt32(cache.score / perScore);
        Assert.Equal(runCoins, cache.coinPrize);
        Assert.Equal(before + runCoins, DataHolder.GetCoin());
        Assert.Equal(2, DataHolder.GetMissionIndex(1));
    }

    [Fact]
    public void Pickups_CoinsAndOilReachTheRaceThroughThePlayersTrigger()
    {
        NewRole();
        PlayerController pc = StartRace(0);
        PlayerCollider player = pc.playerTf.GetComponent<PlayerCollider>();
        PlayerCache cache = PlayerCache.instance;

        float coin = cache.coin, score = cache.score;
        PropCoin c = Prop<PropCoin>("coin", 2f);
        Trigger("OnTriggerEnter", player, c);
        Assert.Equal(coin + 1, cache.coin);
        Assert.Equal(score + 2, cache.score, 3);                      // scorePerCoin
        Assert.False(c.GetComponent<PoolItemBase>().activeFlag);

        PropCarCash cash = Prop<PropCarCash>("cashcar", 3f);
        Trigger("OnTriggerEnter", player, cash);
        Assert.Equal(coin + 51, cache.coin);
        Assert.False(cash.transform.parent.parent.GetComponent<PoolItemBase>().activeFlag);   // the whole car goes

        cache.oilRate = 50f;
        Trigger("OnTriggerEnter", player, Prop<PropGasStation>("gas", 5f));
        Assert.Equal(100f, cache.oilRate);                           // +70, capped
        cache.oilRate = 50f;
        PropCarTanker tanker = Prop<PropCarTanker>("tanker", 3f);
        Trigger("OnTriggerEnter", player, tanker);
        Assert.Equal(60f, cache.oilRate);
        Assert.False(tanker.transform.parent.parent.GetComponent<PoolItemBase>().activeFlag);
        cache.oilRate = 0f;
        Trigger("OnTriggerEnter", player, Prop<PropGasStation>("gas", 5f));
        Assert.Equal(0f, cache.oilRate);                             // an empty tank waits for the refuel prompt
        cache.oilRate = 50f;
    }

    [Fact]
    public void Pickups_BuffsLastTheirSecondsAndDecideWhatAnNpcCrashCosts()
    {
        NewRole();
        PlayerController pc = StartRace(0);
        EmptyRoad();
        PlayerCollider player = pc.playerTf.GetComponent<PlayerCollider>();
        Collider playerCol = pc.playerTf.GetComponent<Collider>();
        PlayerCache cache = PlayerCache.instance;
        GameObject magnet = pc.playerTf.Find("Magnet").gameObject;

        Trigger("OnTriggerExit", Prop<PropRamp>("ramp", 0f), player);  // leaving a ramp in its lane, the car jumps
        Drive(0.1f);
        Assert.True(pc.playerTf.position.y > 0.1f);

        Trigger("OnTriggerEnter", player, Prop<PropMagnet>("magnet", 2f));
        Assert.True(magnet.activeSelf);
        Assert.False(magnet.GetComponent<MagnetCollider>().enableProp);
        Drive(9.5f);
        Assert.True(magnet.activeSelf);
        Drive(1f);
        Assert.False(magnet.activeSelf);                              // magnetSeconds 10

        Trigger("OnTriggerEnter", player, Prop<PropSprint>("sprint", 2f));
        Assert.True(cache.speedBuff > 0f);
        Assert.True(cache.shieldFlag);
        Assert.True(magnet.GetComponent<MagnetCollider>().enableProp);
        Drive(3.5f);
        Assert.Equal(0f, cache.speedBuff);                            // sprintSeconds 3
        Assert.False(cache.shieldFlag);
        Assert.False(magnet.activeSelf);

        // a shield takes one crash: the NPC car goes and nothing is lost
        Trigger("OnTriggerEnter", player, Prop<PropShield>("shield", 2f));
        Assert.Equal(1, cache.shieldTimes);
        float oil = cache.oilRate;
        PoolMove car = Pooled("npc1", 3f).GetComponent<PoolMove>();
        Trigger("OnTriggerEnter", car.propCol, playerCol);
        Assert.Equal(0, cache.shieldTimes);
        Assert.False(car.activeFlag);
        Assert.Equal(oil, cache.oilRate);

        // unshielded: the car bounces, oil drops by 10 and the speed falls to a fifth; the camera shakes, and a
        // speed-up's zoom it cuts short ends at the fixed distance
        CameraFollow.instance.SpeedUp();
        Engine.Step();
        float speed = cache.nowSpeed;
        oil = cache.oilRate;
        car = Pooled("npc2", 3f).GetComponent<PoolMove>();
        Trigger("OnTriggerEnter", car.propCol, playerCol);
        Assert.True(car.playerCrushFlag);
        Assert.Equal(oil - 10f, cache.oilRate, 3);
        Engine.Step();
        Assert.True(cache.nowSpeed < speed * 0.3f);
        Drive(1f);
        Assert.Equal(CameraFollow.instance.distanceFixed, CameraFollow.instance.transform.position.z - pc.playerTf.position.z, 2);

        // in fury a crash scores and costs no oil; at its end a shockwave bounces the NPC cars around
        Drive(2f);
        Trigger("OnTriggerEnter", player, Prop<PropFury>("fury", 2f));
        Assert.True(cache.furyFlag);
        oil = cache.oilRate;
        float score = cache.score;
        car = Pooled("npc3", 3f).GetComponent<PoolMove>();
        Trigger("OnTriggerEnter", car.propCol, playerCol);
        Assert.Equal(score + 2, cache.score, 3);                      // scorePerCar
        Assert.Equal(oil, cache.oilRate);
        Drive(4.5f);
        PoolMove near = Pooled("npc4", 45f, 5f).GetComponent<PoolMove>();
        Drive(1f);
        Assert.False(cache.furyFlag);                                 // furySeconds 5
        Assert.True(near.activeFlag && near.playerCrushFlag);
    }

    [Fact]
    public void Colliders_MagnetPullsCoinsAheadOnlyCheatingTurnsCarsToCoinsPoolColliderKeepsLowCarsAhead()
    {
        NewRole();
        PlayerController pc = StartRace(0);
        EmptyRoad();
        PlayerCache cache = PlayerCache.instance;
        MagnetCollider magnet = pc.playerTf.Find("Magnet").GetComponent<MagnetCollider>();
        Trigger("OnTriggerEnter", pc.playerTf.GetComponent<PlayerCollider>(), Prop<PropMagnet>("magnet", 2f));

        PropCoin ahead = Prop<PropCoin>("coin", 8f), behind = Prop<PropCoin>("coin", -3f);
        PropShield shield = Prop<PropShield>("shield", 8f);
        foreach (PropItemBase p in new PropItemBase[] { ahead, behind, shield })
            Trigger("OnTriggerEnter", magnet, p);
        Assert.True(ahead.absorbFlag);
        Assert.False(behind.absorbFlag);
        Assert.False(shield.absorbFlag);                              // props only while enableProp
        magnet.enableProp = true;                                     // as a sprint sets it
        Trigger("OnTriggerEnter", magnet, shield);
        Assert.True(shield.absorbFlag);
        float coin = cache.coin;
        Drive(1f);
        Assert.Equal(coin + 1, cache.coin);                           // pulled in and taken once
        Assert.False(ahead.GetComponent<PoolItemBase>().activeFlag);

        CheatingCollider cheating = pc.playerTf.Find("Cheating").GetComponent<CheatingCollider>();
        PoolMove car = Pooled("npc1", 4f, 2.5f).GetComponent<PoolMove>();
        Vector3 at = car.propCol.transform.position;
        Trigger("OnTriggerEnter", cheating, car.propCol);
        Assert.False(car.activeFlag);
        Assert.Contains(Engine.Objects, go => go.activeSelf && go.GetComponent<PropCoin>() != null && go.transform.position == at);

        PoolCollider recycler = pc.playerTf.Find("PoolCollider").GetComponent<PoolCollider>();
        PoolMove low = Pooled("npc2", 5f).GetComponent<PoolMove>();
        PoolMove high = Pooled("npc3", 5f).GetComponent<PoolMove>();
        high.transform.position += new Vector3(0f, 2f, 0f);          // bounced into the air
        PoolMove passed = Pooled("npc4", -20f).GetComponent<PoolMove>();
        foreach (PoolMove m in new[] { low, high, passed })
            Trigger("OnTriggerExit", recycler, m.propCol);
        Assert.True(low.activeFlag);
        Assert.False(high.activeFlag);
        Assert.False(passed.activeFlag);
    }

    [Fact]
    public void NpcCar_TouchingACarAheadStopsItThenItRegainsItsOwnScaledSpeed()
    {
        NewRole();
        PlayerController pc = StartRace(0);
        EmptyRoad();
        pc.config.speedScale = 2f;
        PoolMove car = Pooled("npc1", 400f, 5f).GetComponent<PoolMove>();     // 15 to 25, scaled: 30 to 50
        PoolMove ahead = Pooled("npc2", 420f, -5f).GetComponent<PoolMove>();
        Engine.Step();
        Trigger("OnTriggerEnter", car.propCol, ahead.propCol);
        Drive(10f);
        float z = car.transform.position.z;
        Engine.Step();
        float own = (car.transform.position.z - z) * 60f - PlayerCache.instance.logicSpeed * 0.4f;
        Assert.InRange(own, 29f, 49f);                                          // its start speed less 2, scaled once
    }

    [Fact]
    public void GasButton_FullGasIsFreeThenCostsDiamondsAndLackingThemOffersTheSdksDiamondPack()
    {
        NewRole();
        DataHolder.Instance().LoadMaxPrice(50);
        PlayerController pc = StartRace(0);
        EmptyRoad();
        PlayerCache cache = PlayerCache.instance;

        pc.HitGasButton();                                            // full: free nitro with fury
        Engine.Step();
        Assert.True(cache.gasRate < 5f);
        Assert.True(cache.furyFlag);
        pc.HitGasButton();                                            // no second one while in fury
        Assert.False(Components.Confirm.IsShow());
        Drive(8.5f);

        pc.HitGasButton();
        Assert.True(cache.gamePause);
        Assert.Equal(string.Format(Strings.TXT_GasRate_Diamond, 50), Play.Text("confirm(Clone)/messageTF"));
        Play.Run("click cancelButton");
        Drive(1f);
        Assert.False(cache.gamePause);

        // lacking diamonds: the SDK's dearest diamond pack (LoadMaxPrice's pick) with full gas as a gift
        DataHolder.UpdateAsset(new List<DTOAssetItem> { new DTOAssetItem { AssetType = 1, Value = 10 } });
        float gas = cache.gasRate;
        pc.HitGasButton();
        Assert.Equal(string.Format(Strings.TXT_GasRate_Cash, 50, "500钻石"), Play.Text("confirm(Clone)/messageTF"));
        Play.Run("click okButton");                                   // shop.newbill, then the SDK answers unpaid
        Drive(1.5f);
        Assert.False(cache.gamePause);
        Assert.InRange(cache.gasRate, gas, gas + 10f);                // only the slow refill
        Assert.Equal(10, DataHolder.GetDiamond());

        typeof(Engine).Assembly.GetType("UnityEngine.ChannelActivity")
            .GetField("paid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);
        pc.HitGasButton();
        Play.Run("click okButton");
        Drive(2.5f);
        Assert.True(cache.gasRate > 99f);                             // paid: full gas
        Assert.True(cache.furyFlag);
    }
}
