/*
 * Fills the track with coins, cars and props section by section. Each sectLen section is cut into
 * unitMod rows per lane, and a slot number packs lane and row as lane * unitMod + row. InitCache
 * precomputes the slots obstacles may use, both for every coin lane and for five negative keys
 * used by coinless sections, plus the section cycles in which coins, cars and props appear. Spawn
 * walks the requested sections and refills each cycle's counts when its counter wraps. SpawnSect
 * places the coin row first, then picks obstacle slots outside the coin lane.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFrame.Utils;

namespace SpawnKit {

  // 在轨道上
  public class SpawnOnTrack: SpawnItemBase {
    // 组块配置
    public int sectLen = 20;
    public int unitLen = 6;
    public int coinPerLen = 200;
    public float coinPadding = 1.8f;
    public int carPerLen = 200;
    public int carMaxPerLen = 1800;
    public int propPerLen = 2000;
    public int propCarPerLen = 5000;
    public int minCarNum = 1;
    public int maxCarNum = 60;

    public SpawnPair[] carPairs;
    public float carY;

    public SpawnPair[] coinPairs;
    public float coinY;

    public List<SpawnPair> propPairs;
    public SpawnPair[] propCarPairs;
    public float propY;

    [NonSerialized, HideInInspector]
    public int resetCarLen;

    // ==============================
    // 内部变量
    // 可用变量
    int cntSects = 0;

    int unitMod; // 一个区块内的坐标数
    int coinSectMod; // 生成金币区块间隔
    int carSectMod; // 生成车辆区块间隔
    int propSectMod; // 生成道具区块间隔
    int propCarSectMod; // 生成道具区块间隔
    Dictionary<int, List<byte>> srcUnits; // 源数据，纯构建，不清理
    Dictionary<int, List<byte>> dumpUnits; // 污染数据，构建和清理
    int[] propPairIdx; // 道具池随机索引
    int carPairIdx = 0; // 车库池随机索引
    int propCarPairIdx = 0; // 带车道具池随机索引
    float maxCarLen = 0;
    float[] carZ;
    int carZIdx = 0;
    byte[] coinSrcSects; // 金币源区块
    byte[] coinNums; // 金币数量
    byte[] carSrcSects; // 车辆源区块
    byte[] carDumpSects;
    byte[] carNums; // 车辆数量
    byte[] propSrcSects; // 道具源区块
    byte[] propCarSrcSects; // 带车道具源区块
    int propSectNo; // 道具区块集
    int propCarSectNo;
    int minusXLen = 5;
    int coinPerGroup = 5;
    int coinUnitLen = 6; // 40/6=6.6 >3


    void InitCache() {
      // 生成基础数据
      unitMod = sectLen / unitLen;

      // 默认无差别
      coinSectMod = coinPerLen / sectLen;
      // With defaults, the cycles are 10 sections for coins and cars, 100 for props and 250 for
      // prop-cars; unitMod is 20 / 6 = 3 rows.
      carSectMod = carPerLen / sectLen;
      propSectMod = propPerLen / sectLen;
      propCarSectMod = propCarPerLen / sectLen;

      int basicGroupNum = groupX.Length;

      srcUnits = new Dictionary<int, List<byte>>(basicGroupNum + minusXLen);

      // 全部全部+负数
      for (int i = -minusXLen; i < basicGroupNum; i++) {
        srcUnits[i] = new List<byte>(unitMod * (basicGroupNum - 1));
      }

      // 基本的全集，列组序
      byte curNo = 0;
      // Key k >= 0 lists every slot outside lane k, so with 3 lanes and unitMod 3, key 1 gets
      // slots 0-2 and 6-8. Slots are cast to byte, so lanes * unitMod must not exceed 256.
      for (int i = 0; i < basicGroupNum; i++) {
        for (int j = 0; j < unitMod; j++) {
          curNo = (byte)(i * unitMod + j);

          for (int k = 0; k < basicGroupNum; k++) {
            if (k != i) {
              // curNo 属于 k 的成员
              srcUnits[k].Add(curNo);
            }
          }
        }
      }

      // 每轮生成一个随机起始(行)，然后往左继续生成, 5个随机（0不含）
      int[] pool = new int[basicGroupNum];
      int[] exclude = new int[basicGroupNum];
      for (int i = 0; i < basicGroupNum; i++) {
        pool[i] = i;
        exclude[i] = i;
      }
      int[] picks;
      // Negative keys serve coinless sections. For each row j they take the lanes
      // RandomUtil.PickMulti returns when asked for one fewer than the lane count, so the rows are
      // not tied to one fixed lane.
      for (int i = -minusXLen; i < 0; i++) {
        for (int j = 0; j < unitMod; j++) {
          picks = RandomUtil.PickMulti(pool, basicGroupNum - 1, -1, exclude);

          // curNo 属于 k 的成员
          foreach (var k in picks) {
            curNo = (byte)(k * unitMod + j);
            srcUnits[i].Add(curNo);
          }
        }
      }

      pool = null;
      exclude = null;
      picks = null;

      // 快捷污染还原
      dumpUnits = new Dictionary<int, List<byte>>(srcUnits.Count);
      // Each copy starts equal to its source list and is handed to PickMulti alongside it in
      // SpawnSect.
      foreach (var tempPair in srcUnits) {
        dumpUnits[tempPair.Key] = new List<byte>(tempPair.Value);
      }

      // 生成道具池
      propPairIdx = new int[2];
      propPairIdx[0] = UnityEngine.Random.Range(0, propPairs.Count);
      propPairIdx[1] = UnityEngine.Random.Range(0, propPairs.Count);

      // 生成源随机区块，金币生成区块集
      int coinSrcNo = coinSectMod / 2;
      coinSrcSects = new byte[coinSectMod - coinSrcNo];
      for (int i = coinSrcNo; i < coinSectMod; i++) {
        coinSrcSects[i - coinSrcNo] = (byte)i;
      }

      coinNums = new byte[coinSectMod];

      // 生成源随机区块，单车生成区块集
      carSrcSects = new byte[carSectMod];
      carDumpSects = new byte[carSectMod];
      carNums = new byte[carSectMod];
      for (int i = 0; i < carSectMod; i++) {
        carSrcSects[i] = (byte)i;
        carDumpSects[i] = (byte)i;
      }

      // 生成源随机区块，道具生成区块集
      int propSrcNo = propPerLen / sectLen / 2 - 2;
      propSrcSects = new byte[4];
      for (int i = propSrcNo; i < propSrcNo + 4; i++) {
        propSrcSects[i - propSrcNo] = (byte)i;
      }

      // 生成源随机区块，道具生成区块集
      propSrcNo = propCarPerLen / sectLen / 2 - 2;
      propCarSrcSects = new byte[4];
      for (int i = propSrcNo; i < propSrcNo + 4; i++) {
        propCarSrcSects[i - propSrcNo] = (byte)i;
      }

      // 生成新车池位置随机位置
      propCarPairIdx = UnityEngine.Random.Range(0, propCarPairs.Length);

      // 取侧车道具最大长度
      foreach (var pair in carPairs) {
        maxCarLen = Mathf.Max(maxCarLen, pair.length);
      }

      carZ = new float[10];
      for (int i = 0; i < carZ.Length; i++) {
        // Each offset lets the longest car still fit inside its unitLen row; when a car is at
        // least as long as a row, the offset is 0.
        if (unitLen <= maxCarLen) { // 必须重叠
          carZ[i] = 0;
        }
        else {
          carZ[i] = UnityEngine.Random.Range(0, unitLen - maxCarLen);
        }
      }
    }

    public static SpawnOnTrack instance;
    // ==============================
    // 外部任务
    private void Awake() {
      instance = this;

      // Captured before any SetSpecPropId call, so that Reset can trim the added copies.
      rawPropLen = propPairs.Count;
    }

    protected override void Start() {
      base.Start();
      InitCache();
    }

    public override void Reset() {
      base.Reset();
      cntSects = 0;
      specPropId = -1;
      resetCarLen = 0;

      if (propPairs.Count > rawPropLen) {
        propPairs.RemoveRange(rawPropLen, propPairs.Count - rawPropLen);
      }
    }

    // ==============================
    // 外部启动
    public override IEnumerator Spawn(int newLen, float tillLen) {
      // 生成前判读
      int spawnSectNum = newLen / sectLen;
      // startLen is the z where this call begins; adding sectNo * sectLen below gives each
      // section's own start.
      var startLen = cntSects * sectLen;
      int sectNo = 0;
      int coinMod, carMod, propMod, propCarMod, propNum, propCarNum;
      while (sectNo < spawnSectNum) {
        coinMod = cntSects % coinSectMod;
        carMod = cntSects % carSectMod;
        propMod = cntSects % propSectMod;
        propCarMod = cntSects % propCarSectMod;

        if (coinMod == 0) {
          FillCoinNums(coinNums);
        }
        if (carMod == 0) {
          FillCarNums(carNums, (int)tillLen);
        }
        if (propMod == 0) {
          propSectNo = GetPropSectNo();
        }
        if (propCarMod == 0) {
          propCarSectNo = GetPropCarSectNo();
        }

        // A prop spawns only in the section whose position in the prop cycle matches the one
        // picked when the cycle started, for example cntSects % 100 == 49.
        propNum = propSectNo == propMod ? 1 : 0;
        propCarNum = propCarSectNo == propCarMod ? 1 : 0;

        SpawnSect(startLen, sectNo, coinNums[coinMod], propNum, propCarNum, carNums[carMod]);

        cntSects++;
        sectNo++;
      }

      yield return null;
    }

    void SpawnSect(float startLen, int sectNo, int coinNum, int propNum, int propCarNum, int carNum) {
      int groupNo = -1;
      if (coinNum > 0) {
        // Coin sections draw obstacle slots from the coin lane's key; other sections use a random
        // key from -1 to -minusXLen.
        groupNo = UnityEngine.Random.Range(0, groupX.Length);
        // GetCoinForeNum(3) yields 1 or 2 groups, so a row holds 5 or 10 coins spaced coinPadding
        // apart; 10 coins span 16.2 of the section's 20 units.
        var coinForeNum = GetCoinForeNum(3);
        SpawnCoin(startLen, sectNo, coinForeNum, groupX[groupNo]);
      } else {
        groupNo = -UnityEngine.Random.Range(1, minusXLen + 1);
      }

      if (propNum == 0 && propCarNum == 0 && carNum == 0) {
        return;
      }

      var srcs = srcUnits[groupNo];
      var dumps = dumpUnits[groupNo];
      var picks = RandomUtil.PickMulti(srcs, propNum + propCarNum + carNum, -1, dumps);
      float x;
      float z;
      int carPairNum = carPairs.Length;
      SpawnPair pair;
      for (int i = 0; i < picks.Length; i++) {
        // Decodes the slot: with unitMod 3, slot 7 is lane 2, row 1, which lies 6 units past the
        // section start.
        x = groupX[picks[i] / unitMod];
        z = startLen + sectNo * sectLen + picks[i] % unitMod * unitLen;

        // Picks are used in order: the first propNum become props, the next propCarNum become
        // prop-cars and the rest plain cars, with each car offset by GetCarZ.
        if (propNum > 0 && i < propNum) {
          pair = RandomPropPair();
          SpawnObj(pair, x, propY, z, true);
        }
        else if (propCarNum > 0 && i < propNum + propCarNum) {
          pair = propCarPairs[(++propCarPairIdx) % propCarPairs.Length];
          SpawnObj(pair, x, carY, z + GetCarZ(), true);
        }
        else {
          pair = carPairs[(++carPairIdx) % carPairNum];
          SpawnObj(pair, x, carY, z + GetCarZ(), true);
        }
      }
      picks = null;
    }

    void FillCoinNums(byte[] nums) {
      var picks = RandomUtil.PickMulti(coinSrcSects, 3);
      for (int i = 0; i < nums.Length; i++) {
        nums[i] = 0;
      }
      foreach (var pick in picks) {
        nums[pick] = 2;
      }
    }

    void SpawnCoin(float startLen, int sectNo, int groupNum, float x) {
      var pair = coinPairs[0];
      int groupNo = 0;
      while (groupNum > 0) {
        var fore = GetCoinForeNum(groupNum);
        groupNum -= fore;

        var z = GetCoinZ(startLen, sectNo, groupNo, fore);


        int coinNum = fore * coinPerGroup;
        for (int i = 0; i < coinNum; i++) {
          SpawnObj(pair, x, coinY, z, true);
          z += coinPadding;
        }
        groupNo += fore;
      }
    }

    int GetCoinForeNum(int groupNum) {
      if (groupNum <= 2) {
        return groupNum;
      }
      return UnityEngine.Random.Range(1, 3);
    }

    float GetCoinZ(float startLen, int sectNo, int rearUnitNum, int foreUnitNum) {
      var z = startLen + sectNo * sectLen + coinUnitLen * rearUnitNum;
      return z;
    }

    void FillCarNums(byte[] nums, int len) {
      int sectCarNum = GetCarNum(len);
      for (int i = 0; i < nums.Length; i++) {
        nums[i] = 0;
      }
      // Spreads the cycle's cars evenly and puts the remainder on randomly picked sections: 13
      // cars over 10 sections gives every section 1 and three picked sections 2.
      int srcNum = sectCarNum / nums.Length;
      int dumpNum = sectCarNum % nums.Length;
      if (dumpNum > 0) {
        var picks = RandomUtil.PickMulti(carSrcSects, dumpNum, -1, carDumpSects);
        foreach (var pick in picks) {
          nums[pick]++;
        }
      }
      if (srcNum > 0) {
        for (int i = 0; i < nums.Length; i++) {
          nums[i] += (byte)srcNum;
        }
      }
      // In the very first cycle, section 0's cars move to the last section, keeping the run's
      // opening section clear.
      if (cntSects == 0 && nums[0] > 0) {
        nums[nums.Length - 1] += nums[0];
        nums[0] = 0;
      }
    }

    int GetCarNum(int len) {
      // Car count grows from resetCarLen on, with one more car per carMaxPerLen. For len 4000,
      // addNum is 2, giving 3 to 5 cars per cycle; with addNum 0 it is 1 to 2, because the int
      // Random.Range excludes its upper bound.
      len = Mathf.Max(0, len - resetCarLen);

      int startNum = minCarNum;
      int endNum = minCarNum + 1;
      int addNum = len / carMaxPerLen;

      startNum += addNum;
      if (startNum > maxCarNum) {
        startNum = maxCarNum - 2;
      }
      if (addNum > 0) {
        endNum = startNum + 2;
      }

      return UnityEngine.Random.Range(startNum, endNum + 1);
    }

    float GetCarZ() {
      // Pre-increment cycles through the ten precomputed offsets, starting at index 1.
      var z = carZ[(++carZIdx) % carZ.Length];
      return z;
    }

    int specPropId = -1;
    int rawPropLen = 0;
    public void SetSpecPropId(int propIdx, int num) {
      if (propIdx < 0 || propIdx >= rawPropLen) {
        return;
      }
      specPropId = propIdx;
      // Extra copies weight the random pick: 4 props with SetSpecPropId(2, 4) give 8 entries, 5 of
      // them prop 2, for a 5/8 chance.
      for (int i = 0; i < num; i++) {
        propPairs.Add(propPairs[propIdx]);
      }
    }

    SpawnPair RandomPropPair() {
      if (specPropId < 0) {
        // Without a special prop, one of two cursors is chosen at random, and each steps through
        // the list in order.
        int idx = UnityEngine.Random.Range(0, propPairIdx.Length);
        return propPairs[(++propPairIdx[idx]) % propPairs.Count];
      }
      var propIdx = UnityEngine.Random.Range(0, propPairs.Count);
      return propPairs[propIdx];
    }

    byte GetPropSectNo() {
      return RandomUtil.PickOne(propSrcSects);
    }

    byte GetPropCarSectNo() {
      return RandomUtil.PickOne(propCarSrcSects);
    }
  }
}
