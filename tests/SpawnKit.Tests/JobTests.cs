// One test per job of JOBS.md, each played through the player as its commands do (keys, clicks, waits) against the
// game server stand-in; each checks what the player shows, or what the client kept of the server's answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PelreBex.Data.Transfer;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Each test plays one job end to end against the server from GameHost. The class fixture keeps
/// that one server up across all the tests of this class.
/// </summary>
public class JobTests : IClassFixture<GameHost>, IDisposable
{
    /// <summary>
    /// The working folder from before the test, which Dispose restores.
    /// </summary>
    readonly string home = Environment.CurrentDirectory;
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh temp folder and its own
    /// PlayerPrefs.txt.
    /// </summary>
    readonly string work = Directory.CreateTempSubdirectory("spawnkit-job").FullName;

    public JobTests()
    {
        // Set before any Play call, so Fresh and Boot read and write PlayerPrefs.txt here.
        Environment.CurrentDirectory = work;
    }

    public void Dispose()
    {
        // The old folder is restored before the delete, since a folder that is the current
        // directory may not be removable.
        Environment.CurrentDirectory = home;
        Directory.Delete(work, true);
    }

    [Fact]
    public void Job01_SdkSignInLoadsLoadingAndKeepsTheAccount()
    {
        string log = Fresh();
        // The sign-in goes from Init straight to Loading, with no scene in between.
        Assert.Contains("[scene Init]\n[scene Loading]", log);
        string uid = DataHolder.Instance().uid;
        Assert.False(string.IsNullOrEmpty(uid));
        // The account id is kept as a tab-separated uid line in PlayerPrefs.txt.
        Assert.Contains("uid\t" + uid, File.ReadAllText("PlayerPrefs.txt"));

        // A restart reads the same uid back instead of signing in a new account.
        Boot();
        Assert.Equal(uid, DataHolder.Instance().uid);
    }

    [Fact]
    public void Job02_NewAccountGetsTheNamePanelAKnownOneGoesOn()
    {
        Assert.Contains("login success...", Fresh());
        string screen = Screen();
        // A new account lands on the name panel, with the focus on confirm.
        Assert.Contains("LoginPanel/nameTF: input", screen);
        Assert.Contains("focus: LoginPanel/confirmBtn", screen);
        CreateRole();

        // The second boot of a known account goes straight to the Menu, with no name panel.
        string log = Boot();
        Assert.Contains("[scene Menu]", log);
        Assert.DoesNotContain("LoginPanel", Screen());
    }

    [Fact]
    public void Job03_CreateRoleWithRandomNameATakenNameGetsTheServersHint()
    {
        // The first account takes the name. Fresh then deletes PlayerPrefs.txt, so the next
        // account is new and its name collides.
        string taken = ToMenu();
        Assert.Equal(taken, Text("UIController/nameTF"));

        Fresh();
        string random = Ui<UIInput>("LoginPanel/nameTF").value;
        Assert.False(string.IsNullOrEmpty(random));
        // The taken name is typed over the random one.
        string log = Run("type nameTF " + taken, "ok");
        Assert.Contains("Alert Message = [ff0000]该角色名称已存在[-]", log);
        string hint = Ui<UIInput>("LoginPanel/nameTF").value;
        // The server's hint starts with the taken name and adds to it.
        Assert.StartsWith(taken, hint);
        Assert.NotEqual(taken, hint);

        Run("ok", "ok");        // the alert, then the hint name
        Assert.Equal(hint, Text("UIController/nameTF"));
    }

    [Fact]
    public void Job04_LoadsTheRoleAndEntersTheMenuWithNameHeroAndCar()
    {
        string name = ToMenu();
        Assert.Equal(name, DataHolder.GetUserBasicInfo().RoleInfo.rname);
        // A new role starts on hero 1 and car 1 and owns only those two.
        Assert.Equal((1, 1), (DataHolder.GetUserBasicInfo().RoleInfo.OnHeroNo, DataHolder.GetUserBasicInfo().RoleInfo.OnCarNo));
        Assert.Single(DataHolder.GetUserDetailInfo().HeroList);
        Assert.Single(DataHolder.GetUserDetailInfo().CarList);
        string screen = Screen();
        Assert.Contains("UIController/nameTF: \"" + name + "\"", screen);
        Assert.Contains("models: car1 hero1", screen);
        // The start purse holds 30000 coins.
        Assert.Contains("Coin/valueTF: \"30000\"", screen);
    }

