/*
 * Pool item that runs or freezes its child animator and shows or hides its effect as the pool
 * activates or releases it.
 */
using UnityEngine;

namespace SpawnKit
{
	public class PoolRamp : PoolItemBase {

		private Animator anim;
		
		private void Start()
		{
			anim = GetComponentInChildren<Animator>();
		}
		
		#region IPoolItem

		public override void SetActiveCore(bool value)
		{
			RampSpeed(value);
			ShowEffect(value, true);

			if (value && goEffect)
				goEffect.transform.localPosition = new Vector3(0, 0, 35);
		}
		
		#endregion
		
		
		public virtual void RampSpeed(bool enableFlag) {
			// Before Start runs, anim is null, so the speed is left unchanged.
			if (!anim) return;
			
			if (enableFlag)
				anim.speed = 1.0f;
			else
				anim.speed = 0.0f;
		}
	}
}
