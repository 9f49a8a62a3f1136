// Rules of the SpawnKit pool: PoolManager's picks, PoolItemBase's activation, delays and trail effect,
// SpawnManager's trigger lengths, and the triggers that recycle or count pooled things (PoolCollider,
// NpcSideCollider), called as the physics engine would call them.
using System;
using System.Collections;
using System.Collections.Generic;
using SpawnKit;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts with Engine.Reset so objects and scheduled work from an earlier test are gone.
/// Triggers get their Collider through SendMessage, as the physics engine would deliver it.
/// </summary>
public class PoolTests
{
    /// <summary>
    /// This is where a hidden pool item is moved while hidePosFlag is on. The tests compare against
    /// it after a fresh LoadObject and after a hide.
    /// </summary>
    static readonly Vector3 parked = new Vector3(-100f, -100f, -100f);

    // A prefab as the editor saves one: out of the scene, its scripts asleep until instantiated.
    static GameObject Prefab(string name, params Type[] components)
    {
        // The factory is registered under a "test/" key, and Resources.Load then returns that
        // prefab. So every call with the same name shares one registration.
        Engine.RegisterPrefab("test/" + name, () =>
        {
            var go = new GameObject(name);
            foreach (Type t in components)
                go.AddComponent(t);
            return go;
        });
        return Resources.Load<GameObject>("test/" + name);
    }

    /// <summary>
    /// The pairs are copied into rawPairs before StartPool, which builds the copies from them.
    /// </summary>
    static PoolManager Pool(params PoolPair[] pairs)
    {
        var pool = new GameObject("Pool").AddComponent<PoolManager>();
        pool.rawPairs = new List<PoolPair>(pairs);
        pool.StartPool();
        // The loop steps the engine for at most 10 frames. It can stop before initFlag is set, so
        // callers assert initFlag themselves.
        for (int i = 0; i < 10 && !pool.initFlag; i++)
            Engine.Step();
        return pool;
    }

    static T Item<T>(string name, Vector3 pos) where T : Component
    {
        var go = new GameObject(name);
        // Adding the BoxCollider first means the trigger tests can pass GetComponent<Collider>()
        // of the returned component.
        go.AddComponent<BoxCollider>();
        go.transform.position = pos;
        return go.AddComponent<T>();
    }

    [Fact]
    public void PoolManager_HandsOutIdleItemsAndGrowsOnlyWhenAsked()
    {
        Engine.Reset();
        // Only "coin" carries a PoolItemBase and reqPoolItem. "tree" has plain copies, so it shows
        // the other pick rule.
        PoolManager pool = Pool(
            new PoolPair { poolKey = "coin", rawPref = Prefab("coin", typeof(PoolItemBase)), rawNum = 2, reqPoolItem = true },
            new PoolPair { poolKey = "tree", rawPref = Prefab("tree"), rawNum = 2 });
        Assert.True(pool.initFlag);
        Assert.Equal(100, pool.initPercent);

        // A freshly picked copy is inactive and parked. Activating it at the next step is what
        // makes the following pick return a different copy.
        GameObject a = pool.LoadObject("coin");
        Assert.False(a.activeSelf);
        Assert.Equal(parked, a.transform.position);
        a.GetComponent<PoolItemBase>().SetActive(true);
        GameObject b = pool.LoadObject("coin");
        Assert.NotSame(a, b);
        b.GetComponent<PoolItemBase>().SetActive(true);
        // Both coin copies are active and LoadObject is called by key without growing, so the
        // result is null.
        Assert.Null(pool.LoadObject("coin"));                 // all in use
        // Pair index 0 is "coin", the first entry in rawPairs, and the flag makes a new copy. The
        // name reads key[pairIndex][copyIndex]: copies 0 and 1 already exist, so this one is 2.
        GameObject c = pool.LoadObject(0, true);               // flex: one more copy
        Assert.Equal("coin[0][2]", c.name);
        a.GetComponent<PoolItemBase>().SetActive(false);
        // Hiding a frees it, and the next pick by key returns it.
        Assert.Same(a, pool.LoadObject("coin"));

        // without pool items the copies go round whatever their state
        GameObject t1 = pool.LoadObject("tree"), t2 = pool.LoadObject("tree");
        Assert.NotSame(t1, t2);
        // With two plain copies the picks alternate: t1, t2, then t1 again.
        Assert.Same(t1, pool.LoadObject("tree"));

        var live = new GameObject("track");
        // PushObject creates the "track" key at run time. The first object pushed is the first one
        // picked.
        pool.PushObject("track", live);
        pool.PushObject("track", new GameObject("track"));
        Assert.Same(live, pool.LoadObject("track"));
        pool.ClearObjects("track");                            // cleared after a pick: empty, from its start
        Assert.Null(pool.LoadObject("track"));
        // Assert.Throws matches the exact type, so an unknown key must raise a plain Exception.
        Assert.Throws<Exception>(() => pool.LoadObject("none"));
    }