    [Fact]
    public void Job05_MenuFocusMovesWithTheKeysAndBackAsksToQuit()
    {
        ToMenu();
        // Six downs go all the way round: the repair button is the last stop before focus wraps
        // back to match.
        Assert.Contains("focus: MenuPanel/matchButton", Screen());
        Run("down");
        Assert.Contains("focus: MenuPanel/passButton", Screen());
        Run("down", "down", "down", "down");
        Assert.Contains("focus: RepairPrefab/repairButton", Screen());
        Run("down");
        Assert.Contains("focus: MenuPanel/matchButton", Screen());

        // back opens the quit confirm, and a second back closes it without quitting. Then back and
        // ok quits.
        Run("back");
        string screen = Screen();
        Assert.Contains("confirm(Clone)/messageTF: \"确定要退出游戏吗？\"", screen);
        Assert.Contains("focus: confirm(Clone)/okButton", screen);
        Run("back");
        screen = Screen();
        Assert.DoesNotContain("confirm(Clone)", screen);
        Assert.Contains("focus: MenuPanel/matchButton", screen);
        Assert.False(Engine.Quitting);
        Run("back", "ok");
        Assert.True(Engine.Quitting);
    }

    [Fact]
    public void Job06_RepairFromTheTopButton()
    {
        ToMenu();
        // up from match goes to the repair button, the reverse of the wrap. With no wear, ok only
        // brings an alert.
        Run("up");
        Assert.Contains("Alert Message = [ff0000]赛车没有损耗，无需修理！[-]", Run("ok"));
        Run("ok");
        Assert.Contains("focus: MenuPanel/matchButton", Screen());

        // One race at score 0 on the server wears the car to 80% HP, which the repair bar shows
        // after the restart.
        ServerRace(0, 0);
        Boot();
        Assert.Equal(0.8f, Bar("RepairPrefab/progressBar"), 2);
        Run("up", "ok");
        // 20% wear costs 4 diamonds, so the start purse of 100 diamonds drops to 96.
        Assert.Equal("本次维修需消耗 4 钻石", Text("confirm(Clone)/messageTF"));
        Run("ok");
        Assert.Equal(1f, Bar("RepairPrefab/progressBar"));
        Assert.Equal(96, DataHolder.GetDiamond());
        Assert.Contains("focus: MenuPanel/matchButton", Screen());
    }

    [Fact]
    public void Job07_HeroesUnlockWithPriceConfirmAndSetOnLackOfDiamondsGetsTheServersMessage()
    {
        ToMenu();
        Run("down", "down", "ok");
        Assert.Equal(3, Screen().Split('\n').Count(l => l.Contains("HeroTile(Clone)/nickName")));
        // Two rights select the third hero, and the confirm names its price of 100 diamonds.
        Run("right", "right", "ok");
        Assert.Equal("是否花费【100钻石】激活该角色？", Text("confirm(Clone)/messageTF"));
        Run("ok");
        // Hiring sets the new hero on at once.
        Assert.NotNull(DataHolder.getRoleByNo(3));
        Assert.Equal(3, DataHolder.GetUserBasicInfo().RoleInfo.OnHeroNo);

        Run("right", "ok");         // the next page: 烈焰 for 200 diamonds
        Assert.Equal("是否花费【200钻石】激活该角色？", Text("confirm(Clone)/messageTF"));
        // After paying 100 the role has 0 diamonds, so the server refuses the 200 and its message
        // shows as an alert.
        Assert.Contains("Alert Message = [ff0000]钻石不足，无法完成[-]", Run("ok"));
        Assert.Null(DataHolder.getRoleByNo(4));

        Boot();                     // the server kept the hire, its price and the hero set on
        // 0 = 100 start diamonds − 100 for hero 3.
        Assert.Equal(0, DataHolder.GetDiamond());
        Assert.Equal(3, DataHolder.GetUserBasicInfo().RoleInfo.OnHeroNo);
        Assert.Contains("models: car1 hero3", Screen());
    }

