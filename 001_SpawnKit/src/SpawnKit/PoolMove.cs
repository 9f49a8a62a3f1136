/*
 * Drives a pooled NPC car forward along z in one of five lanes. It changes lanes around props,
 * reacts to other cars and the player, and bounces away after a crash. SetActiveCore resets
 * physics and flags, picks the lane nearest the car's x and starts the Move coroutine; Sight and
 * Crush start or stop the Turn and SpeedUp coroutines by name. These coroutines share moveSpeed,
 * maxSpeed and accSpeed and the lane state turningFlag, changeLaneFlag and nowLaneIdx. Move stops
 * advancing while changeLaneFlag is set, because Turn then moves the car itself, and
 * playerCrushFlag halts lane changes and makes Move drain crushEnergy until the car is
 * deactivated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SpawnKit{
	public class PoolMove:PoolItemBase{
		public enum EnumCarCrushPos{
			LeftRear, 
			LeftMiddle, 
			LeftFore,
			RightRear,
			RightMiddle, 
			RightFore
		}
		
		public enum EnumTurnFlag{
			None, 
			Left, 
			Right
		}
		
		#region const
		private const float minMoveSpeed = 15.0f;
		private const float maxMoveSpeed = 25.0f;
		/// <summary>
		/// Wheel spin in degrees per second: six full turns.
		/// </summary>
		private const float maxWheelSpeed = -360.0f * 6;
		
		private const float maxAccSpeed = 15.0f;
		private const float minAccSpeed = 10.0f;
		private const float difSpeed = 2.0f;
		
		private const bool useGravity = false;
		private const float gravity = 1.0f;
		private const float maxCrushEnergy = 1.6f;
		/// <summary>
		/// Box volume at which the side forces reach their full range; see Awake.
		/// </summary>
		private const float maxCrushVolume = 4.0f * 4;
		private const float forceXStart = 60.0f;
		private const float forceXRange = 60.0f;
		private const float forceYStart = 50.0f;
		private const float forceYRange = 50.0f;
		private const float forceZMiddle = 200.0f;
		private const float forceZRear = 500.0f;
		private const float forceRandom = 10f;
		private const float forceScale = 0.2f;
		private const float forceOffset = 1.0f;
		private const float maxCrushSpeed = 200.0f;
		private const float relativeSpeedScale = 0.4f;
		
		private const float changeLaneSpeedX = 5.0f;
		private const float changeLaneSpeedZ = 5.0f;
		private const float turnPreSpeed = 40f;
		private const float turnPostSpeed = 30f;
		private const float maxTurnAngle = 30f;
		
		/// <summary>
		/// Yaw axis; TurnCore scales it by turnIdx to set the car's heading.
		/// </summary>
		private static readonly Vector3 unitTurnAngle = new Vector3(0f, 1f, 0f); // right-hand 
		/// <summary>
		/// Lane centres 2.5 apart, indexes 0 to 4.
		/// </summary>
		private static readonly float[] laneX = new float[]{-5f, -2.5f, 0f, 2.5f, 5f}; // right-hand		
		#endregion
		
		#region public fields
		private Transform tf;
		private Rigidbody rb;
		private BoxCollider bc;
		public	Transform[] wheels;
		public PropNpcCar propCol;
		
		private float maxSpeed;
		private float moveSpeed;
		private float accSpeed;
		/// <summary>
		/// Seconds left after a crash before Move deactivates the car.
		/// </summary>
		private float crushEnergy;
		
		private Vector3[] arrBouncePos;
		private Vector3[] arrBounceDir;
		
		[System.NonSerialized]
		public bool playerCrushFlag;
		
		[System.NonSerialized]
		public bool npcCurshFlag;
		
		private float cfs;
		private float cz;
		#endregion
		
		
		#region lane-related
		[System.NonSerialized]
		public bool turningFlag;
		[System.NonSerialized]
		public bool changeLaneFlag;
		/// <summary>
		/// The lane the car is leaving; other cars' Sight reads it to decide whether to move out of
		/// the way.
		/// </summary>
		[System.NonSerialized]
		public int fromLaneIdx;
		
		private int nowLaneIdx;
		/// <summary>
		/// Current yaw offset in degrees, set to plus or minus maxTurnAngle when a lane change
		/// starts and run back to 0 by TurnCore.
		/// </summary>
		private float turnIdx; // left(-)-right(+)
		
		public NpcForeCollider foreCol;
		public NpcSideCollider leftCol;
		public NpcSideCollider rightCol;
		#endregion
		
		#region function Awake	
		/// <summary>
		/// Sets up a kinematic rigidbody without gravity and uses propCol's box both as a trigger
		/// and as the centre of mass. It then precomputes, for each crash position, the point and
		/// force that Bounce applies. Force grows with box volume: a 2 x 1.5 x 4 box gives a
		/// scaleVol of 12 / 16 = 0.75, so the x force is 60 + 45 = 105 and the y force 50 + 37.5 =
		/// 87.5. Left hits push toward +x and right hits toward -x; rear hits carry 500 along z and
		/// middle hits 200.
		/// </summary>
		void Awake(){
			if(!tf){
				tf = this.transform;
			}
			
			//init rigidbody
			rb = GetComponent<Rigidbody>();
			if(!rb){
				rb = gameObject.AddComponent<Rigidbody>();
			}
			rb.mass = 1.0f;
			rb.drag = 0.0f;
			rb.angularDrag = 0.05f;
			rb.useGravity = useGravity;
			rb.isKinematic = true;
			
			//init boxcollider
			bc = propCol.GetComponent<BoxCollider>();
			rb.centerOfMass = bc.center;
			bc.isTrigger = true;
			if(rb.useGravity){
				bc.center = new Vector3(bc.center.x, bc.size.y / 2, bc.center.z);
			}
			
			//init collider infos
			float scaleVol = (bc.size.x * bc.size.y * bc.size.z) / maxCrushVolume;
			arrBouncePos = new Vector3[System.Enum.GetValues(typeof(EnumCarCrushPos)).Length];
			arrBounceDir = new Vector3[arrBouncePos.Length];
			
			// init positions			
			arrBouncePos[(int)EnumCarCrushPos.LeftRear] = new Vector3(
				bc.center.x - bc.size.x / 2 - 1,
				-1.0f,
				bc.center.z - bc.size.z / 2 - 1
			);
			arrBouncePos[(int)EnumCarCrushPos.LeftMiddle] = new Vector3(
				bc.center.x - bc.size.x / 2 - 1,
				-1.0f,
				bc.center.z - forceScale
			);			
				
			arrBouncePos[(int)EnumCarCrushPos.RightRear] = new Vector3(
				bc.center.x + bc.size.x / 2 + 1,
				-1.0f,
				bc.center.z - bc.size.z / 2 - 1
			);
			arrBouncePos[(int)EnumCarCrushPos.RightMiddle] = new Vector3(
				bc.center.x + bc.size.x / 2 + 1,
				-1.0f,
				bc.center.z - forceScale
			);
			
			// Front hits reuse the rear point and the rear force.
			arrBouncePos[(int)EnumCarCrushPos.LeftFore] = arrBouncePos[(int)EnumCarCrushPos.LeftRear];
			arrBouncePos[(int)EnumCarCrushPos.RightFore] = arrBouncePos[(int)EnumCarCrushPos.RightRear];
			
			// init directions
			float tempForceX = forceXStart + forceXRange * scaleVol;
			float tempForceY = forceYStart + forceYRange * scaleVol;
			
			arrBounceDir[(int)EnumCarCrushPos.LeftRear] = new Vector3(
				tempForceX,
				tempForceY,
				forceZRear
			);
			arrBounceDir[(int)EnumCarCrushPos.LeftMiddle] = new Vector3(
				tempForceX,
				tempForceY,
				forceZMiddle
			);			
			
			arrBounceDir[(int)EnumCarCrushPos.RightRear] = new Vector3(
				-tempForceX,
				tempForceY,
				forceZRear
			);
			arrBounceDir[(int)EnumCarCrushPos.RightMiddle] = new Vector3(
				-tempForceX,
				tempForceY,
				forceZMiddle
			);

			arrBounceDir[(int)EnumCarCrushPos.LeftFore] = arrBounceDir[(int)EnumCarCrushPos.LeftRear];
			arrBounceDir[(int)EnumCarCrushPos.RightFore] = arrBounceDir[(int)EnumCarCrushPos.RightRear];
			
			// Lets the collider scripts and other cars reach this car through poolCar.
			propCol.poolCar = this;
			foreCol.poolCar = this;
		}
		
		//set active
		public override void SetActiveCore(bool value){
			this.StopAllCoroutines();
			rb.isKinematic = true; // reset first
			rb.velocity = Vector3.zero;
			tf.rotation = Quaternion.identity;
			rb.isKinematic = !value;
			
			playerCrushFlag = false;
			npcCurshFlag = false;
			crushEnergy = maxCrushEnergy;
			
			turningFlag = false;
			changeLaneFlag = false;
			SetTurnColliderActive(false);
			
			if(value){
				// find lane
				for(int i = 0; i < laneX.Length; i++){
					fromLaneIdx = nowLaneIdx = i;
					if(Mathf.Abs(laneX[i] - tf.position.x) < 0.1){
						break;
					}
				}
				foreCol.gameObject.SetActive(true);
				StartCoroutine("Move");
			}
		}
		#endregion
		
		#region trigger functions
		/// <summary>
		/// Ignored when inactive or already crashed. A prop that is not a car and not absorbed, and
		/// is less than 2.4 from this car in x (just under the 2.5 lane gap), restarts Turn.
		/// Otherwise, a car passing through sight while this car is not turning starts Turn if that
		/// car is turning out of this car's lane.
		/// </summary>
		public virtual void Sight(Collider other, bool passSight){
			if(!base.activeFlag || playerCrushFlag){return;}
			
			var prop = other.GetComponent<PropItemBase>();
			var car = other.GetComponent<PropNpcCar>();
			if(prop && !car && !prop.absorbFlag){
				if(Mathf.Abs(prop.transform.position.x - tf.position.x) >= 2.4){
					return;
				}
				
				this.StopCoroutine("Turn");
				this.StartCoroutine("Turn");
			}else if(passSight && !turningFlag){
				if(car && car.poolCar.turningFlag){
					if(car.poolCar.fromLaneIdx == nowLaneIdx){
						this.StartCoroutine("Turn");
					}
				}
			}
		}
		
		/// <summary>
		/// Against another car: if it is ahead in z, SpeedUp restarts, dropping this car to zero
		/// and re-accelerating it to a lower top speed; if it is behind, this car's speed and
		/// acceleration each rise by 2, capped at 25 and 15. With checkPlayer, only the first
		/// player hit marks the crash, stops lane and speed changes and reports to
		/// PlayerController.
		/// </summary>
		public virtual void Crush(Collider other, bool checkPlayer){
			if(!base.activeFlag){ return; }
			
			var otherCar = other.GetComponent<PropNpcCar>();
			if(otherCar){
				if(tf.position.z < other.transform.position.z){
					this.StopCoroutine("SpeedUp");
					this.StartCoroutine("SpeedUp");
				}else{
					moveSpeed = Mathf.Min(maxMoveSpeed, moveSpeed + difSpeed);
					accSpeed = Mathf.Min(maxAccSpeed, accSpeed + difSpeed);
				}
			}else if(checkPlayer){
				var otherPlayer = other.GetComponent<PlayerCollider>();
				if(otherPlayer && !playerCrushFlag){
					playerCrushFlag = true;
					this.StopCoroutine("Turn");
					this.StopCoroutine("SpeedUp");
					
					PlayerController.instance.HitNpcCar(this);
				}
			}
		}
		
		/// <summary>
		/// Marks the car crashed, cancels turning, hides its sight and side colliders, and gives
		/// the rigidbody an instant velocity change at the stored point, so off-centre hits spin
		/// it. The same random value in [-10, 10] is added to x and y, and the hit speed adds to z
		/// once for middle hits and five times otherwise. For LeftRear with the forces above, a
		/// rand of 0 and a speed of 20: (105, 87.5, 500 + 100) x 0.2 = (21, 17.5, 120).
		/// </summary>
		public void Bounce(EnumCarCrushPos pos, float speed, bool explodeFlag){
			playerCrushFlag = true;
			this.StopCoroutine("Turn");
			this.StopCoroutine("SpeedUp");
			
			float rand = Random.Range(-forceRandom, forceRandom);
			var force = arrBounceDir[(int)pos];
			force.x += rand;
			force.y += rand;
			if(pos == EnumCarCrushPos.LeftMiddle || pos == EnumCarCrushPos.RightMiddle){
				force.z += speed * forceOffset;
			}else{
				force.z += speed * 5f;
			}
			
			turningFlag = false;
			foreCol.gameObject.SetActive(false);
			leftCol.gameObject.SetActive(false);
			rightCol.gameObject.SetActive(false);
			rb.AddForceAtPosition(force * forceScale, arrBouncePos[(int)pos], ForceMode.VelocityChange);
			if(explodeFlag){
				//hide first
				ShowEffectDelay(true, true, forceScale);
			}
		}
		#endregion
		
		#region function
		/// <summary>
		/// Picks the start speed, waits one frame, then runs every frame while active. Reaching the
		/// track's LastLen or running out of crushEnergy deactivates the car. After a crash it only
		/// drains crushEnergy, so deactivation follows about 1.6 s later, and while the game is
		/// paused nothing moves. Below maxSpeed, during SpeedUp, the car moves at its own speed; at
		/// maxSpeed it also gains 0.4 of the player's logicSpeed.
		/// </summary>
		System.Collections.IEnumerator Move(){
			CalcSpeed(true);
			yield return 0;
			
			while(base.activeFlag){
				if(tf.position.z >= SpawnTrack.instance.LastLen){
					SetActive(false);
				}else if(crushEnergy <= 0){
					SetActive(false);
				}else if(playerCrushFlag){
					crushEnergy -= Time.deltaTime;
				}else if(PlayerCache.instance.gamePause){
					// no move
				}else{
					cfs = Time.deltaTime;
					if(changeLaneFlag){
						//change lane
					}else{
						//run
						if(moveSpeed < maxSpeed){
							cz = moveSpeed * cfs;
						}else{
							cz = (moveSpeed + PlayerCache.instance.logicSpeed * relativeSpeedScale) * cfs;
						}
						tf.Translate(0f, 0f, cz, Space.World);
					}
					
					for (int i = 0; i < wheels.Length; i++){
						wheels[i].Rotate(0f, maxWheelSpeed * cfs, 0f);
					}
				}
				
				yield return 0;
			}
		}
		
		/// <summary>
		/// Climbs from zero toward the lower top speed set by CalcSpeed(false), adding accSpeed per
		/// second and clamping at maxSpeed. With a speed of 20, an accSpeed of 15 and a speedScale
		/// of 1, maxSpeed becomes 18 and accSpeed 13, so the car is back at speed after about 1.4
		/// s.
		/// </summary>
		System.Collections.IEnumerator SpeedUp(){
			CalcSpeed(false);
			while (base.activeFlag && (moveSpeed < maxSpeed)){
				moveSpeed += (accSpeed * Time.deltaTime);
				if (moveSpeed > maxSpeed){
					moveSpeed = maxSpeed;
				}
				yield return 0;
			}
		}
		
		/// <summary>
		/// On start, top and current speed are a random value in [15, 25] times config.speedScale,
		/// and acceleration is 15. On a slowdown, the top speed drops by 2 but not below 15 times
		/// speedScale, acceleration drops by 2 but not below 10, and the speed resets to 0.
		/// </summary>
		void CalcSpeed(bool startFlag){
			if (startFlag){
				moveSpeed = maxSpeed = Random.Range(minMoveSpeed, maxMoveSpeed) *PlayerController.instance.config.speedScale;
				accSpeed = minMoveSpeed;
			}else{
				maxSpeed = Mathf.Max(minMoveSpeed * PlayerController.instance.config.speedScale, moveSpeed - difSpeed);
				accSpeed = Mathf.Max(minAccSpeed, accSpeed - difSpeed);
				moveSpeed = 0;
			}
		}
		
		protected override void SetEffectActive (){
			this.ShowEffect(true, this.effectNewFlag);
			PlayerController.instance.PlayAudio(PlayerController.EnumAudioType.explode, true);
		}
		
		#region change lane
		//enumerator
		private System.Collections.IEnumerator Turn(){
			if(!base.activeFlag || playerCrushFlag){yield break;}
			
			turningFlag = true;
			changeLaneFlag = true;
			fromLaneIdx = nowLaneIdx;
			
			SetTurnColliderActive(true);
			yield return 0;
			
			// At this point only props block a side; cars beside it are allowed.
			bool canTurn = CanTurnFlag();
			if (!canTurn) {
				SetTurnColliderActive(false);
			}
			// canTurn is not re-evaluated, so when both sides hold props this loop keeps the car
			// centred and straight. Because changeLaneFlag stays set, Move also holds the car in
			// place, until a crash happens or Sight stops and restarts the coroutine.
			while (!canTurn & !playerCrushFlag) {
				//靠边
				if(tf.position.x != laneX[nowLaneIdx]){
					tf.position = new Vector3(laneX[nowLaneIdx], tf.position.y, tf.position.z);
				}
				if(tf.eulerAngles != Vector3.zero){
					tf.eulerAngles = Vector3.zero;
				}
				
				if(!changeLaneFlag){
					changeLaneFlag = true;
				}
				yield return 0;
			}
			
			//定义检查标记
			var turnFlag = EnumTurnFlag.None;
			while(turningFlag && !playerCrushFlag){
				if(turnFlag == EnumTurnFlag.None){
					turnFlag = CheckTurnFlag();
					if(turnFlag == EnumTurnFlag.None){
						yield return 0;
						continue;
					}
					
					//make a turn
					if(turnFlag == EnumTurnFlag.Left){
						SetTurnColliderActive(false);
						turnIdx = -maxTurnAngle;
						nowLaneIdx = Mathf.Clamp(--nowLaneIdx, 0, laneX.Length - 1);
					}else{
						SetTurnColliderActive(false);
						turnIdx = maxTurnAngle;
						nowLaneIdx = Mathf.Clamp(++nowLaneIdx, 0, laneX.Length - 1);
					} 
				}
				
				//calc lane
				float nowX = tf.position.x;
				float targetX = laneX[nowLaneIdx];
				changeLaneFlag = (Mathf.Abs(nowX - targetX) > 0.01);
				if(changeLaneFlag){
					if(nowX < targetX){
						nowX += changeLaneSpeedX * Time.deltaTime;
						if(nowX > targetX || Mathf.Abs(nowX - targetX) <= 0.01){
							nowX = targetX;
						}
					}else{
						nowX -= changeLaneSpeedX * Time.deltaTime;
						if(nowX < targetX || Mathf.Abs(nowX - targetX) <= 0.01){
							nowX = targetX;
						}
					}
					tf.position = new Vector3(
						nowX,
						tf.position.y,
						tf.position.z + changeLaneSpeedZ * Time.deltaTime
					);
				}
				
				// neeed turn
				if(changeLaneFlag | TurnCore(turnPreSpeed, turnPostSpeed, tf)){
					yield return 0;
				}else{
					//done
					SetTurnColliderActive(false);
					foreCol.gameObject.SetActive(true);
					turningFlag = false;
					yield break;
				}
			}
		}
		
		//可以转弯
		private bool CanTurnFlag(){
			var left = (canTurnLeft(false) && nowLaneIdx > 0);
			var right = (canTurnRight(false) && nowLaneIdx < laneX.Length - 1);
			return(left || right);
		}
		
		/// <summary>
		/// Shared by every car, so ties alternate across all cars: the first tie goes left, the
		/// next goes right.
		/// </summary>
		static private bool randomLeft = false;
		//检查最佳转弯方向
		private EnumTurnFlag CheckTurnFlag(){
			var left = (canTurnLeft(true) && nowLaneIdx > 0);
			var right = (canTurnRight(true) && nowLaneIdx < laneX.Length - 1);
			if(left){
				if(!right){
					return EnumTurnFlag.Left;
				}
			}else if(right){
				return EnumTurnFlag.Right;
			}else{
				return EnumTurnFlag.None;
			}
			
			//随机变更
			randomLeft = !randomLeft;
			return randomLeft ? EnumTurnFlag.Left : EnumTurnFlag.Right;
		}
		
		//must stop first!
		private bool canTurnLeft (bool waitFlag){
			if(waitFlag){
				return((leftCol.cntCar == 0) && (leftCol.cntProp == 0));
			}else{
				return(leftCol.cntProp == 0);
			}
		}
		private bool canTurnRight (bool waitFlag){
			if(waitFlag){
				return((rightCol.cntCar == 0) && (rightCol.cntProp == 0));
			}else{
				return(rightCol.cntProp == 0);
			}
		}
		
		/// <summary>
		/// Counters are zeroed before toggling, so counts from an earlier activation do not block
		/// the next check.
		/// </summary>
		protected void SetTurnColliderActive(bool activeFlag){
			leftCol.cntProp = 0;
			leftCol.cntCar = 0;
			rightCol.cntProp = 0;
			rightCol.cntCar = 0;
			leftCol.gameObject.SetActive(activeFlag);
			rightCol.gameObject.SetActive(activeFlag);
		}
		
		//make a turn,ret true if it is turning...
		private bool TurnCore(float preSpeed, float postSpeed, params Transform[] tfs){
			if(tfs == null || tfs.Length == 0){
				return false;
			}
			if(turnIdx == 0){return false;}
			
			
			//counter left-right
			if(turnIdx < 0){
				turnIdx += postSpeed * Time.deltaTime;
				if(turnIdx > 0){
					turnIdx = 0;
				}
			}else{
				turnIdx -= postSpeed * Time.deltaTime;
				if(turnIdx < 0){
					turnIdx = 0;
				}
			}
			
			//rotate			
			for (int i = 0; i < tfs.Length; i++){
				tfs[i].eulerAngles = unitTurnAngle * turnIdx;
			}
			
			return true;
		}
		#endregion
        #endregion		
	}
}
