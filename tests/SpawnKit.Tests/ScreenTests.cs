// Rules the menu screens rest on, through the player's scenes: the mall's grid by the SDK's max price and
// DataHolder's picks from it, the mission index, the car's HP as CarRepairProgress shows it, and the stage
// states of MapUI and MissionUI.
using System;
using System.Collections.Generic;
using System.Linq;
using PelreBex.Data.Transfer;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the player's scenes and DataHolder's shared static state to check what the menu, mall,
/// map and mission screens show. Each test writes role, mission and shop data into DataHolder first
/// and only then calls Load, so the screen reads the prepared data when the scene loads. The UI is
/// driven either through a panel's key-handler methods or through Press, which feeds one key and
/// steps the engine. Results are read back through Play lookups by object name.
/// </summary>
public class ScreenTests
{
    /// <summary>
    /// Builds a role with hero 1 and car 1. Only the car's HP and the time that HP was recorded
    /// vary, and the car test relies on HPTime to work out the HP regained since then.
    /// </summary>
    static DTORoleInfo Role(int hp, DateTime hpTime)
    {
        return new DTORoleInfo
        {
            RoleInfo = new DTORoleItem { rname = "tester", OnHeroNo = 1, OnCarNo = 1 },
            HeroInfo = new DTOHeroItem { HeroNo = 1, HeroLv = 1 },
            CarInfo = new DTOCarItem { CarNo = 1, HP = hp, HPTime = hpTime },
        };
    }

    /// <summary>
    /// Resets the engine and registers every scene before loading one, then steps once before the
    /// test reads the screen.
    /// </summary>
    static void Load(string scene)
    {
        Engine.Reset();
        Scenes.RegisterAll();
        Engine.LoadFirstScene(scene);
        Engine.Step();
    }