    [Fact]
    public void Job08_HeroUpgradeRaisesLevelAndCost()
    {
        ToMenu();
        Run("down", "down", "ok", "ok");
        Assert.Equal("阿飞", Text("UpgradeRolePanel/nameTF"));
        Assert.Equal("1", Text("UpgradeRolePanel/levelTF"));
        Assert.Equal("1000", Text("UpgradeRolePanel/costTF"));
        // One upgrade charges the 1000 coins shown: 30000 − 1000 = 29000. The next level shows a
        // cost of 2000.
        Run("ok");
        Assert.Equal("2", Text("UpgradeRolePanel/levelTF"));
        Assert.Equal("2000", Text("UpgradeRolePanel/costTF"));
        Assert.Equal(2, DataHolder.getRoleByNo(1).HeroLv);
        Assert.Equal(29000, DataHolder.GetCoin());
    }

    [Fact]
    public void Job09_CarsBuyTheEarlierCarFirstSetOnAndUpgradeThreeProperties()
    {
        ToMenu();                   // the start purse: 30000 coins, enough for 追风 (20000)
        // click presses a button by name. The car shop is reached through Loading2.
        Assert.Contains("[scene Loading2]\n[scene CreateCar]", Run("click upgradeCarButton"));
        Assert.Equal("旋风", Text("CreateCarUI/carNameTF"));
        Run("right");
        Assert.Equal("追风", Text("CreateCarUI/carNameTF"));
        // 30000 − 20000 leaves 10000 coins.
        Assert.Contains("Alert Message = [ff0000]恭喜您，【追风】购买成功[-]", Run("ok"));
        Assert.Equal(10000, DataHolder.GetCoin());

        Run("ok");
        foreach (string prop in new[] { "acceleration", "highSpeed", "fuelEconomy" })
        {
            float bar = Bar("CreateCarUI/PropertyPanel/" + prop + "Bar");
            Assert.Equal("1", Text("CreateCarUI/PropertyPanel/" + prop + "Lv"));
            Run("ok");
            Assert.Equal("2", Text("CreateCarUI/PropertyPanel/" + prop + "Lv"));
            Assert.True(Bar("CreateCarUI/PropertyPanel/" + prop + "Bar") > bar, prop);
            Run("down");
        }
        DTOCarItem car = DataHolder.getCarByNo(2);
        Assert.Equal((2, 2, 2), (car.AccSpeedLv, car.MaxSpeedLv, car.MaxDistanceLv));
        // The three upgrades cost 1500 coins together: 10000 − 8500.
        Assert.Equal(8500, DataHolder.GetCoin());

        // Two cars further on is 赤焰, which needs 银箭 first, so the confirm offers the earlier car.
        Run("right", "right", "ok");
        Assert.Equal("赤焰", Text("CreateCarUI/carNameTF"));
        Assert.Equal("需要先购买赛车【银箭】，是否购买？", Text("confirm(Clone)/messageTF"));
        // back closes the confirm and two lefts return to 追风 before leaving. The Menu then shows
        // car 2 on.
        Run("back", "left", "left");
        Assert.Contains("[scene Menu]", Run("back"));
        Assert.Equal(2, DataHolder.GetUserBasicInfo().RoleInfo.OnCarNo);
        Assert.Contains("models: car2 hero1", Screen());
    }

