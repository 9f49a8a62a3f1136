/*
 * Base for spawners that place pooled objects along the track: a subclass's Spawn coroutine
 * advances lastZ toward tillLen and calls SpawnObj with a pair, x and y from the pick methods.
 * SetPool must supply the PoolManager before spawning, and Init records the largest pair length
 * and width once, at Start.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityFrame.Utils;

namespace SpawnKit{
	public abstract class SpawnItemBase:MonoBehaviour,ISpawnItem{
		#region public fields
		public List<SpawnPair> groupPairs;
		
        public float[] groupX;
        public float[] groupY;
        #endregion
		
		#region protected fields
		protected float lastZ;
		protected float maxRawLength;
		protected float maxRawWidth;
		
		protected PoolManager _pool;
		#endregion
		
		#region initialization
		protected virtual void Start(){
			this.Init();
		}
		
		public void SetPool(PoolManager pool){
			_pool = pool;
		}
		
		public virtual void Reset(){
			lastZ = 0;
		}
		
		protected void Init(){
			// An empty or missing groupPairs leaves both maxima at 0.
			if(null == groupPairs || groupPairs.Count == 0){return;}
			
			//find max len and max width
			foreach(var pair in groupPairs){
				maxRawLength = Mathf.Max(maxRawLength, pair.length);
				maxRawWidth = Mathf.Max(maxRawWidth, pair.width);
			}
		}
		#endregion
		
		#region spawn function
		//spawn obj by pool
		//null or invalid obj, return null
		protected GameObject SpawnObj(SpawnPair pair, float x, float y, float z, bool poolActive = true){
			GameObject go = _pool.LoadObject(pair.poolKey);
			if(null == go){
				return null;
			}
			
			var pos = new Vector3(x, y, z);
			go.transform.parent = null;
			go.transform.position = pos;
			
			//no pool actived
			if(!poolActive){
				go.SetActive(true);
				return go;
			}
			
			//drop item
			var item = go.GetComponent<PoolItemBase>();
			if(item){item.SetActive(true);}
			go.transform.position = pos;
			
			return go;
		}
		#endregion
		
		#region pick function
		//default,picker:simple pick by rndIdx
		protected virtual SpawnPair PickPair(){
			return RandomUtil.PickOne(groupPairs);
		}
		protected virtual float PickX(){
			return RandomUtil.PickOne(groupX);
		}
		protected virtual float PickY(){
			return RandomUtil.PickOne(groupY);
		}
		#endregion
		
		#region constract file from ISpawnItem
		public abstract System.Collections.IEnumerator Spawn(int newLen, float tillLen);
		#endregion
	}
}
