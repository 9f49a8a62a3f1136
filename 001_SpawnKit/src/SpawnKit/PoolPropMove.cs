/*
 * NPC car variant that ignores the player in Crush and shows its effect on each activation change.
 */
using UnityEngine;

namespace SpawnKit{
	public class PoolPropMove:PoolMove{
		public override void Crush(Collider other, bool checkPlayer){
			base.Crush(other, false);
		}
		
		public override void SetActiveCore(bool value){
			//effect
			this.ShowEffect(value, true);
			
			base.SetActiveCore(value);
		}
	}
}