    [Fact]
    public void Job10_MallGridBillAndTheUnpaidAnswerGivesTheFocusBack()
    {
        ToMenu();
        // Four downs from match reach the mall.
        Run("down", "down", "down", "down", "ok");
        string screen = Screen();
        for (int i = 1; i <= 8; i++)
            Assert.Contains("MallPanel/buyButtons" + i + ": ", screen);     // the SDK names no limit: 100, all columns
        Run("right", "ok");
        Assert.Equal("确定花费【30人民币 】购买 【30000金币】吗？", Text("confirm(Clone)/messageTF"));
        // ok sends the bill to the SDK, which answers unpaid. No alert shows, the confirm closes
        // and the focus returns to the button that asked.
        string log = Run("ok");
        Assert.DoesNotContain("Alert", log);
        screen = Screen();
        Assert.DoesNotContain("confirm(Clone)", screen);
        Assert.Contains("focus: MallPanel/buyButtons2", screen);
        // Nothing was added: the purse is still 30000.
        Assert.Equal(30000, DataHolder.GetCoin());
        // Focus still moves after the confirm closed, so key handling has come back.
        Run("right");
        Assert.Contains("focus: MallPanel/buyButtons3", Screen());
    }

    [Fact]
    public void Job11_ScoreLobbyRankPagesAndMyBest()
    {
        // Eleven other players with at least 1000000 each fill more than one page of ten, so the
        // rank list has a second page.
        OtherPlayers(11, 1000000);
        ToMenu();
        ServerRace(7, 0);
        Input.Press(KeyCode.Return);        // the lobby opens; the page keys come before its rank list
        Engine.Step();
        StartUI lobby = Ui<StartUI>("StartPanel");
        // Down and up go in before the list request is answered. The checks below show the list
        // still opens on page one.
        lobby.keyDownHandle();
        lobby.keyUpHandle();
        Run("wait 0");
        Assert.Equal("7", Text("StartPanel/myTodayRank"));
        Assert.Equal("7", Text("StartPanel/myWeekRank"));
        // The first tile of page one is rank 1, with the gold icon.
        Assert.Equal("1", Text("StartPanel/listContainer/RankTile(Clone)/RankTF"));
        Assert.Equal("gold", Sprite("StartPanel/listContainer/RankTile(Clone)/RankIcon"));
        Assert.Equal(10, Screen().Split('\n').Count(l => l.Contains("RankTile(Clone)/RankTF")));
        // On the first page the up arrow shows arrow02. After paging down it turns to arrow01.
        Assert.Equal(("arrow02", "arrow01"), (Sprite("StartPanel/upArrow"), Sprite("StartPanel/downArrow")));

        // down shows page two, whose first tile is rank 11.
        Run("down");
        Assert.Equal("11", Text("StartPanel/listContainer/RankTile(Clone)/RankTF"));
        Assert.Equal("arrow01", Sprite("StartPanel/upArrow"));
        Run("up");
        Assert.Equal("1", Text("StartPanel/listContainer/RankTile(Clone)/RankTF"));

        Run("left", "ok");          // the week tab
        Assert.Equal("weekRank", Sprite("StartPanel/weekRank"));
        Assert.Equal("1", Text("StartPanel/listContainer/RankTile(Clone)/RankTF"));
    }

