/*
 * Pooled prop that plays its "PropRotate" animation and effect while active, and stops both when
 * inactive.
 */
using UnityEngine;

namespace SpawnKit{
	public class PoolRotate:PoolItemBase{
		public override void SetActiveCore(bool value){
			this.Rotate(value);
			
			//effect
			this.ShowEffect(value, true);
		}
		
		public virtual void Rotate(bool enableFlag){
			var anim = GetComponent<Animation>();
			// Objects without an Animation component skip the rotation.
			if(!anim){return;}
			
			if(enableFlag){
				anim.Play("PropRotate");
			}else{
				anim.Stop();
			}
		}
	}
}
