/*
 * Keeps per-class lists of reusable GameObjects, filled from the rawPairs list by the UpdatePool
 * coroutine and then handed out by class key or class index. Each class has a list in pooledObjs,
 * a round-robin cursor in pooledIndexes and a key-to-index entry in pooledKeys. Classes that
 * require a PoolItemBase also register it in pooledScripts, so loads can skip objects still in
 * use. StartPool must run first, because every load, clear and push reads the collections
 * UpdatePool creates, and initFlag turns true only after all pairs are filled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SpawnKit{
    public class PoolManager:MonoBehaviour{
        
		#region property
		/// <summary>
		/// True once UpdatePool has pushed every configured pair; it stays true, so later
		/// UpdatePool calls do nothing.
		/// </summary>
		public bool initFlag{
			get{return _initFlag;}
		}
		/// <summary>
		/// Progress of UpdatePool from 0 to 100, updated once per pair.
		/// </summary>
		public int initPercent{
			get{return _initPercent;}
		}
		#endregion
		
		#region public fields
	    public List<PoolPair> rawPairs;
        /// <summary>
        /// Set in Awake to the PoolManager that woke last, giving other code a shared access point.
        /// </summary>
        public static PoolManager instance;
		#endregion
		
		#region built-in functions
		private void Awake(){
			instance = this;
		}
		#endregion
		
		#region function
		// start pool
		public void StartPool(){
			this.StartCoroutine(UpdatePool());
		}
		
		// coroutine start pool
        public IEnumerator UpdatePool(){
			if(!_initFlag){
	            // init fields
	            if(rawPairs == null){
	                rawPairs = new List<PoolPair>();
	            }
	            pooledObjs = new List<List<GameObject>>(rawPairs.Count);
	            pooledIndexes = new List<int>(rawPairs.Count);
	            pooledKeys = new Dictionary<string, int>();
				pooledScripts = new Dictionary<int, PoolItemBase>();
				
				int poolKeyIdx = 0;
				int totalNum = 0;
				int nowNum = 0;
				
				//计算总数
				foreach(PoolPair pair in rawPairs){
					totalNum += Mathf.Max(pair.rawNum, 1);
				}
				
	            // enumerate pools
	            foreach(PoolPair pair in rawPairs){
	                pooledObjs.Add(new List<GameObject>());
	                pooledIndexes.Add(0);
	                // The class index is the pair's position in rawPairs and is also written back
	                // to pair.poolIdx; a repeated poolKey remaps the key to the later pair.
	                pooledKeys[pair.poolKey] = pair.poolIdx = poolKeyIdx;
	                if(pair.rawNum <= 0){
	                    pair.rawNum = 1;
	                }
	                for(int j = 0; j < pair.rawNum; j++){
	                    this.Push(pair, poolKeyIdx, j);
						nowNum++;
	                }
	                poolKeyIdx++;
					
					//记录百分比
					_initPercent = nowNum * 100 / totalNum;
					yield return 0;
	            }
				_initPercent = 100;
				_initFlag = true;
			}
			
            yield break;
        }
		
		// load objs by class key
		public GameObject[] LoadObjects(string clsKey, int num){
			int clsIdx = 0;
			// An unknown key throws here rather than returning null, unlike an exhausted pool.
			if(!pooledKeys.TryGetValue(clsKey, out clsIdx)){
				throw new Exception("can't load object from pool.Clskey:" + clsKey);
			}
			return this.LoadObjects(clsIdx, num);
		}
		
		// load an obj by class key
		public GameObject LoadObject(string clsKey){
			int clsIdx = 0;
			if(!pooledKeys.TryGetValue(clsKey, out clsIdx)){
				throw new Exception("can't load object from pool.Clskey:" + clsKey);
			}
			return this.LoadObject(clsIdx);
		}
		
        // load objs in pool! WARNING: if num out of max instance, return null!
        public GameObject[] LoadObjects(int clsId, int num){
            if(num <= 0){return null;}
            if(clsId >= pooledObjs.Count){
                throw new Exception("can't load object from pool.ClsId:" + clsId);
            }

            // auto find suitable obj or instance a new one
            int maxNum = pooledObjs[clsId].Count;
            if(clsId < rawPairs.Count){
				//确保可以Push
                for(int idx = maxNum; idx <= num; idx++){
                    this.Push(rawPairs[clsId], clsId, idx);
                }
            }
			
            // pick
            num = Mathf.Min(num, pooledObjs[clsId].Count);
            GameObject[] gos = new GameObject[num];
            for (int j = 0; j < num; j++){
                gos[j] = this.LoadObject(clsId); // first
            }
            return gos;
        }
		
        // load suitable obj in pool! WARNING: if pool out of max instance, return null!
        public GameObject LoadObject(int clsId, bool flexFlag = false){
            if(clsId >= pooledObjs.Count){
                throw new Exception("can't load object from pool.ClsId:" + clsId);
            }
            
            // check if there are suitable obj
            int maxNum = pooledObjs[clsId].Count;
            int nowIdx = pooledIndexes[clsId];
            GameObject go;
			bool reqPoolItem = false;
			if(clsId < rawPairs.Count){
				reqPoolItem = rawPairs[clsId].reqPoolItem;
			}
            for (int i = nowIdx; i < maxNum; i++){
                if(this.TryPop(out go, clsId, i, maxNum, reqPoolItem)){
                    return go;
                }
            }
            for (int i = 0; i < nowIdx; i++){
                if(this.TryPop(out go, clsId, i, maxNum, reqPoolItem)){
                    return go;
                }
            }

            // auto increase, if flex flag
            if(flexFlag && clsId < rawPairs.Count){
                go = this.Push(rawPairs[clsId], clsId, maxNum);
                pooledIndexes[clsId] = 0;
                return go;
            }
            return null;
        }
		
		// clear objs by class key
		public void ClearObjects(string clsKey){
			int clsIdx = 0;
            if(pooledKeys.TryGetValue(clsKey, out clsIdx)){
                this.Clear(clsIdx);
			}
		}
		
		// push obj into pool
		public void PushObject(string clsKey, GameObject go, bool reqPoolItem = false, bool clearFlag = false){
			// skip null object
			if(null == go){return;}
			
			int clsIdx = 0;
			// check if class is exist
            if(!pooledKeys.TryGetValue(clsKey, out clsIdx)){
				clsIdx = pooledKeys.Count;
				pooledObjs.Add(new List<GameObject>());
                pooledIndexes.Add(0);
                pooledKeys[clsKey] = clsIdx;
            }
			
			// clear if clear flag
			else if(clearFlag){
				this.Clear(clsIdx);
			}
			int objIdx = pooledObjs[clsIdx].Count;
			
			this.Push(clsKey, go, clsIdx, objIdx, reqPoolItem);
		}
		
		// clear
		private void Clear(int clsId){
            foreach (var go in pooledObjs[clsId]){
                Destroy(go);
            }
            pooledObjs[clsId].Clear();
            pooledIndexes[clsId] = 0;
		}
		
		// push an obj
        private GameObject Push(PoolPair pair, int clsIdx, int objIdx){
			return this.Push(pair.poolKey, pair.rawPref, clsIdx, objIdx, pair.reqPoolItem);
        }
		/// <summary>
		/// An object not active in the hierarchy, such as a prefab asset, is copied at posInit; an
		/// active one is pooled as it is. The name records key, class and slot, e.g. "car[2][5]".
		/// With reqPoolItem, the component is added if missing and stored under GetObjectKey so
		/// TryPop can tell free slots from used ones. In either case the item is switched inactive.
		/// </summary>
		private GameObject Push(string clsKey, GameObject go, int clsIdx, int objIdx, bool reqPoolItem = false){
			
            if(!go.activeInHierarchy){
                go = (GameObject)Instantiate(go, posInit, Quaternion.identity);
            }
            go.name = string.Format("{0}[{1}][{2}]", clsKey, clsIdx, objIdx);
            pooledObjs[clsIdx].Add(go);
			if(reqPoolItem){
				var item = this.CheckPoolItem(go, clsIdx);
				pooledScripts[this.GetObjectKey(clsIdx, objIdx)] = item;
				item.SetActive(false);
			}else{
				var item = go.GetComponent<PoolItemBase>();
				if(item){
					item.SetActive(false);
				}
			}

            return go;			
		}
		
		// try to get a goble
		private bool TryPop(out GameObject go, int clsIdx, int objIdx, int cnt, bool reqPoolItem = false){
			go = null;
			if(!reqPoolItem){
				pooledIndexes[clsIdx] = (objIdx + 1) % cnt;
				go = pooledObjs[clsIdx][objIdx];
				return true;
			}
			
			var item = this.GetPoolItem(clsIdx, objIdx);
			if(null == item || item.activeFlag){
				return false;
			}
			
            pooledIndexes[clsIdx] = (objIdx + 1) % cnt;			
			go = pooledObjs[clsIdx][objIdx];
			return true;
		}
		
		// add PoolItem script if not existed
		private PoolItemBase CheckPoolItem(GameObject go, int idx){
			var item = go.GetComponent<PoolItemBase>();
			if(null == item){
				item = go.AddComponent<PoolItemBase>();
			}
			// Stores the class index on the item as a byte.
			item.poolIdx = (byte)idx;
			return item;
		}
		private PoolItemBase GetPoolItem(int clsIdx, int objIdx){
			var key = this.GetObjectKey(clsIdx, objIdx);
			PoolItemBase item;
			pooledScripts.TryGetValue(key, out item);
			return item;
		}
		/// <summary>
		/// Packs class and slot into one key: class 2, slot 5 gives 20005.
		/// </summary>
		private int GetObjectKey(int clsIdx, int objIdx){
			return clsIdx * 10000 + objIdx;
		}
		#endregion
		
		#region private fields
        // fields
        private Vector3 posInit = new Vector3(-100f, -100f, -100f);
        /// <summary>
        /// Objects per class, indexed by class index.
        /// </summary>
        private List<List<GameObject>> pooledObjs;
        private Dictionary<string, int> pooledKeys;
        /// <summary>
        /// Per class, the slot where the next LoadObject scan begins.
        /// </summary>
        private List<int> pooledIndexes;
        /// <summary>
        /// Items of classes that require PoolItemBase, keyed by GetObjectKey.
        /// </summary>
        private Dictionary<int, PoolItemBase> pooledScripts;
		
		[NonSerialized]
		private bool _initFlag = false;

		[NonSerialized]
		private int _initPercent;
		#endregion
    }
}