    [Fact]
    public void Job12_OffersBeforeARaceRechargeConfirmAndHire()
    {
        ToMenu();
        // From the Menu, two oks open the lobby and press play, which shows the hero offer first.
        Run("ok", "ok");
        Assert.Contains("想要加入你的队伍！", Text("recommend(Clone)/tip"));
        Run("down", "ok");          // go on: the car offer
        Assert.Equal("驾驶追风，让你体验真正的速度与激情！", Text("recommendCar(Clone)/tip"));
        // There is no coin tip, since 追风 at 20000 fits in the 30000 purse.
        Assert.DoesNotContain("recommendCar(Clone)/coinTip", Screen());
        Assert.Contains("[scene Racing]", Run("ok"));   // hired, set on, and off to the race
        Assert.Equal(2, DataHolder.GetUserBasicInfo().RoleInfo.OnCarNo);
        // 30000 − 20000 for 追风.
        Assert.Equal(10000, DataHolder.GetCoin());

        Boot();
        Run("ok", "ok", "down", "ok");                  // the next car, 银箭, costs 50000
        Assert.Contains("recommendCar(Clone)/coinTip", Screen());
        Run("ok");
        // 50000 is more than the 10000 left, so ok asks for a recharge instead.
        Assert.Equal("金币不足，是否花费【100元】购买【100000金币】？", Text("confirm(Clone)/messageTF"));
        Assert.DoesNotContain("Alert", Run("ok"));      // bill, then the SDK answers unpaid
        string screen = Screen();
        Assert.DoesNotContain("confirm(Clone)", screen);
        // After the unpaid answer, the focus goes back to the car offer.
        Assert.Contains("focus: recommendCar(Clone)/", screen);

        // no later car to offer: going on from the hero offer closes it before the caller goes on
        DataHolder.GetUserDetailInfo().CarList.AddRange(UnityFrame.Cache.StaticCache.Instance.Data.CarList
            .Where(c => DataHolder.getCarByNo(c.CarNo) == null).Select(c => new DTOCarItem { CarNo = c.CarNo }));
        // Starts true, so a false after the run shows the callback did run.
        bool heroShown = true;
        // The offer chain is started by hand under the lobby's parent. The callback records
        // whether the hero offer still counts as shown when the caller goes on.
        Components.Recommend.checkIfHasRecommend(Ui<StartUI>("StartPanel").transform.parent, () => heroShown = Components.Recommend.isShowHero(), null);
        Assert.Contains("recommend(Clone)/tip", Screen());
        Run("down", "ok");
        Assert.False(heroShown);
    }

    [Fact]
    public void Job13_RepairPromptThenLoading2IntoRacing()
    {
        ToMenu();
        ServerRace(0, 0, 5);        // a race's diamond prize reaches the server
        ServerRace(0, 0);           // HP 60: the car runs at 70%
        Boot();
        Run("ok", "ok", "down", "ok", "down", "ok");
        // 40% wear, as 100 − 60. The message names the 30% loss and the 8-diamond price.
        Assert.Equal("您的赛车已损耗40%，性能将减弱30%，可消耗8钻石立即维修", Text("confirm(Clone)/messageTF"));

        Input.Press(KeyCode.Return);        // 立即维修, then the progress frame by frame: Loading2's, then Racing's
        var shown = new List<string>();
        UILabel racing = null;
        // Frames are stepped one at a time, up to 3000, until Racing's loadingTF label has
        // appeared and then gone inactive.
        for (int frame = 0; frame < 3000 && (racing == null || racing.gameObject.activeInHierarchy); frame++)
        {
            // While a request is out, each frame first waits a millisecond so the answer can
            // arrive between steps.
            if (Engine.Pending > 0)
                Thread.Sleep(1);
            Engine.Step();
            // Loading2's label is named percent and Racing's is named loadingTF. Whichever one
            // exists is read.
            GameObject label = GameObject.Find("percent") ?? GameObject.Find("loadingTF");
            if (label != null && label.GetComponent<UILabel>().text.EndsWith("%"))
                shown.Add(label.GetComponent<UILabel>().text);
            if (label != null && label.name == "loadingTF")
                racing = label.GetComponent<UILabel>();
        }
        Assert.Equal("Racing", Application.loadedLevelName);
        // Repeated readings are dropped, so the order check below only asks that the percentage
        // never goes down.
        int[] values = shown.Distinct().Select(p => int.Parse(p.TrimEnd('%'))).ToArray();
        Assert.Contains(40, values);                    // Loading2 stops at 40 for a race
        Assert.Equal(values.OrderBy(v => v), values);
        Assert.Equal("100%", racing.text);              // and Racing's panel closes at 100
        Assert.Equal(100, DataHolder.GetUserCurrentCar().HP);
        Assert.Equal(97, DataHolder.GetDiamond());          // 100 + 5 - 8
    }

