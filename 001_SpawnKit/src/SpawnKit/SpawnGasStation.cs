/*
 * Places gas stations along z at growing gaps: the first lies 20000 beyond lastZ, and each later
 * gap is 1.2 times the previous, truncated, so stations land at 20000, 44000 and 72800. Spawn
 * places one per frame until the next position reaches tillLen. That position stays pending, and
 * the next call recomputes the same value from lastZ and lastPadding.
 */
using UnityEngine;
using System.Collections;

namespace SpawnKit{
	public class SpawnGasStation:SpawnItemBase{
		public static SpawnGasStation instance;
		
		private int lastPadding;
		private int nextPadding;
        private float nextZ;
        
		#region field
		public int firstGasPadding = 20000;
		#endregion
		
		#region property
		public float LastGasStation{
			get{
				return this.lastZ;
			}
		}
		
		public float NextGasStation{
			get{
				return this.nextZ;
			}
		}
		
		/// <summary>
		/// Fraction of the way from the last station to the next: a last of 20000, a next of 44000
		/// and a distance of 32000 give 0.5. Returns 0 before any gap is set.
		/// </summary>
		public float NowDistanceRate(float distance){
			//not set
			if(nextPadding <= 0){return 0;}
			
			//between
			if(distance <= lastZ){return 0;}
			if(distance >= nextZ){return 1;}
			return (distance - lastZ) / nextPadding;
		}
		#endregion
		
		#region initialization
		void Awake(){
			instance = this;
		}
		#endregion
		
		#region implement of SpawnItemBase
		public override void Reset(){
			base.Reset();
			lastPadding = 0;
			nextPadding = 0;
			nextZ = 0;
		}
		
		public override IEnumerator Spawn(int newLen, float tillLen){
			nextPadding = GetGasPadding(lastPadding);
			nextZ = lastZ + nextPadding;
			
			while(nextZ < tillLen){
				var x = this.PickX();
				var y = this.PickY();
				this.SpawnObj(this.PickPair(), x, y, nextZ);
				
				lastPadding = nextPadding;
				lastZ = nextZ;
				nextPadding = GetGasPadding(lastPadding);
				nextZ += nextPadding;
				yield return 0;
			}
		}
		#endregion
		
		#region inner funcs
		private int GetGasPadding(int nowPadding){
			if(nowPadding <= 0){
				return firstGasPadding;
			}
			return (int)(nowPadding * 1.2f);
		}
		#endregion
		
	}
}
