/*
 * Pooled legacy ParticleEmitter effect that is enabled and emits one burst while its item is
 * active, and disabled otherwise.
 */
using UnityEngine;

namespace SpawnKit{
	public class PoolParticleEmitter:PoolItemBase{
		public ParticleEmitter partEmitter;
		
		void Awake(){
			hidePosFlag = false;
			if(!partEmitter){
				partEmitter = GetComponentInChildren<ParticleEmitter>();
			}
		}
		
		public override void SetActiveCore(bool value){
			//play on set active
			if(base.activeFlag){
				partEmitter.enabled = true;
				partEmitter.Emit();
			}else{
				partEmitter.enabled = false;
			}
		}
	}
}