    [Fact]
    public void PoolItemBase_ParksWhenHiddenAndOnlyTheLatestDelayedRequestRuns()
    {
        Engine.Reset();
        PropCoin coin = Item<PropCoin>("coin", new Vector3(1, 2, 3));
        // PoolItemBase sits on the same object as the PropCoin, which is how a hide can reach
        // absorbFlag.
        PoolItemBase item = coin.gameObject.AddComponent<PoolItemBase>();
        item.SetActive(true);

        // The hide is due at 2s and the show at 1s. Only the show, the latest request, runs, so
        // the object is still shown at 2.5s.
        item.SetActive(false, 2f);
        item.SetActive(true, 1f);
        Engine.Run(2.5f);
        Assert.True(item.gameObject.activeSelf);               // the earlier hide was cancelled

        coin.absorbFlag = true;
        item.SetActive(false, 0.5f);
        // Running 0.6s covers the 0.5s delay.
        Engine.Run(0.6f);
        Assert.False(item.gameObject.activeSelf);
        Assert.False(item.GetActive());
        Assert.Equal(parked, item.transform.position);
        Assert.False(coin.absorbFlag);                         // a hide ends a magnet pull

        item.SetActive(true, 1f);
        item.SetActive(true, 3f);
        // At 1.5s neither the first show, which was replaced, nor the 3s show has run. The show
        // comes only after the extra 2s, at 3.5s.
        Engine.Run(1.5f);
        Assert.False(item.gameObject.activeSelf);              // the earlier show was cancelled too
        Engine.Run(2f);
        Assert.True(item.gameObject.activeSelf);

        item.hidePosFlag = false;
        item.transform.position = new Vector3(1, 2, 3);
        // A zero delay applies at once without Engine.Run. With hidePosFlag off, the position
        // stays.
        item.SetActive(false, 0f);
        Assert.False(item.gameObject.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), item.transform.position);
    }

    [Fact]
    public void PoolItemBase_TrailComesFromItsPoolOnShowAndGoesBackOnHide()
    {
        Engine.Reset();
        PoolManager pool = Pool(new PoolPair { poolKey = "trail", rawPref = Prefab("trail", typeof(PoolItemBase)), rawNum = 1, reqPoolItem = true });

        PoolRotate item = Item<PoolRotate>("sprint", new Vector3(0, 0, 50));
        // poolEffect names the pool key that the trail is loaded from.
        item.poolEffect = "trail";
        item.SetActive(true);
        // The second show adds no second trail.
        item.SetActive(true);
        Assert.Equal(1, item.transform.childCount);           // shown once
        Transform trail = item.transform.GetChild(0);
        Assert.True(trail.gameObject.activeSelf);
        Assert.Equal(item.transform.position, trail.position);

        item.SetActive(false);
        Assert.False(trail.GetComponent<PoolItemBase>().activeFlag);
        // The trail pool has one copy, so after the hide the next pick must return that same
        // trail.
        Assert.Same(trail.gameObject, pool.LoadObject("trail"));

        // a trail made from prefEffect (no pool item) is destroyed on hide
        PoolRotate other = Item<PoolRotate>("fury", Vector3.zero);
        // A prefEffect trail is instantiated from the prefab instead of being loaded from a pool.
        other.prefEffect = Prefab("spark");
        other.SetActive(true);
        GameObject spark = other.transform.GetChild(0).gameObject;
        other.SetActive(false);
        // Unity destroys objects at the end of the frame. The check needs a step, and then relies
        // on Unity's == null for destroyed objects.
        Engine.Step();
        Assert.True(spark == null);
    }

    public class SpawnRecorder : SpawnItemBase
    {
        /// <summary>
        /// The fields are static, so the test clears them before use.
        /// </summary>
        public static readonly List<float> tills = new List<float>();
        public static int resets;

        public override IEnumerator Spawn(int newLen, float tillLen)
        {
            tills.Add(tillLen);
            // The spawn coroutine ends at once and only records its tillLen.
            yield break;
        }

        public override void Reset()
        {
            resets++;
        }
    }

    [Fact]
    public void SpawnManager_KeepsTwoStretchesAheadAndSpawnsTheNextWhenTheVisitorReachesTheTrigger()
    {
        Engine.Reset();
        SpawnRecorder.tills.Clear();
        SpawnRecorder.resets = 0;
        // After StartSpawn, SpawnManager's visitor is asserted to be this object.
        var visitor = new GameObject("Player");
        var spawn = new GameObject("Spawn").AddComponent<SpawnManager>();
        spawn.poolPref = Prefab("pool", typeof(PoolManager)).GetComponent<PoolManager>();
        spawn.spawnPrefs = new List<SpawnItemBase> { Prefab("spawner", typeof(SpawnRecorder)).GetComponent<SpawnItemBase>() };
        Assert.False(spawn.triggerFlag);

        spawn.StartSpawn();
        Engine.Run(0.1f);
        Assert.Same(visitor, spawn.visitor);
        // StartSpawn places two stretches ahead, ending at 100 and 200, and arms the trigger.
        Assert.Equal(new float[] { 100, 200 }, SpawnRecorder.tills);
        Assert.True(spawn.triggerFlag);

        visitor.transform.position = new Vector3(0, 0, 99);
        Engine.Run(0.1f);
        Assert.Equal(2, SpawnRecorder.tills.Count);
        visitor.transform.position = new Vector3(0, 0, 100);
        Engine.Run(0.1f);
        // Reaching z=100, the end of the first stretch, spawns a third stretch ending at 300. At
        // 99 nothing happens, and the next spawn waits for 200.
        Assert.Equal(new float[] { 100, 200, 300 }, SpawnRecorder.tills);
        visitor.transform.position = new Vector3(0, 0, 199);
        Engine.Run(0.1f);
        Assert.Equal(3, SpawnRecorder.tills.Count);

        spawn.Reset();
        Assert.False(spawn.triggerFlag);
        // Reset disarms the trigger and resets the spawner once.
        Assert.Equal(1, SpawnRecorder.resets);
        Engine.Run(0.1f);
        Assert.Equal(3, SpawnRecorder.tills.Count);            // stopped until StartSpawn
    }

    [Fact]
    public void PoolCollider_RecyclesWhatLeavesBehindItButKeepsRotatingItemsAhead()
    {
        Engine.Reset();
        PoolCollider trigger = Item<PoolCollider>("recycler", new Vector3(0, 0, 10));
        PoolRotate ahead = Item<PoolRotate>("ahead", new Vector3(0, 0, 12));
        PoolItemBase plain = Item<PoolItemBase>("plain", new Vector3(0, 0, 12));
        foreach (PoolItemBase p in new[] { ahead, plain })
        {
            p.SetActive(true);
            // Every item sits at z=12, ahead of the trigger at z=10.
            trigger.SendMessage("OnTriggerExit", p.GetComponent<Collider>());
        }
        Assert.True(ahead.activeFlag);
        Assert.False(plain.activeFlag);                        // recycled wherever it leaves (a rotating one behind: job 18)
    }

    [Fact]
    public void NpcSideCollider_CountsPropsAndCarsInsideAndAPropCarAsAProp()
    {
        Engine.Reset();
        NpcSideCollider side = Item<NpcSideCollider>("left", Vector3.zero);
        Collider prop = Item<PropCoin>("coin", Vector3.zero).GetComponent<Collider>();
        Collider car = Item<PropNpcCar>("car", Vector3.zero).GetComponent<Collider>();
        PropCarCash cash = Item<PropCarCash>("cash", Vector3.zero);
        // The cash object also carries PropNpcCar. It counts as a prop, not as a car: cntProp ends
        // at 2 (coin and cash) and cntCar at 1.
        cash.gameObject.AddComponent<PropNpcCar>();
        Collider both = cash.GetComponent<Collider>();

        foreach (Collider c in new[] { prop, car, both })
            side.SendMessage("OnTriggerEnter", c);
        Assert.Equal(2, side.cntProp);
        Assert.Equal(1, side.cntCar);
        side.SendMessage("OnTriggerExit", both);
        side.SendMessage("OnTriggerExit", car);
        // Each exit lowers the count it raised on entry.
        Assert.Equal(1, side.cntProp);
        Assert.Equal(0, side.cntCar);
    }
}
