// The Racing scene and its prefabs (under "Racing/"), holding what the race's scripts use:
//   Main Camera      CameraFollow (the world root the race hangs its world effects on), Skybox, AudioCore target
//   UI Root          PlayerController (the SDK calls it back by name), the HUD GameUIController with its panels,
//                    MissionWin, MissionFail, SoundManager
//   SpawnManager     with the PoolManager prefab (effects and track items, each pool in rawPairs) and the
//                    spawners SpawnTrack (tracks 0-5), SpawnOnTrack (coins, NPC cars, props, prop cars) and
//                    SpawnGasStation
//   Racing/Player    the car's root: CharacterController, PlayerInput, PlayerCollider, children Magnet,
//                    Cheating and PoolCollider; PlayerConfig places car 1-7, hero 1-5 and the effects on it
// Art and sound are blank placeholders. The triggers are boxes of plain sizes (the engine stand-in's trigger pass
// meets them): the player's car, its Magnet and Cheating ahead and PoolCollider behind it across the lanes, the
// items at their spawn sizes, an NPC car's body, the sight ahead of it and its two sides.
using System;
using System.Collections.Generic;
using UnityEngine;
using SpawnKit;

public static partial class Scenes
{
    static partial void RegisterRacing()
    {
        Racing.Register();
    }

    // Its own names, apart from the other scenes' helpers.
    static class Racing
    {
        // Pooled effects, shown on the player or the camera by PlayerController.ShowEffect (the lamps with emitters).
        static readonly string[] effects = { "EFCoin", "EFSpeed", "EFSpeedWorld", "EFGas", "EFShield", "EFFury",
            "EFShockwave", "EFCarcrash", "EFLeftlamp", "EFRightlamp" };
        // SpawnOnTrack's propPairs, in this order: Eval07 adds more of index 0, Eval08 of index 4.
        static readonly (string key, Type prop)[] props = { ("sprint", typeof(PropSprint)), ("shield", typeof(PropShield)),
            ("fury", typeof(PropFury)), ("ramp", typeof(PropRamp)), ("magnet", typeof(PropMagnet)) };
        const int npcCars = 4, tracks = 6;

        public static void Register()
        {
            Engine.RegisterScene(EnumScene.Racing.ToString(), Scene);
            Engine.RegisterPrefab("Racing/Player", PlayerPrefab);
            Engine.RegisterPrefab("Racing/AudioCore", AudioCorePrefab);
            Engine.RegisterPrefab("Racing/PoolManager", PoolManagerPrefab);
            Engine.RegisterPrefab("Racing/SpawnTrack", () => Spawner<SpawnTrack>("SpawnTrack", s =>
            {
                for (int i = 0; i < tracks; i++)
                    s.groupPairs.Add(Pair("track" + i, 400, 200, 15));
            }, 0f));
            Engine.RegisterPrefab("Racing/SpawnOnTrack", () => Spawner<SpawnOnTrack>("SpawnOnTrack", s =>
            {
                s.coinPairs = new[] { Pair("coin", 1, 0.5f, 1) };
                s.coinY = 0.5f;
                s.carPairs = new SpawnPair[npcCars];
                for (int i = 0; i < npcCars; i++)
                    s.carPairs[i] = Pair("npc" + (i + 1), 4, 2, 2);
                s.propPairs = new List<SpawnPair>();
                foreach (var p in props)
                    s.propPairs.Add(Pair(p.key, 1, 0.5f, 1));
                s.propY = 0.5f;
                s.propCarPairs = new[] { Pair("tanker", 4, 2, 2), Pair("cashcar", 4, 2, 2) };
            }, -5f, -2.5f, 0f, 2.5f, 5f));
            Engine.RegisterPrefab("Racing/SpawnGasStation", () => Spawner<SpawnGasStation>("SpawnGasStation",
                s => s.groupPairs.Add(Pair("gas", 20, 10, 15)), 0f));
            Engine.RegisterPrefab("Racing/coinFly", () => Fly("coinFly"));
            Engine.RegisterPrefab("Racing/oilFly", () => Fly("oilFly"));
            Engine.RegisterPrefab("Racing/overlook", () => Model(null, "overlook"));
            for (int i = 1; i <= 7; i++)
            {
                string name = "car" + i;
                Engine.RegisterPrefab("Racing/" + name, () => Car(name));
            }
            for (int i = 1; i <= 5; i++)
            {
                string name = "hero" + i;
                Engine.RegisterPrefab("Racing/" + name, () => Hero(name));
            }
            for (int i = 0; i < tracks; i++)
            {
                string name = "track" + i;
                Engine.RegisterPrefab("Racing/" + name, () => Model(null, name));
            }
        }

