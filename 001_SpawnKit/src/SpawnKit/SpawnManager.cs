/*
 * Drives endless spawning ahead of a visitor object moving along +z. Init creates one pool and one
 * instance of each spawner prefab, all sharing that pool. UpdateSpawn waits for the pool to finish
 * filling. It then alternates SpawnCheck, which waits for the visitor to pass triggerLen, with
 * SpawnCore, which asks every spawner to fill the next spawnLen stretch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpawnKit {
  public class SpawnManager : MonoBehaviour {
    public GameObject visitor;
    public PoolManager poolPref;
    public List<SpawnItemBase> spawnPrefs;

    public int spawnLen = 100;

    [NonSerialized]
    int lastLen;
    [NonSerialized]
    int triggerLen;
    public bool triggerFlag { get { return triggerLen > 0; } }

    private PoolManager poolObj;
    public PoolManager Pool { get { return poolObj; } }

    private List<SpawnItemBase> spawnObjs;

    public static SpawnManager instance;

    // ==============================
    // 外部任务
    private void Awake() {
      instance = this;
    }

    private void Start() {
      Init();
    }

    // ==============================
    // 内部行为
    public void StartSpawn() {
      StartCoroutine(UpdateSpawn());
    }

    public IEnumerator UpdateSpawn() {
      Init();
      yield return StartCoroutine(poolObj.UpdatePool());

      StartCoroutine(SpawnCheck());
    }

    [NonSerialized]
    bool _initFlag = false;
    /// <summary>
    /// Guarded by _initFlag, so the call from Start and the one in UpdateSpawn create objects only
    /// once.
    /// </summary>
    public void Init() {
      if (!_initFlag) {
        if (null == visitor) {
          visitor = GameObject.Find("Player");
        }
        if (null == visitor) {
          visitor = GameObject.FindWithTag("Player");
        }

        if (null == spawnPrefs) {
          spawnPrefs = new List<SpawnItemBase>();
        }

        // 创建固定
        var go = GameObject.Instantiate(poolPref.gameObject) as GameObject;
        poolObj = go.GetComponent<PoolManager>();

        // 创建动态
        spawnObjs = new List<SpawnItemBase>();
        SpawnItemBase spawnItem;
        foreach (var prefItem in spawnPrefs) {
          go = GameObject.Instantiate(prefItem.gameObject) as GameObject;
          spawnItem = go.GetComponent<SpawnItemBase>();
          spawnItem.SetPool(poolObj);

          spawnObjs.Add(spawnItem);
        }

        _initFlag = true;
      }
    }

    public void Reset() {
      // Halts the spawn chain; StartSpawn must be called again to resume.
      StopAllCoroutines();
      
      triggerLen = 0;
      lastLen = 0;

      if (null == spawnObjs) {
        return;
      }
      foreach (var item in spawnObjs) {
        item.Reset();
      }
    }

    IEnumerator SpawnCheck() {
      while (triggerLen > 0) {
        if (!visitor) {
          yield return 0;
        } else if (visitor.transform.position.z < triggerLen) {
          yield return 0;
        } else {
          break;
        }
      }

      // With spawnLen 100, the first pass fills to 100, and triggerLen 0 lets it fill to 200 at
      // once. After that, each time the visitor crosses 100, 200 and so on, another 100 is added.
      StartCoroutine(SpawnCore(lastLen + spawnLen));
    }

    IEnumerator SpawnCore(int tillLen) {
      foreach (var item in spawnObjs) {
        StartCoroutine(item.Spawn(spawnLen, tillLen));
      }

      // triggerLen lags lastLen by one stretch, keeping content one to two stretches ahead of the
      // visitor.
      triggerLen = lastLen;
      lastLen = tillLen;

      StartCoroutine(SpawnCheck());

      yield return 0;
    }
  }
}
