/*
 * Pooled particle effect that restarts from time 0 while its item is active, and stops and rewinds
 * when it is not.
 */
using UnityEngine;

namespace SpawnKit{
	public class PoolParticle:PoolItemBase{
		public ParticleSystem part;
		
		void Awake(){
			hidePosFlag = false;
			if(!part){
				part = GetComponentInChildren<ParticleSystem>();
			}
		}
		
		public override void SetActiveCore(bool value){
			//play on set active
			if(base.activeFlag){
				part.time = 0;
				part.Play();
			}else{
				part.Stop();
				part.time = 0;
			}
		}
	}
}
