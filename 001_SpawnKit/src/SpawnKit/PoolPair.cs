/*
 * Serializable inspector entry that ties a pool key to the prefab it holds, the number of copies
 * and whether the prefab carries a pool item script. poolIdx is hidden from the inspector. It
 * holds data only.
 */
using UnityEngine;

namespace SpawnKit
{
    /// <summary>
    /// 对象池管理中的一个Pair 预置物－对象池－初始数量
    /// 1> 窥探对象属性；
    /// 2> 创建并保存特定预置物
    /// </summary>
    [System.Serializable]
    public class PoolPair
    {
        /* Pair */
        public string poolKey;      // 存储池标识
        [HideInInspector]
        public int poolIdx;         // 反查存储池

        /* Prefab */
        public GameObject rawPref;  // 携带激活池的预置物
        public int rawNum;          // 预置物数量

        public bool reqPoolItem;    // 预置物是否携带 PoolIntem 脚本
    }
}
