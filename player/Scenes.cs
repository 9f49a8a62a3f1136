// The game's scenes and prefabs as the editor saved them, holding only the objects, components and field
// values the scripts use, named as the scripts look them up. Every scene has one root, "UI Root"; the
// screens sit right under it, so a screen's transform.parent (where Alert, Confirm and the focus marker
// go) is the root. 3D models sit under a second root, "Models". RacingScene.cs adds the Racing scene
// and its prefabs by implementing RegisterRacing (it may use Root, Sound and the Kit).
using UnityEngine;
using Components;

public static partial class Scenes
{
    /// <summary>
    /// Registers each scene and prefab builder with Engine under the name the scripts load it by.
    /// RegisterRacing runs last; under C# partial-method rules, when no file implements it, the
    /// call is removed and no Racing scene is registered.
    /// </summary>
    public static void RegisterAll()
    {
        Engine.RegisterScene("Init", InitScene);
        Engine.RegisterScene("Loading", LoadingScene);
        Engine.RegisterScene("Loading2", Loading2Scene);
        Engine.RegisterScene("Menu", MenuScene);
        Engine.RegisterScene("CreateCar", CreateCarScene);
        Engine.RegisterScene("Mission", MissionScene);
        Engine.RegisterPrefab("UIPrefab/FocusMenu", FocusMenuPrefab);
        Engine.RegisterPrefab("UIPrefab/confirm", ConfirmPrefab);
        Engine.RegisterPrefab("UIPrefab/recommend", RecommendPrefab);
        Engine.RegisterPrefab("UIPrefab/recommendCar", RecommendCarPrefab);
        Engine.RegisterPrefab("Prefabs/HeroTile", HeroTilePrefab);
        Engine.RegisterPrefab("Prefabs/RankTile", RankTilePrefab);
        RegisterRacing();
    }

    /// <summary>
    /// Partial methods must return void and take no access modifier. RacingScene.cs supplies the
    /// body; if it does not, the declaration and its call both fall away without error.
    /// </summary>
    static partial void RegisterRacing();

    static GameObject Root()
    {
        // Gives a parentless object named "UI Root". Each scene builder calls this once and passes
        // the result down as the parent of every screen it builds.
        return Kit.Go(null, "UI Root");
    }

    // Music and sounds of a scene: the scripts play BGM 0-1 and sounds 0-1.
    static SoundManager2 Sound(GameObject root)
    {
        return Kit.Ui<SoundManager2>(root, "SoundManager", s =>
        {
            s.clipsBgm = Kit.Clips("bgm", 2);
            s.clipsSnd = Kit.Clips("snd", 2);
        });
    }

    // The SDK calls back the object named Init (PostInit), which loads Loading.
    static void InitScene()
    {
        Kit.Ui<Init>(Root(), "Init");
    }

    static void LoadingScene()
    {
        GameObject root = Root();
        Sound(root);
        // nameTF is given the GameObject of the UIInput made under the login panel, not the
        // UIInput component itself.
        LoginUI login = Kit.Ui<LoginUI>(root, "LoginPanel", l => l.nameTF = Kit.Ui<UIInput>(l.gameObject, "nameTF").gameObject);
        Kit.Wire(login);
        // The LoginPanel and LoadingData objects are both built before LoadingUI, because its
        // lambda stores their GameObjects.
        DataLoading data = Kit.Wire(Kit.Ui<DataLoading>(root, "LoadingData"));
        Kit.Ui<LoadingUI>(root, "LoadingUI", l =>
        {
            l.LoginPanel = login.gameObject;
            l.LoadingData = data.gameObject;
        });
    }

    static void Loading2Scene()
    {
        Kit.Wire(Kit.Ui<LoadingUI2>(Root(), "LoadingUI2"));
    }

    static void MenuScene()
    {
        // Models is a second parentless root beside UI Root. The car and hero model lists for the
        // controller below are taken from it.
        GameObject root = Root(), models = Kit.Go(null, "Models");
        Sound(root);
        Kit.Wire(Kit.Ui<CoinAsset>(root, "Coin"));
        // Kept in a variable so the controller can receive both its GameObject and its
        // repairButton.
        CarRepairProgress repair = Kit.Wire(Kit.Ui<CarRepairProgress>(root, "RepairPrefab"));

        MenuUI menu = Kit.Wire(Kit.Ui<MenuUI>(root, "MenuPanel"));
        // Built only after Wire returns, so the array holds whatever the five button fields hold
        // at that point. The order is match, pass, select, upgrade car, mall, and it fixes the
        // index each button has in Menu_Objs.
        menu.Menu_Objs = new[] { menu.matchButton, menu.passButton, menu.selectButton, menu.upgradeCarButton, menu.mallButton };

        StartUI start = Kit.Ui<StartUI>(root, "StartPanel", s =>
        {
            s.rankTilePrefab = Kit.Prefab("Prefabs/RankTile");
            s.listContainer = Kit.Go(s.gameObject, "listContainer");
        });
        // The reward panel is switched off right after Wire, so the start panel first shows
        // without it.
        Kit.Wire(start).rewardPanel.SetActive(false);

        CreateRoleUI create = Kit.Ui<CreateRoleUI>(root, "CreatePanel", c =>
        {
            c.roleTilePrefab = Kit.Prefab("Prefabs/HeroTile");
            c.listContainer = Kit.Go(c.gameObject, "listContainer");
        });
        Kit.Wire(create);

        // Unlike the other panels, this one is made with Kit.Go and Kit.Add rather than Kit.Ui,
        // and Kit.Go gets a third argument of false.
        UpgradeRoleUI upgrade = Kit.Wire(Kit.Add<UpgradeRoleUI>(Kit.Go(root, "UpgradeRolePanel", false)));
        // Each tuple pairs a field name with a count, as ("stars", 5) and ("backgrounds", 4) do
        // elsewhere: here 8 for buyButtons and 8 for tileSprites.
        MallUI mall = Kit.Wire(Kit.Ui<MallUI>(root, "MallPanel"), ("buyButtons", 8), ("tileSprites", 8));

        MapUI map = Kit.Ui<MapUI>(root, "MapPanel");
        map.MAP_TILES = new GameObject[4];
        for (int i = 0; i < map.MAP_TILES.Length; i++)
            map.MAP_TILES[i] = Kit.Wire(Kit.Ui<MapTile>(map.gameObject, "map" + (i + 1))).gameObject;

        // Built last in the scene because its lambda reads menu, start, create, upgrade, mall, map
        // and repair, which must all exist by then.
        Kit.Wire(Kit.Ui<BearUIController>(root, "UIController", b =>
        {
            b.MenuPanel = menu.gameObject;
            b.StartPanel = start.gameObject;
            b.CreatePanel = create.gameObject;
            b.UpgradeRolePanel = upgrade.gameObject;
            b.MallPanel = mall.gameObject;
            b.MapPanel = map.gameObject;
            b.RepairPrefab = repair.gameObject;
            b.RepairButton = repair.repairButton;
            b.PlayerCars = Kit.Models(models, "car", 7);
            b.PlayerHeros = Kit.Models(models, "hero", 5);
        }));
    }