    [Fact]
    public void Job14_MissionMapOpensAStageForItsPriceAndRefusesOneTheRoleCannotPay()
    {
        ToMenu();
        // down and ok from match open the mission map.
        Run("down", "ok");
        Assert.Equal("level1", Sprite("MapPanel/map1/levelIcon"));
        Assert.Contains("MapPanel/map2/lockIcon", Screen());
        Run("right", "ok");         // map 2: 15000 of the 30000 coins
        string screen = Screen();
        Assert.Contains("MapPanel/map2/levelIcon: [level1]", screen);
        Assert.DoesNotContain("MapPanel/map2/lockIcon", screen);
        Assert.Contains("Coin/valueTF: \"15000\"", screen);
        // Opening map 2 opens its first stage, 201, beside map 1's 101.
        Assert.Equal(new[] { 101, 201 }, DataHolder.GetMissionInfo().OpenStageList);

        Assert.Contains("Alert Message = [ff0000]金币不足，无法完成[-]", Run("right", "ok"));     // map 3: 30000
        // ok closes the alert. The focus stays on map 3, still locked, and no coins were taken.
        Run("ok");
        screen = Screen();
        Assert.Contains("focus: MapPanel/map3", screen);
        Assert.Contains("MapPanel/map3/lockIcon", screen);
        Assert.Equal(15000, DataHolder.GetCoin());

        // Back on map 2, which is now open, ok enters its stages.
        Assert.Contains("[scene Mission]", Run("left", "ok"));
        Assert.Equal(2, DataHolder.getMissionMapId());
    }

    [Fact]
    public void Job15_StagePickerCyclesAndALockedStageCannotStart()
    {
        ToMenu();
        // down, ok, ok: the map, then map 1, then its stage picker.
        Assert.Contains("[scene Mission]", Run("down", "ok", "ok"));
        // Stage 1 is open and not yet passed, and its start button is enabled.
        Assert.Equal(("1", "unComplete", "startButton"), (Sprite("MissionUI/missionIndex"), Sprite("MissionUI/passFlag"), Sprite("MissionUI/startButton")));
        Assert.Equal("[b]行驶1公里\n[-]", Text("MissionUI/condition"));
        Assert.Equal("200", Text("MissionUI/rewardTF"));

        // Stage 2 is not open, so ok on its disabled start button shows no offers.
        Run("right");
        Assert.Equal(("2", "unOpen", "startButton_disable"), (Sprite("MissionUI/missionIndex"), Sprite("MissionUI/passFlag"), Sprite("MissionUI/startButton")));
        Run("ok");
        Assert.DoesNotContain("recommend", Screen());
        // Two lefts from stage 2 wrap past stage 1 to stage 8.
        Run("left", "left");
        Assert.Equal("8", Sprite("MissionUI/missionIndex"));
        // right wraps back to stage 1, which starts.
        Run("right", "ok");
        Assert.Contains("recommend(Clone)/tip", Screen());      // stage 1 starts: the offers first
        Assert.Equal(101, DataHolder.getCurrentMissionId());
    }

    [Fact]
    public void Job16_ScoreRaceDrivesScoresBuysGasAndEndsInTheMenu()
    {
        ToMenu();
        ToRace();
        Run("wait 2");
        float km = Km(), score = Score();
        Assert.True(km > 0 && score > 0);
        Transform car = GameObject.Find("Player").transform;
        // right starts a lane change. After 4 s the car's x is between 2.2 and 2.5.
        Run("right", "wait 4");
        Assert.InRange(car.position.x, 2.2f, 2.5f);    // nearing the next lane, at x 2.5

        Run("ok", "wait 1");        // nitro
        // Within a second, nitro drains the gas bar below 0.9.
        Assert.True(Bar("GameUIController/gasBar") < 0.9f);
        Run("wait 8");              // after the 8 s boost, the tank refills slowly: a full one for diamonds
        for (int i = 0; i < 20 && (PlayerCache.instance.forceSprintFlag || PlayerCache.instance.furyFlag); i++)
            Run("wait 0.5");        // a sprint or fury taken on the road holds the button
        Run("ok");
        // With the tank not yet refilled, ok offers a full one for 50 diamonds, and 100 − 50
        // leaves 50.
        Assert.Equal("氮气不足了，是否花费50钻石立即补满并使用？", Text("confirm(Clone)/messageTF"));
        Run("ok");
        Assert.Equal(50, DataHolder.GetDiamond());
        Run("wait 3");
        Assert.True(Km() > km && Score() > score);

        // back ends the race and shows the game-over panel, whose score is at least the last one
        // on the HUD.
        Run("back");
        int prize = int.Parse(Text("GameUIController/GameOver/gameOverCoinTF"));
        Assert.True(int.Parse(Text("GameUIController/GameOver/gameOverScoreTF")) >= Score());
        Assert.Contains("[scene Menu]", Run("back"));
        Assert.Equal(80, DataHolder.GetUserCurrentCar().HP);           // the wear race.end answered
        // The race's coin prize is added to the start purse.
        Assert.Equal(30000 + prize, DataHolder.GetCoin());
    }

