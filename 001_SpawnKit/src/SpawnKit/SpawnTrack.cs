/*
 * Lays consecutive copies of one track piece along z. Spawn takes the pair from PickPair and
 * advances lastZ by the piece length, placing one piece per frame. At the run's start (lastZ at or
 * below 0), PickPair chooses the track through SetTrackIdx, refills that pair's pool with poolNum
 * copies and sets the skybox.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpawnKit {
  // 在轨道上
  public class SpawnTrack: SpawnItemBase {
    const int trackPadding = 0;

    // 生成计数器
    [System.NonSerialized, HideInInspector]
    public float LastLen;
    // 可用变量
    [System.NonSerialized, HideInInspector]
    public int trackIdx = -1;

    int poolNum = 2;

    public static SpawnTrack instance;
    private void Awake() {
      instance = this;
    }

    public override IEnumerator Spawn(int newLen, float tillLen) {
      SpawnPair sp = PickPair();

      float dif = sp.length - sp.center;
      // Example: length 100, center 50, lastZ 0 and tillLen 200 place pieces at 0, 100 and 200,
      // stopping once 300 - 50 reaches 200.
      while (lastZ - dif < tillLen) {
        var x = PickX();
        var y = PickY();
        var z = lastZ;

        LastLen = lastZ + dif;

        SpawnObj(sp, x, y, z, true);

        lastZ += sp.length;

        yield return 0;
      }
    }

    public void SetTrackIdx(int idx) {
      if (idx >= 0 && idx < groupPairs.Count) {
        trackIdx = idx;
      }
      else if (trackIdx < 0) {
        trackIdx = UnityEngine.Random.Range(0, groupPairs.Count);
      }
      else {
        trackIdx = (trackIdx + 1) % groupPairs.Count;
      }
    }

    protected override SpawnPair PickPair() {
      bool refreshFlag = lastZ <= 0;

      if (trackIdx < 0) {
        SetTrackIdx(-1);
      }

      var pair = groupPairs[trackIdx];

      if (refreshFlag) {
        PoolManager.instance.ClearObjects(pair.poolKey);
        for (int i = 0; i < poolNum; i++) {
          PoolManager.instance.PushObject(pair.poolKey, pair.rawPref);
        }

        // 默认城市
        if (trackIdx == 5) { // 主城
          PlayerController.instance.SetSkyBox(0);
        }
        else {
          PlayerController.instance.SetSkyBox(-1);
        }
      }

      return pair;
    }
  }
}