    static void CreateCarScene()
    {
        GameObject root = Root();
        Sound(root);
        Kit.Wire(Kit.Ui<CoinAsset>(root, "Coin"));
        CreateCarUI ui = Kit.Ui<CreateCarUI>(root, "CreateCarUI");
        // Both panels are set on ui before the Fill calls, because those calls take them as the
        // parents to search under.
        ui.BuyPanel = Kit.Go(ui.gameObject, "BuyPanel");
        ui.PropertyPanel = Kit.Go(ui.gameObject, "PropertyPanel");
        Kit.Fill(ui, ui.BuyPanel, "buyPrice costTF buyBtn");
        // The names are separated by single spaces, so each concatenated piece ends with a space
        // before the next piece joins it.
        Kit.Fill(ui, ui.PropertyPanel, "accelerationBtn accelerationBar accelerationFromTF accelerationToTF "
            + "accelerationPriceValue accelerationPriceType accelerationLv accelerationMax "
            + "highSpeedBtn highSpeedBar highSpeedFromTF highSpeedToTF highSpeedPriceValue highSpeedPriceType highSpeedLv highSpeedMax "
            + "fuelEconomyBtn fuelEconomyBar fuelEconomyFromTF fuelEconomyToTF fuelEconomyValue fuelEconomyType fuelEconomyLv fuelEconomyMax");
        // This scene keeps no models variable; the Models root is made inline, and its seven cars
        // go to CarPrefab.
        ui.CarPrefab = Kit.Models(Kit.Go(null, "Models"), "car", 7);
        // Wire returns ui, whose LevelUpParticle is then switched off so the particle does not
        // show when the scene opens.
        Kit.Wire(ui, ("stars", 5)).LevelUpParticle.SetActive(false);
    }

    static void MissionScene()
    {
        GameObject root = Root(), models = Kit.Go(null, "Models");
        Sound(root);
        MissionUI ui = Kit.Ui<MissionUI>(root, "MissionUI", m =>
        {
            m.PlayerCars = Kit.Models(models, "car", 7);
            m.PlayerHeros = Kit.Models(models, "hero", 5);
        });
        // Wire runs after the lambda has already filled PlayerCars and PlayerHeros.
        Kit.Wire(ui, ("backgrounds", 4));
    }

    // The focus marker: FocusMenu sets its panel depth.
    static GameObject FocusMenuPrefab()
    {
        GameObject go = Kit.Go(null, "FocusMenu");
        go.AddComponent<UIPanel>();
        return go;
    }

    static GameObject ConfirmPrefab()
    {
        GameObject go = Kit.Go(null, "confirm");
        go.AddComponent<UIPanel>();
        Kit.Wire(go.AddComponent<ConfirmScript>());
        return go;
    }

    // Its copy is "recommend(Clone)", the object the SDK calls back after paying.
    static GameObject RecommendPrefab()
    {
        GameObject go = Kit.Go(null, "recommend");
        // go is passed as the parent of the five hero models, so the models belong to this
        // prefab's own object rather than to a scene root.
        Kit.Wire(Kit.Add<RecommendHeroScript>(go, r => r.PlayerHeros = Kit.Models(go, "hero", 5)));
        return go;
    }

    static GameObject RecommendCarPrefab()
    {
        GameObject go = Kit.Go(null, "recommendCar");
        Kit.Wire(Kit.Add<RecommendCarScript>(go, r => r.PlayerCars = Kit.Models(go, "car", 7)));
        return go;
    }

    static GameObject HeroTilePrefab()
    {
        GameObject go = Kit.Go(null, "HeroTile");
        // As in RecommendPrefab, the tile's own object is the parent of its hero models.
        Kit.Wire(Kit.Add<HeroTile>(go, t => t.HeroModels = Kit.Models(go, "hero", 5)));
        return go;
    }

    static GameObject RankTilePrefab()
    {
        GameObject go = Kit.Go(null, "RankTile");
        // RankTile gets no field values here, unlike HeroTile.
        Kit.Wire(go.AddComponent<RankTile>());
        return go;
    }
}