    [Fact]
    public void Job17_MissionRaceToItsGoalThenTheWinDialogAndBackToTheStages()
    {
        ToMenu();
        Run("down", "ok", "ok");                        // map 1: stage 1, drive 1 km
        // ok starts stage 1, then down and ok twice go on past the hero offer and the car offer.
        Run("ok", "down", "ok", "down", "ok");
        Driving();
        Assert.Contains("GameUIController/condition1/progressTF", Screen());
        // Waits up to 60 seconds of play for the win dialog.
        for (int i = 0; i < 60 && GameObject.Find("MissionWin") == null; i++)
            Run("wait 1");
        Assert.True(Km() >= 1f);
        Assert.Contains("MissionWin/continueBtn", Screen());
        Assert.Contains(102, DataHolder.GetMissionInfo().OpenStageList);   // mission.end opened the next stage
        // The stage's reward of 200 is added, so at least 30200, more with coins picked up on the
        // road.
        Assert.True(DataHolder.GetCoin() >= 30200);

        // Continue returns to the picker, now on stage 2.
        Assert.Contains("[scene Mission]", Run("ok"));
        Assert.Equal(("2", "unComplete", "startButton"), (Sprite("MissionUI/missionIndex"), Sprite("MissionUI/passFlag"), Sprite("MissionUI/startButton")));
        Run("left");
        // left goes back to stage 1, which shows its passed flag.
        Assert.Equal("passed2", Sprite("MissionUI/passFlag"));
    }

    [Fact]
    public void Job18_PooledItemsArePlacedAheadOfTheCarAndRecycledBehindIt()
    {
        ToMenu();
        ToRace();
        Transform car = GameObject.Find("Player").transform;
        // The car's pool trigger: items that fall behind it are recycled.
        Transform trigger = car.Find("PoolCollider");
        GameObject[] coins = Pooled("coin");
        Assert.NotEmpty(coins);
        Assert.All(coins, c => Assert.True(c.transform.position.z > car.position.z));
        // Track z positions and the size of the coin pool before driving on.
        float[] tracks = Engine.Objects.Where(go => go.name.StartsWith("track")).Select(go => go.transform.position.z).ToArray();
        int pool = Engine.Objects.Count(go => go.name.StartsWith("coin["));

        Run("left", "wait 5", "right", "wait 5");
        // what fell behind the car left its pool trigger and was recycled: no coin or NPC car stays back there
        float back = trigger.position.z - 5f;
        Assert.DoesNotContain(Pooled("coin").Concat(Pooled("npc")), c => c.transform.position.z < back);
        // Each coin seen at first is either still ahead of the line or parked at y −100, which
        // counts as recycled.
        Assert.All(coins, c => Assert.True(c.transform.position.z > back || c.transform.position.y == -100f));

        float at = car.position.z;
        for (int i = 0; i < 20 && !Pooled("coin").Any(c => c.transform.position.z > at); i++)
            Run("wait 1");                               // further on, the spawners place coins of the same pool
        Assert.Contains(Pooled("coin"), c => c.transform.position.z > at);
        // No new coin objects were made, so the pool keeps its size.
        Assert.Equal(pool, Engine.Objects.Count(go => go.name.StartsWith("coin[")));
        float[] now = Engine.Objects.Where(go => go.name.StartsWith("track")).Select(go => go.transform.position.z).ToArray();
        Assert.Equal(tracks.Length, now.Length);        // the same pieces of track, moved ahead
        // Every track piece now lies beyond the old furthest one. On a failure the message prints
        // both lists and the car's z.
        Assert.True(now.Min() > tracks.Max(), string.Join(" ", tracks) + " / " + string.Join(" ", now) + " car " + car.position.z);
    }