        static void Scene()
        {
            GameObject root = Root();
            Sound(root);

            GameObject cam = Kit.Go(null, "Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            cam.AddComponent<Skybox>();
            cam.AddComponent<CameraFollow>();
            Kit.Ui<FixedFollow>(null, "Sky", f =>
            {
                f.target = cam.transform;
                f.factor = new Vector3(0f, 0f, 1f);
            });

            Kit.Ui<SpawnManager>(null, "SpawnManager", s =>
            {
                s.poolPref = Kit.Prefab("Racing/PoolManager").GetComponent<PoolManager>();
                s.spawnPrefs = new List<SpawnItemBase>();
                foreach (string name in new[] { "SpawnTrack", "SpawnOnTrack", "SpawnGasStation" })
                    s.spawnPrefs.Add(Kit.Prefab("Racing/" + name).GetComponent<SpawnItemBase>());
            });

            Kit.Ui<PlayerController>(root, "PlayerController", p =>
            {
                p.config = Config();
                p.playerPref = Kit.Prefab("Racing/Player");
                p.audioPref = Kit.Prefab("Racing/AudioCore").GetComponent<AudioCore>();
                p.uiRoot = root.transform;
                p.skyBoxMats = new[] { new Material(Shader.Find("Skybox/6 Sided")) { name = "city" } };
            });

            MissionWinUI win = Kit.Wire(Kit.Ui<MissionWinUI>(root, "MissionWin"));
            MissionFailUI fail = Kit.Wire(Kit.Ui<MissionFailUI>(root, "MissionFail"));
            GameUIController ui = Kit.Ui<GameUIController>(root, "GameUIController", g =>
            {
                g.MissionWin = win.gameObject;
                g.MissionFail = fail.gameObject;
                g.uiCamera = Kit.Add<Camera>(root);
                g.coinFlyPrefab = Kit.Prefab("Racing/coinFly");
                g.oilFlyPrefab = Kit.Prefab("Racing/oilFly");
                g.LoadingPanel = Kit.Go(g.gameObject, "LoadingPanel");
                g.CountDownPanel = Kit.Go(g.gameObject, "CountDownPanel");
                g.GameOver = Kit.Go(g.gameObject, "GameOver");
                g.GamePause = Kit.Go(g.gameObject, "GamePause");
                g.conditionTiles = new MissionConditionTile[4];
                for (int i = 0; i < g.conditionTiles.Length; i++)
                    g.conditionTiles[i] = Kit.Wire(Kit.Ui<MissionConditionTile>(g.gameObject, "condition" + (i + 1)));
            });
            Kit.Fill(ui, ui.LoadingPanel, "loadingBar loadingTF");
            Kit.Ui<RotateTransform>(ui.LoadingPanel, "loadingIcon").gameObject
                .AddComponent<UISprite>().spriteName = "loadingIcon";
            Kit.Fill(ui, ui.CountDownPanel, "countDownTF");
            Kit.Fill(ui, ui.GameOver, "gameOverContinueBtn gameOverBackBtn gameOverScoreTF gameOverCoinTF");
            Kit.Fill(ui, ui.GamePause, "pauseContinueBtn pauseBackBtn");
            Kit.Wire(ui);
            foreach (GameObject panel in new[] { ui.CountDownPanel, ui.GameOver, ui.GamePause, win.gameObject,
                fail.gameObject })
                panel.SetActive(false);
        }

        // Cars 1-7 and heroes 1-5 at the player's root; the effects from the pool.
        static PlayerConfig Config()
        {
            var c = new PlayerConfig
            {
                carPlaces = new List<PlaceObjectPair>(),
                heroPlaces = new List<PlaceObjectPair>(),
                effectPlaces = new List<PlaceObjectPair>(),
            };
            for (int i = 1; i <= 7; i++)
                c.carPlaces.Add(Place(i.ToString(), false, "Racing/car" + i, Vector3.zero));
            for (int i = 1; i <= 5; i++)
                c.heroPlaces.Add(Place(i.ToString(), false, "Racing/hero" + i, new Vector3(0f, 0.5f, 0f)));
            foreach (string e in effects)
                c.effectPlaces.Add(Place(e, true, null, Vector3.zero));
            for (int i = 0; i < tracks; i++)
                c.effectPlaces.Add(Place("overlook" + i, false, "Racing/overlook", Vector3.zero));
            return c;
        }

        static PlaceObjectPair Place(string key, bool pooled, string prefab, Vector3 pos)
        {
            return new PlaceObjectPair
            {
                key = key,
                poolFlag = pooled,
                rawPref = prefab == null ? null : Kit.Prefab(prefab),
                localPos = pos,
                localPosLib = new List<PlacePair>(),
            };
        }

        static GameObject PlayerPrefab()
        {
            GameObject go = Kit.Go(null, PlayerConfig.goName4Player);
            go.AddComponent<CharacterController>();
            go.AddComponent<PlayerInput>();
            go.AddComponent<PlayerCollider>();
            Trigger(Kit.Ui<MagnetCollider>(go, PlayerConfig.goName4Magnet), new Vector3(0f, 0f, 10f), new Vector3(14f, 2f, 20f));
            Trigger(Kit.Ui<CheatingCollider>(go, PlayerConfig.goName4Cheating), new Vector3(0f, 0f, 10f), new Vector3(14f, 2f, 20f));
            Trigger(Kit.Ui<PoolCollider>(go, "PoolCollider"), Vector3.zero, new Vector3(14f, 4f, 4f)).transform.localPosition = new Vector3(0f, 0f, -10f);
            return go;
        }

        // One source per PlayerController.EnumAudioType, keyed by its name.
        static GameObject AudioCorePrefab()
        {
            GameObject go = Kit.Go(null, "AudioCore");
            Kit.Add<AudioCore>(go, a =>
            {
                a.rawPairs = new List<AudioCore.SoundPair>();
                foreach (string key in Enum.GetNames(typeof(PlayerController.EnumAudioType)))
                {
                    AudioClip clip = AudioClip.Create(key, 22050, 1, 44100, false);
                    a.rawPairs.Add(new AudioCore.SoundPair { key = key, clip = clip });
                }
            });
            return go;
        }

        // The pools: effects (one each), coins, props, NPC cars, prop cars and gas stations. Items are taken in
        // turn, so the oldest, left behind the car, is the one placed ahead next.
        static GameObject PoolManagerPrefab()
        {
            var pairs = new List<PoolPair>();
            foreach (string e in effects)
            {
                bool lamp = e.EndsWith("lamp");
                pairs.Add(Pool(e, 1, Item(e, false, lamp ? typeof(PoolParticleEmitter) : typeof(PoolParticle),
                    lamp ? typeof(EllipsoidParticleEmitter) : typeof(ParticleSystem))));
            }
            pairs.Add(Pool("coin", 40, Item("coin", true, typeof(PoolRotate), typeof(PropCoin))));
            foreach (var p in props)
            {
                GameObject item = Item(p.key, true, p.key == "ramp" ? typeof(PoolRamp) : typeof(PoolFloat), p.prop);
                if (p.key == "ramp")
                    Kit.Ui<Animator>(item, "rampModel");
                pairs.Add(Pool(p.key, 2, item));
            }
            for (int i = 1; i <= npcCars; i++)
                pairs.Add(Pool("npc" + i, 5, NpcCar(typeof(PoolMove), "npc" + i, null)));
            pairs.Add(Pool("tanker", 2, NpcCar(typeof(PoolPropMove), "tanker", typeof(PropCarTanker))));
            pairs.Add(Pool("cashcar", 2, NpcCar(typeof(PoolPropMove), "cashcar", typeof(PropCarCash))));
            GameObject gas = Item("gas", true, typeof(PoolItemBase), typeof(PropGasStation));
            gas.GetComponent<BoxCollider>().size = new Vector3(15f, 2f, 20f);     // across the road, as it spawns
            pairs.Add(Pool("gas", 2, gas));
            GameObject go = Kit.Go(null, "PoolManager");
            go.AddComponent<PoolManager>().rawPairs = pairs;
            return go;
        }

        static PoolPair Pool(string key, int num, GameObject prefab)
        {
            return new PoolPair { poolKey = key, rawPref = prefab, rawNum = num };
        }

        static SpawnPair Pair(string key, float length, float center, float width)
        {
            GameObject prefab = key.StartsWith("track") ? Kit.Prefab("Racing/" + key) : null;
            return new SpawnPair { poolKey = key, rawPref = prefab, length = length, center = center, width = width };
        }

        static GameObject Spawner<T>(string name, Action<T> set, params float[] xs) where T : SpawnItemBase
        {
            GameObject go = Kit.Go(null, name);
            Kit.Add<T>(go, s =>
            {
                s.groupPairs = new List<SpawnPair>();
                s.groupX = xs;
                s.groupY = new[] { 0f };
                set(s);
            });
            return go;
        }

        // A blank model: what stands for art.
        static GameObject Model(GameObject parent, string name)
        {
            GameObject go = Kit.Go(parent, name);
            go.AddComponent<MeshRenderer>();
            return go;
        }

        static GameObject Car(string name)
        {
            GameObject go = Model(null, name);
            Kit.Add<CarSteer>(go, s => s.foreWheels = s.rearWheels = new Transform[0]);
            go.AddComponent<MatStore>();
            return go;
        }

        // The driver: PlayerController plays TurnLeft, TurnRight and SpeedUp on its Animation.
        static GameObject Hero(string name)
        {
            GameObject go = Model(null, name);
            Kit.Add<Animation>(go, a =>
            {
                foreach (string clip in new[] { "TurnLeft", "TurnRight", "SpeedUp" })
                    a.AddClip(new AnimationClip(), clip);
            });
            go.AddComponent<MatStore>();
            return go;
        }

        // A pooled item: its pool script and the rest; a prop gets the trigger the player's colliders meet.
        static GameObject Item(string name, bool model, params Type[] types)
        {
            GameObject go = model ? Model(null, name) : Kit.Go(null, name);
            foreach (Type t in types)
                go.AddComponent(t);
            if (go.GetComponent<PropItemBase>() != null)
                go.AddComponent<BoxCollider>().isTrigger = true;
            return go;
        }

        // An NPC car: its body trigger (layer Npc), the sight ahead and the two side triggers. A prop car carries
        // its prop two levels down, which PlayerController hides through the prop's parent.parent.
        static GameObject NpcCar(Type move, string name, Type prop)
        {
            GameObject go = Model(null, name);
            GameObject body = Kit.Go(go, "body");
            body.layer = LayerMask.NameToLayer("Npc");
            body.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
            if (prop != null)
            {
                GameObject item = Item("prop", false, prop);
                item.GetComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
                item.transform.SetParent(body.transform, false);
            }
            var m = (PoolMove)go.AddComponent(move);
            m.wheels = new Transform[0];
            m.propCol = body.AddComponent<PropNpcCar>();
            m.foreCol = Trigger(Kit.Ui<NpcForeCollider>(go, "fore"), new Vector3(0f, 0f, 5f), new Vector3(2f, 2f, 4f));
            m.leftCol = Trigger(Kit.Ui<NpcSideCollider>(go, "left"), new Vector3(-2.5f, 0f, 0f), new Vector3(2f, 2f, 6f));
            m.rightCol = Trigger(Kit.Ui<NpcSideCollider>(go, "right"), new Vector3(2.5f, 0f, 0f), new Vector3(2f, 2f, 6f));
            return go;
        }

        // A trigger box on the script's object.
        static T Trigger<T>(T script, Vector3 center, Vector3 size) where T : Component
        {
            BoxCollider box = script.gameObject.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = center;
            box.size = size;
            return script;
        }

        static GameObject Fly(string name)
        {
            GameObject go = Kit.Go(null, name);
            go.AddComponent<UISprite>().spriteName = name;
            go.AddComponent<CoinFly>();
            return go;
        }
    }
}