    /// <summary>
    /// Each call presses one key and steps once, so a loop of calls gives one step per press.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.Press(key);
        Engine.Step();
    }

    [Fact]
    public void MallUI_ShowsThePacksTheSdkMaySellAndDataHolderPicksTheDearestOfThem()
    {
        DataHolder.SetUserBasicInfo(Role(100, DateTime.Now));
        DataHolder.SetUserDetailInfo(null);
        DataHolder holder = DataHolder.Instance();
        // With gotoShop true, the menu is loaded and the test looks up the mall panel. The other
        // menu tests set it false.
        holder.gotoShop = true;
        holder.LoadMaxPrice(100);
        Load("Menu");
        MallUI mall = Play.Ui<MallUI>("MallPanel");

        var packs = new[] { (10, "10000金币", "100钻石"), (30, "30000金币", "300钻石"), (50, "50000金币", "500钻石"), (100, "100000金币", "1000钻石") };
        // Each limit allows a different number of packs: 100 allows 4, 50 allows 3, 49 allows 2
        // (the 50 pack is just out) and 10 allows 1.
        foreach (int max in new[] { 100, 50, 49, 10 })
        {
            holder.LoadMaxPrice(max);
            // Init is rerun after each LoadMaxPrice so the grid follows the new limit without
            // reloading the scene.
            mall.Init();
            int cols = packs.Count(p => p.Item1 <= max);
            // The packs are listed in price order, so the last affordable one is the dearest; for
            // max 49 that is the 30 pack.
            var (price, coinPack, diamondPack) = packs[cols - 1];
            // The eight buttons form two rows of four columns, coins above diamonds, so i % 4 is
            // the column. With max 49, buttons 0, 1, 4 and 5 show.
            for (int i = 0; i < 8; i++)
            {
                Assert.Equal(i % 4 < cols, mall.buyButtons[i].activeSelf);
                Assert.Equal(i % 4 < cols, mall.tileSprites[i].activeSelf);
            }

            mall.keyLeftHandle();                              // from the first column round to the dearest
            Assert.Same(mall.buyButtons[holder.SDKCoinWareIdx], FocusMenu.GetFocusTarget());
            mall.keyOkHandle();
            Assert.Equal(string.Format(Strings.TXT_MALLBUY_CONFIRM, price, Strings.TXT_MONEY, coinPack), Play.Text("confirm(Clone)/messageTF"));
            Assert.Equal(coinPack, UnityFrame.Cache.StaticCache.Instance.getShopWare(holder.SDKCoinWareNo).WareName);
            // The dialog is closed before the next key, so the next confirm(Clone) read is the one
            // just opened.
            Components.Confirm.Close();

            // Down from the coin pack moves focus to the diamond pack in the same column.
            mall.keyDownHandle();
            Assert.Same(mall.buyButtons[holder.SDKDiamondWareIdx], FocusMenu.GetFocusTarget());
            mall.keyOkHandle();
            Assert.Equal(string.Format(Strings.TXT_MALLBUY_CONFIRM, price, Strings.TXT_MONEY, diamondPack), Play.Text("confirm(Clone)/messageTF"));
            Assert.Equal(diamondPack, UnityFrame.Cache.StaticCache.Instance.getShopWare(holder.SDKDiamondWareNo).WareName);
            Components.Confirm.Close();
        }
    }

    [Fact]
    public void DataHolder_MissionIndexIsTheFurthestOpenStageOfThatMap()
    {
        DataHolder.SetMissionInfo(null);
        // With no mission info, every map gives -1.
        Assert.Equal(-1, DataHolder.GetMissionIndex(1));
        DataHolder.SetMissionInfo(new DTOMissionRoleItem { OpenStageList = new List<int> { 101, 102, 103, 201, 109 } });
        // Ids read as map times 100 plus stage. Map 1 has 101, 102, 103 and 109, so its index is
        // 9, even with 201 listed between them; map 2 has only 201, so 1; map 3 has none, so -1.
        Assert.Equal(9, DataHolder.GetMissionIndex(1));
        Assert.Equal(1, DataHolder.GetMissionIndex(2));
        Assert.Equal(-1, DataHolder.GetMissionIndex(3));
    }

    [Fact]
    public void CarRepairProgress_ShowsTheHpRecoveredSinceItWasSet()
    {
        DateTime now = DateTime.Now;
        var car = new DTOCarItem { HP = 40, HPTime = now.AddSeconds(-90) };
        Assert.Equal(41, car.RealHP4Unity(now, 1));                     // one point a minute
        Assert.Equal(3510, car.HPCDSeconds(now, 1));                    // 60 points, less the 90 s gone
        // At +3510 s the full 3600 s have passed, so all 60 points are back and HP is 100.
        Assert.Equal(100, car.RealHP4Unity(now.AddSeconds(3510), 1));
        // One second earlier only 3599 s have passed, which is 59 whole minutes, so HP is 99 and 1
        // s remains.
        Assert.Equal(99, car.RealHP4Unity(now.AddSeconds(3509), 1));
        Assert.Equal(1, car.HPCDSeconds(now.AddSeconds(3509), 1));
        Assert.Equal(0, car.HPCDSeconds(now.AddSeconds(3510), 1));
        Assert.Equal(40, car.RealHP4Unity(now.AddSeconds(-600), 1));   // a clock behind the server's adds nothing
        Assert.Equal(100, new DTOCarItem { HP = 100, HPTime = now }.RealHP4Unity(now, 1));
        Assert.Equal(0, car.HPCDSeconds(now, 0));

        DataHolder.SetUserBasicInfo(Role(40, now.AddSeconds(-90)));
        DataHolder.SetUserDetailInfo(null);
        DataHolder.Instance().gotoShop = false;
        Load("Menu");
        // The bar shows 41 of 100 HP as 0.41, checked to three decimals.
        Assert.Equal(0.41f, Play.Ui<CarRepairProgress>("RepairPrefab").progressBar.value, 3);
    }

    [Fact]
    public void MapUI_OpensTheMapsWithOpenStagesAndShowsTheFurthestStage()
    {
        DataHolder.SetUserBasicInfo(Role(100, DateTime.Now));
        DataHolder.SetMissionInfo(new DTOMissionRoleItem { OpenStageList = new List<int> { 101, 102, 103, 209 } });
        DataHolder.Instance().gotoShop = false;
        SceneManager.SetCurrentLoadScene(EnumScene.Mission.ToString());  // back from a stage: the map shows
        Load("Menu");
        MapTile[] tiles = Play.Ui<MapUI>("MapPanel").MAP_TILES.Select(t => t.GetComponent<MapTile>()).ToArray();

        // Map 1's furthest open stage is 3, so its tile shows level3. Map 2's only stage is 209,
        // and its tile shows passed instead of a number.
        Assert.Equal("level3", tiles[0].levelIcon.GetComponent<UISprite>().spriteName);
        Assert.Equal("passed", tiles[1].levelIcon.GetComponent<UISprite>().spriteName);
        // Maps 3 and 4 have no open stage, so they are locked and show the lock icon in place of
        // the level icon.
        Assert.Equal(new[] { false, false, true, true }, tiles.Select(t => t.IsLock()).ToArray());
        Assert.True(tiles[2].lockIcon.activeSelf);
        Assert.False(tiles[2].levelIcon.activeSelf);

        // Five presses across four tiles stop at the last tile without wrapping, unlike the mall's
        // grid. Five lefts likewise stop at the first tile.
        for (int i = 0; i < 5; i++)
            Press(KeyCode.RightArrow);
        Assert.Equal(new[] { false, false, false, true }, tiles.Select(t => t.select.activeSelf).ToArray());
        for (int i = 0; i < 5; i++)
            Press(KeyCode.LeftArrow);
        Assert.True(tiles[0].select.activeSelf);
    }

    [Fact]
    public void MissionUI_ShowsGoalsPrizeAndArtFromTheFurthestStageAndCyclesEightToOne()
    {
        DataHolder.SetUserBasicInfo(Role(100, DateTime.Now));
        DataHolder.SetUserDetailInfo(null);
        DataHolder.SetMissionMapId(2);
        DataHolder.SetMissionInfo(new DTOMissionRoleItem { OpenStageList = new List<int> { 101, 102, 201, 202, 203 } });
        DataHolder.SetCurrentMissionId(0);
        Load("Mission");
        MissionUI ui = Play.Ui<MissionUI>("MissionUI");

        Assert.Equal("3", ui.missionIndex.spriteName);                    // starts at the furthest open stage
        Assert.Equal("[b]行驶4公里\n吃到400金币\n[-]", ui.condition.text);
        Assert.Equal("money", ui.rewardIcon.spriteName);
        Assert.Equal("1200", ui.rewardTF.text);
        Assert.Equal("Mission2_3", ui.tree.spriteName);

        // Stage 4 pays diamonds, so both the reward icon and the amount follow the stage.
        ui.keyRightHandle();
        Assert.Equal("4", ui.missionIndex.spriteName);
        Assert.Equal("diamond", ui.rewardIcon.spriteName);
        Assert.Equal("20", ui.rewardTF.text);

        // Four more moves reach 8. The art index is (stage - 1) % 4 + 1, so stage 8 gives
        // Mission2_4.
        for (int i = 0; i < 4; i++)
            ui.keyRightHandle();
        Assert.Equal("8", ui.missionIndex.spriteName);
        Assert.Equal("Mission2_4", ui.tree.spriteName);                  // stages 5-8 reuse the art of 1-4
        // Right from 8 wraps back to 1.
        ui.keyRightHandle();
        Assert.Equal("1", ui.missionIndex.spriteName);

        DataHolder.SetMissionMapId(3);                                    // no stage recorded on map 3: stage 1, locked
        Load("Mission");
        ui = Play.Ui<MissionUI>("MissionUI");
        Assert.Equal("1", ui.missionIndex.spriteName);
        Assert.Equal("[b]行驶3公里\n[-]", ui.condition.text);
        Assert.Equal("startButton_disable", ui.startButton.spriteName);
    }
}