    [Fact]
    public void Job19_CoinsOnTheRoadReachTheHudAndACrashCostsOilOrTheShield()
    {
        ToMenu();
        ToRace();
        // Weaves between lanes, left at i 1 and right at i 3 of every four seconds, until a coin
        // is picked up, for at most 20 seconds.
        for (int i = 0; i < 20 && Text("GameUIController/coinTF") == "0"; i++)
            Run(i % 4 == 1 ? "left" : i % 4 == 3 ? "right" : "wait 0", "wait 1");
        Assert.NotEqual("0", Text("GameUIController/coinTF"));

        // an NPC car just ahead in the nearest lane, met at speed with no sprint or fury on
        PlayerCache cache = PlayerCache.instance;
        // Waits in half seconds until no shield or fury is on and the speed has reached 200.
        for (int i = 0; i < 20 && (cache.shieldFlag || cache.furyFlag || Speed() < 200); i++)
            Run("wait 0.5");
        Transform car = GameObject.Find("Player").transform;
        GameObject npc = SpawnKit.PoolManager.instance.LoadObject("npc1");
        // The NPC goes 15 units ahead in the lane nearest the car. x is rounded to a multiple of
        // 2.5, so an x of 2.3 gives round(0.92) × 2.5 = 2.5.
        npc.transform.position = new Vector3(Mathf.Round(car.position.x / 2.5f) * 2.5f, 0f, car.position.z + 15f);
        npc.GetComponent<SpawnKit.PoolItemBase>().SetActive(true);
        float oil = Bar("GameUIController/oilBar"), speed = Speed();
        int shields = cache.shieldTimes;
        Run("wait 1");
        // With a shield left, the crash uses one. Without one, the oil drops by more than 0.08 of
        // the bar and the speed falls below half.
        Assert.True(shields > 0 ? cache.shieldTimes == shields - 1 : Bar("GameUIController/oilBar") < oil - 0.08f && Speed() < speed / 2);
    }

    static GameObject[] Pooled(string key)
    {
        // A name with [ marks a pooled copy of the key, and activeFlag keeps only the copies in
        // use.
        return Engine.Objects.Where(go => go.name.StartsWith(key) && go.name.Contains("[")
            && go.GetComponent<SpawnKit.PoolItemBase>().activeFlag).ToArray();
    }

    [Fact]
    public void Job20_MusicSoundsAndMute()
    {
        ToMenu();
        // The Menu plays bgm1, and moving the focus adds snd1.
        Assert.Contains("playing: bgm1\n", Screen());
        Run("down");
        Assert.Contains("playing: snd1 bgm1\n", Screen());
        // ok here opens the car shop, whose music is bgm2.
        Run("down", "down", "ok");
        Assert.Equal("CreateCar", Application.loadedLevelName);
        Assert.Contains("playing: bgm2\n", Screen());
        Run("back");
        Assert.Contains("playing: bgm1\n", Screen());

        ToRace();
        Assert.True(DataHolder.mMuteBGM && DataHolder.mMuteSND);
        Assert.Contains("playing: bgm engine\n", Screen());   // the race's own sources
        // Two backs: the game-over panel, then the Menu, where the mute is lifted.
        Run("back", "back");
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.False(DataHolder.mMuteBGM || DataHolder.mMuteSND);
        Assert.Contains("playing: bgm1\n", Screen());
    }
}
