/*
 * Runs one race for the player in Unity. It builds the player, car and hero objects, turns car and
 * hero data from the static cache into speeds, oil cost and buff sizes, then runs coroutines that
 * charge oil and award score as the car advances along z. In mission mode those coroutines also
 * track distance, time and item goals. Timed, lerped and condition-checked buffs each own one
 * coroutine slot per enum value, so a new buff of a kind replaces the running one. Server calls go
 * through a small state table that coroutines poll, and private events pass gameplay hits to skill
 * and mission-goal handlers that are hooked by method name through Invoke.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using SpawnKit;

/// <summary>
/// Reached through the static instance field set in Awake, so the most recently awakened controller
/// is the one other scripts see.
/// </summary>
public class PlayerController : MonoBehaviour
{
	#region Fileds
	/// <summary>
	/// Awake falls back to a default PlayerConfig when none is assigned in the inspector.
	/// </summary>
	public PlayerConfig config;
	public GameObject playerPref;
	public AudioCore audioPref;
	public Transform uiRoot;
	/// <summary>
	/// SetSkyBox indexes this array; an index outside it turns the skybox off instead.
	/// </summary>
	public Material[] skyBoxMats;

	/// <summary>
	/// PlayAnim looks up animation states by these names, so they must match the hero's clip names.
	/// </summary>
	private enum EnumAnimType
	{
		TurnLeft,
		TurnRight,
		SpeedUp,
	}
	
	/// <summary>
	/// Each value indexes arrApiTimes and crtAPi; Awake sizes both arrays from the value count, so
	/// adding a value grows them.
	/// </summary>
	private enum EnumApiType
	{
		CarPrice,
		FixCar,
		RaceRefuel,
		RaceStart,
		RaceEnd,
		MissionStart,
		MissionEnd,
		MissionDefer,
		GasDiamond,
	}
	
	/// <summary>
	/// Values go to AudioCore as strings through ToString, so each name must match a clip key
	/// there.
	/// </summary>
	public enum EnumAudioType
	{
		bgm,
		end,
		engine,
		crush0,
		crush1,
		crush2,
		speed,
		stop,
		gas,
		coin,
		prop,
		explode,
		oilzero,
	}
	
	/// <summary>
	/// HitNpcCar plays one of these at random on every crash.
	/// </summary>
	static readonly EnumAudioType[] crushAudios = new EnumAudioType[] {
		EnumAudioType.crush0,
		EnumAudioType.crush1,
		EnumAudioType.crush2
	};
	
	/// <summary>
	/// Indexes crtBuffCheck, so each kind has at most one watcher coroutine at a time.
	/// </summary>
	private enum EnumBuffCheckType
	{
		Ramp,
		HalfOil,
		StartDistance,
	}
	
	/// <summary>
	/// Indexes crtBuffLerp; starting a speed or gas lerp stops the earlier lerp of the same kind.
	/// </summary>
	private enum EnumBuffLerpType
	{
		Speed,
		Gas,
	}
	
	/// <summary>
	/// Indexes both arrBuffTime (seconds left) and crtBuffTime (the coroutine counting it down).
	/// </summary>
	private enum EnumBuffTimeType
	{
		SpeedTime,
		GasTime,
		MagnetTime,
		ShieldTime,
		CloakingTime,
		FuryTime,
		CheatingTime,
		RampProtectTime,
	}
	
	/// <summary>
	/// Each name is both the child object name under the player or camera transform and the key
	/// looked up in config.effectPlaces.
	/// </summary>
	private enum EnumEffectType
	{
		EFCoin,
		EFSpeed,
		EFSpeedWorld,
		EFGas,
		EFShield,
		EFFury,
		EFShockwave,
		EFCarsmoke,
		EFCarcrash,
		EFLeftlamp,
		EFRightlamp,
	}

	/// <summary>
	/// Fixed slots in evalPairs: distance and time goals have their own slots, rank goals use
	/// Score, and every other goal type shares Items.
	/// </summary>
	private struct EnumEvalTypeIdx
	{
		public const int Distance = 0;
		public const int Time = 1;
		public const int Score = 2;
		public const int Items = 3;
	}
	
	/// <summary>
	/// None means the mission is still running; MissionCheckResult keeps the first non-None result
	/// it reaches.
	/// </summary>
	private enum EnumMissionResult
	{
		Fail = -1,
		None,
		Succ,
	}
	
	/// <summary>
	/// One mission goal: curValue is progress toward maxValue, cdValue is what remains of a
	/// countdown, countDownFlag marks a limit such as time, and revertFlag marks a goal that fails
	/// once its target is reached.
	/// </summary>
	public class MissionEvalPair
	{
		public int EvalType;
		public float maxValue, curValue, cdValue;
		public bool countDownFlag, revertFlag;
		
		public MissionEvalPair() {}
		
		/// <summary>
		/// With checkMax the value is capped at maxValue; with countDown cdValue becomes the amount
		/// left, never below 0. Example: maxValue 60 and val 45 give curValue 45 and cdValue 15.
		/// </summary>
		public void SetCurValue(float val, bool checkMax = true, bool countDown = false)
		{
			curValue = checkMax ? Mathf.Min(val, maxValue) : val;
			if (countDown)
				cdValue = Mathf.Max(0, maxValue - curValue);
		}
		
		public void AddCurValue(float val, bool checkMax = true, bool countDown = false)
		{
			SetCurValue(curValue + val, checkMax, countDown);
		}
		
		/// <summary>
		/// Extends the target and restarts the countdown from the old end: maxValue 60 and val 20
		/// give curValue 60, maxValue 80 and cdValue 20.
		/// </summary>
		public void AddMaxValue(float val)
		{
			curValue = maxValue;
			maxValue += val;
			cdValue = val;
		}

		/// <summary>
		/// True once a countdown goal has used its whole budget.
		/// </summary>
		public bool FailFlag()
		{
			return countDownFlag && curValue >= maxValue;
		}
		
		/// <summary>
		/// countDownFlag is not cleared here; MissionInit sets it again for every configured goal,
		/// and goals left with EvalType 0 are skipped by MissionCheckResult and MissionGetEvalMap.
		/// </summary>
		public void Reset()
		{
			EvalType = 0;
			maxValue = curValue = cdValue = 0;
			revertFlag = false;
		}
	}
	
	/// <summary>
	/// Loading bar value shown in Start, also used as the lowest HP band in GetHPBuffPer.
	/// </summary>
	private const int startLoadingPercent = 40;

	/// <summary>
	/// Seconds left per EnumBuffTimeType, read by the public *Seconds properties.
	/// </summary>
	private float[] arrBuffTime;
	/// <summary>
	/// Running coroutine per buff or API slot, kept so a new request can stop the previous one.
	/// </summary>
	private Coroutine[] crtBuffTime, crtBuffLerp, crtBuffCheck, crtAPi;
	
	/// <summary>
	/// Hero levels derived in Setup from the hero's overall level.
	/// </summary>
	private int heroScoreLevel, heroCoinLevel, heroSprintLevel, heroMagnetLevel, heroFuryLevel;
	/// <summary>
	/// Score and coin values are fractions (percent / 100); sprint, magnet and fury values are
	/// added to the config durations.
	/// </summary>
	private float heroScoreBuff, heroCoinBuff, heroSprintBuff, heroMagnetBuff, heroFuryBuff;
	
	/// <summary>
	/// Filled by Setup in game units, then reduced by WaitRaceStartAPi when the car's HP is low.
	/// </summary>
	float carAccSpeed, carMaxSpeed, carSpeedScale, carMaxDistance;
	/// <summary>
	/// Method names (such as H001 or C003) invoked when the start countdown ends.
	/// </summary>
	string heroSkill, carSkill;
	/// <summary>
	/// Car HP in percent and the speed percentage GetHPBuffPer derives from it.
	/// </summary>
	int carHp, carHpBuff;
	
	private int heroNo;
	private PelreBex.Data.Transfer.DTOCarItem dtoOnCar;
	private PlayerCache cache;
	private GameObject playerObj;
	private AudioCore audioObj;
	/// <summary>
	/// Assigned in InitRace; NonSerialized keeps Unity from serializing the field.
	/// </summary>
	[NonSerialized] public Transform playerTf; // 直接定义为public的话从cache里取到的是一个本地副本
	/// <summary>
	/// The camera's transform; world-space effects and the track overlook are parented here.
	/// </summary>
	private Transform worldTf;
	private CharacterController goCc;
	private MagnetCollider magnetCs;
	private CheatingCollider cheatingCs;
	private EllipsoidParticleEmitter leftLampPe, rightLampPe;
	private float leftLampPeSize, leftLampPeEmission, rightLampPeSize, rightLampPeEmission;
	private Animation heroAnim;
	private CarSteer carSteerCs;
	private MatStore carMatCs, heroMatCs;
	private Skybox skyBoxCs;
	
	/// <summary>
	/// Returned by the race-start call and sent with refuel, gas, time-extension and race-end
	/// calls.
	/// </summary>
	private Guid raceId;
	/// <summary>
	/// Per-API state: 0 means ended, a positive value is the tries left before the next send, a
	/// negative value means a request is in flight.
	/// </summary>
	private int[] arrApiTimes;
	
	/// <summary>
	/// nextOilDistance is the z position of the next oil charge; costOilStep is the negative oil
	/// percent charged at each one.
	/// </summary>
	private float nextOilDistance, costOilStep;
	/// <summary>
	/// When false, the mission distance charge and the crash oil charge are skipped.
	/// </summary>
	private bool limitOilFlag = true;
	
	public Vector3 posStart = Vector3.zero;
	/// <summary>
	/// Layer index looked up once in Awake and turned into the OverlapSphere mask in ClearNpcCar.
	/// </summary>
	private int layerId4Npc;
	
	/// <summary>
	/// True while the car is airborne after a ramp; CheckRampBuff sets it and HitNpcCar treats hits
	/// during it as harmless.
	/// </summary>
	private bool rampAirFlag;
	
	/// <summary>
	/// Coin counters for the C001 and C006 skills, carrying the remainder between payouts.
	/// </summary>
	private float cntCoin500, cntCoin300;

	/// <summary>
	/// How many time extensions a mission may still offer; MissionReset restores it to 1.
	/// </summary>
	private int deferTimes = 1;
	#endregion
	
	#region Unity FNs
	public static PlayerController instance;
	/// <summary>
	/// Turns vsync off and caps the frame rate at 60, then sizes every per-enum array from its enum
	/// so code can index them by casting an enum value to int.
	/// </summary>
	void Awake()
	{
		instance = this;
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 60;
		
		if (config == null)
			config = new PlayerConfig();
		
		int t = Enum.GetValues(typeof(EnumBuffTimeType)).Length;
		arrBuffTime = new float[t];
		crtBuffTime = new Coroutine[t];
		
		t = Enum.GetValues(typeof(EnumBuffLerpType)).Length;
		crtBuffLerp = new Coroutine[t];
		
		t = Enum.GetValues(typeof(EnumBuffCheckType)).Length;
		crtBuffCheck = new Coroutine[t];
		
		t = Enum.GetValues(typeof(EnumApiType)).Length;
		arrApiTimes = new int[t];
		crtAPi = new Coroutine[t];
		
		layerId4Npc = LayerMask.NameToLayer("Npc");
	}

	/// <summary>
	/// Caches the cache and camera references before InitRace starts the race sequence.
	/// </summary>
	void Start()
	{
		GameUIController.Static.UpdateLoading(startLoadingPercent);

		cache = PlayerCache.instance;
		worldTf = CameraFollow.instance.transform;
		skyBoxCs = CameraFollow.instance.GetComponent<Skybox>();
		StartCoroutine(InitRace());
	}
	#endregion
	
	/// <summary>
	/// Distance is read straight from z, so it is measured from the world origin and not from
	/// posStart.
	/// </summary>
	public float showDistance {
		get {
			return playerTf.position.z;
		}
	}
	
	public float showGasStationRate {
		get {
			return SpawnGasStation.instance.NowDistanceRate(playerTf.position.z);
		}
	}
	
	public float speedSeconds {
		get { return arrBuffTime[(int)EnumBuffTimeType.SpeedTime]; }
	}
	
	public float magnetSeconds {
		get { return arrBuffTime[(int)EnumBuffTimeType.MagnetTime]; }
	}
	
	public float shieldSeconds {
		get { return arrBuffTime[(int)EnumBuffTimeType.ShieldTime]; }
	}
	
	public float cloakingSeconds {
		get { return arrBuffTime[(int)EnumBuffTimeType.CloakingTime]; }
	}
	
	public float furySeconds {
		get { return arrBuffTime[(int)EnumBuffTimeType.FuryTime]; }
	}

	/// <summary>
	/// Equals carMaxSpeed plus the 0.5 × carMaxSpeed speed buff that sprint, gas and ramp buffs
	/// apply.
	/// </summary>
	public float maxSpeed {
		get { return carMaxSpeed * 1.5f; }
	}
	
	#region Events
	/// <summary>
	/// Carries the amount for coin and score events so listeners can count by value.
	/// </summary>
	private class CountEventArgs : EventArgs
	{
		public float value;
		public CountEventArgs(float value) { this.value = value; }
	}
	
	/// <summary>
	/// Skill and mission-goal handlers subscribe to these; OnDestroy, also called from Reset,
	/// removes every subscriber.
	/// </summary>
	private event EventHandler<CountEventArgs> HitCoinEvent;
	private event EventHandler<CountEventArgs> AddScoreEvent;
	private event EventHandler CrushNpcEvent;
	private event EventHandler FuryNpcEvent;
	private event EventHandler HitGasStationEvent;
	private event EventHandler HitSprintEvent;
	private event EventHandler HitMagnetEvent;
	private event EventHandler OilZeroEvent;
	#endregion

	#region Misc
	/// <summary>
	/// Called from Reset too, so handlers added by one race's skills and goals do not remain for
	/// the next.
	/// </summary>
	void OnDestroy()
	{
		ShareUtil.ClearEventLinker(ref HitCoinEvent);
		ShareUtil.ClearEventLinker(ref AddScoreEvent);
		ShareUtil.ClearEventLinker(ref CrushNpcEvent);
		ShareUtil.ClearEventLinker(ref FuryNpcEvent);
		ShareUtil.ClearEventLinker(ref HitGasStationEvent);
		ShareUtil.ClearEventLinker(ref HitSprintEvent);
		ShareUtil.ClearEventLinker(ref HitMagnetEvent);
		ShareUtil.ClearEventLinker(ref OilZeroEvent);
	}
	
	/// <summary>
	/// Ignored while paused or while a dialog or end screen is shown, so a press cannot trigger gas
	/// behind it.
	/// </summary>
	void input_CommandOk(object sender, EventArgs e)
	{
		if (cache.gamePause || Components.Confirm.IsShow() || 
			GameUIController.Static.GameOver.activeSelf || 
			GameUIController.Static.MissionWin.activeSelf || 
			GameUIController.Static.MissionFail.activeSelf || 
			GameUIController.Static.GamePause.activeSelf)
			return;
		
		HitGasButton();
	}
	
	/// <summary>
	/// Within five seconds of a payment starting or reporting back, one cancel is used up without
	/// pausing; payingFlag is cleared either way.
	/// </summary>
	void input_CommandCancel(object sender, EventArgs e)
	{
		if (cache.gamePause || Components.Confirm.IsShow() || 
			GameUIController.Static.GameOver.activeSelf || 
			GameUIController.Static.MissionWin.activeSelf || 
			GameUIController.Static.MissionFail.activeSelf || 
			GameUIController.Static.GamePause.activeSelf)
			return;
		
		if (payingFlag) {
			payingFlag = false;
			if (Time.realtimeSinceStartup < payedTime)
				return;
		}
		
		// Drops a pending delayed Resume from an earlier dismissal so the game stays paused.
		CancelInvoke("Resume");
		cache.Pause();
		
		// Mission mode shows the pause screen; score mode settles the prize first and shows game
		// over with resume and leave actions.
		if (stageMode) {
			GameUIController.Static.ShowPause(OnCancelResume, OnMissionBack);
		}
		else {
			ScoreCalcPrize();
			GameUIController.Static.ShowGameOver(OnCancelResume, OnScoreBack);
		}
	}

	void OnScoreBack()
	{
		StartCoroutine(WaitScoreBack());
	}

	void OnMissionBack()
	{
		StartCoroutine(WaitMissionBack());
	}

	/// <summary>
	/// Reports the race end (three tries, no timeout) and waits for it to end before unmuting
	/// shared sound and going to the menu through the Loading2 scene.
	/// </summary>
	IEnumerator WaitScoreBack()
	{
		StartApi(EnumApiType.RaceEnd, () => UnityFrame.HttpClient.TALLELIO.RBHttpFacade.ScoreRaceEnd(this, ScoreOnRaceBack, raceId, cache.scorePrize, cache.coinPrize, 0, string.Empty), false, 3, 0);

		while (!apiEndFlag(EnumApiType.RaceEnd)) yield return 0;
		
		SoundManager2.instance.MuteBGM (false);
		SoundManager2.instance.MuteSND (false);

		SceneManager.nextSceneName = EnumScene.Menu.ToString();
		Application.LoadLevel("Loading2");
		
		yield return 0;
	}

	/// <summary>
	/// Same as WaitScoreBack for missions: prizes and goal map are computed first, and the next
	/// scene is the mission scene.
	/// </summary>
	IEnumerator WaitMissionBack()
	{
		bool succFlag;
		int coin, diamond;
		MissionCalcPrize(out succFlag, out coin, out diamond);
		string evalMap = MissionGetEvalMap();
		StartApi(EnumApiType.MissionEnd, () => UnityFrame.HttpClient.TALLELIO.RBHttpFacade.MissionRaceEnd(this, MissionOnRaceBack, raceId, stageId, succFlag, evalMap, coin, diamond, string.Empty), false, 3, 0);

		while (!apiEndFlag(EnumApiType.MissionEnd)) yield return 0;

		SoundManager2.instance.MuteBGM (false);
		SoundManager2.instance.MuteSND (false);

		SceneManager.nextSceneName = EnumScene.Mission.ToString();
		Application.LoadLevel("Loading2");
		
		yield return 0;
	}
	
	/// <summary>
	/// Loads the menu scene asynchronously and finishes when the load does.
	/// </summary>
	IEnumerator EnterMenuScene()
	{
		AsyncOperation op = Application.LoadLevelAsync(EnumScene.Menu.ToString());
		yield return op;
	}

	/// <summary>
	/// Resume runs after half a second; a cancel press inside that window drops it.
	/// </summary>
	void OnCancelResume()
	{
		Invoke("Resume", 0.5f);
	}

	void Resume()
	{
		cache.Resume();
	}

	/// <summary>
	/// Rolls only while the car has real speed.
	/// </summary>
	public void MoveRoll()
	{
		if (cache.realSpeed > 0f)
			carSteerCs.DoRoll();
	}
	
	/// <summary>
	/// Hero number 5 plays the turn clip at full speed, every other hero at half speed.
	/// </summary>
	public void TurnLeft()
	{
		if (heroNo == 5) PlayAnim(EnumAnimType.TurnLeft, 1, WrapMode.Default);
		else PlayAnim(EnumAnimType.TurnLeft, 0.5f, WrapMode.Default);
		carSteerCs.TurnLeft(true);
	}

	public void TurnRight()
	{
		if (heroNo == 5) PlayAnim(EnumAnimType.TurnRight, 1, WrapMode.Default);
		else PlayAnim(EnumAnimType.TurnRight, 0.5f, WrapMode.Default);
		carSteerCs.TurnRight(true);
	}

	public void AnimSpeedUp()
	{
		PlayAnim(EnumAnimType.SpeedUp, 0.2f, WrapMode.Loop);
	}
	
	public void SetSkyBox(int sbId)
	{
		if (sbId < 0 || sbId >= skyBoxMats.Length)
			skyBoxCs.enabled = false;
		else {
			skyBoxCs.enabled = true;
			skyBoxCs.material = skyBoxMats[sbId];
		}
	}
	#endregion
	
	/// <summary>
	/// Called from UpdateRace after the spawner has triggered, and needs playerTf from InitRace.
	/// Builds the car and driver under the player, wires steering and materials, then derives hero
	/// buffs and car stats.
	/// </summary>
	public void Setup(PelreBex.Data.Transfer.DTOHeroItem hero, PelreBex.Data.Transfer.DTOCarItem car)
	{
		heroNo = hero.HeroNo;
		dtoOnCar = car;
		
		Transform carTf = AddCar(car.CarNo);
		Transform driverTf = AddHero(hero.HeroNo, car.CarNo);
		
		heroAnim = driverTf.GetComponentInChildren<Animation>();
		
		carSteerCs = carTf.GetComponentInChildren<CarSteer>();
		carSteerCs.carTf = carTf;
		carSteerCs.driverTf = driverTf;
		carSteerCs.onTurnOver = AnimSpeedUp;
		
		carMatCs = carTf.GetComponentInChildren<MatStore>();
		heroMatCs = driverTf.GetComponentInChildren<MatStore>();

		// Each full five levels add one level to every buff, and the remainder adds one to score,
		// then coin, sprint and magnet. Example: level 13 gives a 2 and b 3, so score, coin and
		// sprint are 3, magnet and fury 2.
		int h = hero.HeroLv;
		int a = h / 5;
		int b = h % 5;
		heroScoreLevel = a + (b >= 1 ? 1 : 0);
		heroCoinLevel = a + (b >= 2 ? 1 : 0);
		heroSprintLevel = a + (b >= 3 ? 1 : 0);
		heroMagnetLevel = a + (b == 4 ? 1 : 0);
		heroFuryLevel = a;

		PelreBex.Data.Transfer.StaticHeroBuff buff = null;
		// Buff ids 1 to 5 map to score, coin, sprint, magnet and fury. BuffPer is a percent, so
		// BuffPer 5 at score level 3 gives heroScoreBuff 0.15.
		buff = UnityFrame.Cache.StaticCache.Instance.getHeroBuff(1);
		heroScoreBuff = (float)buff.BuffPer * heroScoreLevel / 100f;
		buff = UnityFrame.Cache.StaticCache.Instance.getHeroBuff(2);
		heroCoinBuff = (float)buff.BuffPer * heroCoinLevel / 100f;
		buff = UnityFrame.Cache.StaticCache.Instance.getHeroBuff(3);
		heroSprintBuff = buff.BuffVal * heroSprintLevel;
		buff = UnityFrame.Cache.StaticCache.Instance.getHeroBuff(4);
		heroMagnetBuff = buff.BuffVal * heroMagnetLevel;
		buff = UnityFrame.Cache.StaticCache.Instance.getHeroBuff(5);
		heroFuryBuff = buff.BuffVal * heroFuryLevel;
		
		PelreBex.Data.Transfer.StaticHeroItem heroData = UnityFrame.Cache.StaticCache.Instance.getHero(hero.HeroNo);
		if (heroData != null) {
			heroSkill = heroData.SkillCode;
		}
		
		PelreBex.Data.Transfer.StaticCarItem carData = UnityFrame.Cache.StaticCache.Instance.getCar(car.CarNo);
		// Each stat is base plus upgrade level times per-level gain, then converted to game units;
		// if the car is missing from the static cache the stats keep their previous values.
		if (carData != null) {
			carAccSpeed = CastMSSpeed(carData.AccSpeedRaw + car.AccSpeedLv * carData.AccSpeedPlus);
			carMaxSpeed = CastKMHSpeed(carData.MaxSpeedRaw + car.MaxSpeedLv * carData.MaxSpeedPlus);
			
			carMaxDistance = CastDistance(carData.MaxDistanceRaw + car.MaxDistanceLv * carData.MaxDistancePlus);
			// Example: costOilDistance 100 and carMaxDistance 5000 give -2, so a full tank lasts
			// 50 charges.
			costOilStep = -config.costOilDistance * 100 / carMaxDistance; // 全程多少%
			
			carSkill = carData.SkillCode;
		}
		
		// Lamp emitters are looked up for every car except number 7; their base size and emission
		// are kept so SetLampSpeedActive can restore them.
		if (dtoOnCar.CarNo != 7) {
			Transform leftLampTf = ShowEffect(carTf, EnumEffectType.EFLeftlamp, car.CarNo.ToString(), 0, false);
			Transform rightLampTf = ShowEffect(carTf, EnumEffectType.EFRightlamp, car.CarNo.ToString(), 0, false);
			leftLampPe = leftLampTf.GetComponentInChildren<EllipsoidParticleEmitter>();
			rightLampPe = rightLampTf.GetComponentInChildren<EllipsoidParticleEmitter>();
			leftLampPeSize = leftLampPe.maxSize;
			leftLampPeEmission = leftLampPe.maxEmission;
			rightLampPeSize = rightLampPe.maxSize;
			rightLampPeEmission = rightLampPe.maxEmission;
		}
		
		// Ratio of logic speed to top speed, passed to every cache speed setter.
		carSpeedScale = CastLogicSpeed(carMaxSpeed) / carMaxSpeed;
	}
	#region Race
	/// <summary>
	/// Also the replay action of the game-over screen. Reset stops every coroutine first, then
	/// loading progress and the race sequence start fresh.
	/// </summary>
	public void StartRace()
	{
		Reset();
		MissionReset();
		
		// Clears end-call states left from a previous race, because the refuel waits need RaceEnd
		// and MissionEnd to be ended.
		EndApi(EnumApiType.RaceEnd);
		EndApi(EnumApiType.MissionEnd);
		audioObj.Stop(EnumAudioType.end.ToString());

		StartCoroutine(WaitLoading());
		StartCoroutine(UpdateRace());
	}

	/// <summary>
	/// StopAllCoroutines ends every buff, lerp and API coroutine without running their finishers,
	/// so the lines below reset magnet, cheating, effects and oil by hand.
	/// </summary>
	public void Reset()
	{
		StopAllCoroutines();
		
		cache.Reset(true); // 必须先执行此行以确保后续值正确, 否则load level后会有残留数据
		cache.speedRemain4CarRush = config.speedRemain4CarRush;
		SpawnManager.instance.Reset();
		
		PlayerInput.instace.Reset();
		
		playerTf.position = posStart;
		playerTf.rotation = Quaternion.identity;
		
		ClearPlayerEffect(EnumEffectType.EFCoin);
		ClearPlayerEffect(EnumEffectType.EFFury);
		ClearPlayerEffect(EnumEffectType.EFGas);
		ClearPlayerEffect(EnumEffectType.EFShield);
		
		// Every child of the camera (world effects and the overlook) is recycled or destroyed now.
		for (int i = 0; i < worldTf.childCount; ++i)
			Recycle(worldTf.GetChild(i), 0);
		
		SetMagnetActive(false, false);
		SetCheatingActive(false);
		
		nextOilDistance = config.costOilDistance;
		
		cntCoin500 = cntCoin300 = 0;
		
		// Removes all event subscribers; skills and goals subscribe again when UpdateRace runs
		// them.
		OnDestroy();
		
		if (carSteerCs)
			carSteerCs.StopAllCoroutines();
	}
	
	/// <summary>
	/// Creates the player and audio objects once per scene and points camera and spawner at the
	/// player. After one frame it mutes the shared SoundManager2 channels, starts the looping race
	/// music on this controller's AudioCore and begins the race.
	/// </summary>
	IEnumerator InitRace()
	{
		SpawnKit.SpawnManager.instance.Init();

		playerObj = Instantiate(playerPref, Vector3.zero, Quaternion.identity) as GameObject;
		playerTf = playerObj.transform;
		playerObj.name = "Player";

		audioObj = (Instantiate(audioPref.gameObject, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<AudioCore>();
		audioObj.rootTarget = CameraFollow.instance.gameObject.transform;
		
		CameraFollow.instance.target = playerTf; // 必须先赋值好playTf再触发摄像头初始化
		
		SpawnKit.SpawnManager.instance.visitor = playerObj;
		
		magnetCs = playerTf.Find("Magnet").GetComponent<MagnetCollider>();
		cheatingCs = playerTf.Find("Cheating").GetComponent<CheatingCollider>();
		goCc = playerObj.GetComponent<CharacterController>();

		GameUIController.Static.UpdateLoading(45);
		
		yield return 0;
		
		SoundManager2.instance.MuteBGM(true);
		SoundManager2.instance.MuteSND(true);
		PlayAudio(EnumAudioType.bgm, false, true);
		StartRace();
	}
	
	/// <summary>
	/// Maps pool loading into 50 to 100 on the bar: initPercent 60 shows 80.
	/// </summary>
	IEnumerator WaitLoading()
	{
		while (!SpawnKit.SpawnManager.instance.triggerFlag || !SpawnKit.PoolManager.instance.initFlag) {
			GameUIController.Static.UpdateLoading(Convert.ToInt32(50 + SpawnKit.PoolManager.instance.initPercent * 0.5f));
			yield return 0;
		}
		
		GameUIController.Static.UpdateLoading(100);
	}
	
	/// <summary>
	/// Order: mission setup, spawning, wait for the spawner trigger, build car and hero, server
	/// race start, input, a speed lerp from 0 during the countdown, then skills and the distance
	/// loop.
	/// </summary>
	IEnumerator UpdateRace()
	{
		MissionInit();
		
		SpawnKit.SpawnManager.instance.StartSpawn();
		
		while (!SpawnKit.SpawnManager.instance.triggerFlag)
			yield return 0;
		// The overlook effect key is built from the track index, for example overlook2.
		string overlook = "overlook" + SpawnKit.SpawnTrack.instance.trackIdx;
		ShowEffect(worldTf, overlook, string.Empty, 0, false);
		
		Setup(DataHolder.GetUserBasicInfo().HeroInfo, DataHolder.GetUserCurrentCar());
		
		yield return StartCoroutine(WaitRaceStartAPi());
		
		StartCoroutine(PlayerInput.instace.UpdateInput());

		cache.Resume();
		
		// Step 5 means 5 speed units per second; the acceleration lerp started by the distance
		// loop replaces it.
		AddSpeedLerp(0, carMaxSpeed, 5f);
		yield return StartCoroutine(GameUIController.Static.WaitCountDown3());
		
		// Removing before adding keeps a replay from subscribing the handler twice.
		PlayerInput.instace.CommandOkEvent -= input_CommandOk;
		PlayerInput.instace.CommandOkEvent += input_CommandOk;
		PlayerInput.instace.CommandCancelEvent -= input_CommandCancel;
		PlayerInput.instace.CommandCancelEvent += input_CommandCancel;
		
		// Skill codes are method names such as H001 or C003; Invoke calls them on this component.
		if (!string.IsNullOrEmpty(heroSkill))
			Invoke(heroSkill, 0);
		if (!string.IsNullOrEmpty(carSkill))
			Invoke(carSkill, 0);

		if (stageMode)
			StartCoroutine(MissionUpdateDistance());
		else StartCoroutine(UpdateDistance());
	}
	
	/// <summary>
	/// Score-mode loop: at every costOilDistance of z it charges oil and adds a speed-scaled score
	/// tick, and on an empty tank it waits on the refuel dialog.
	/// </summary>
	IEnumerator UpdateDistance()
	{
		AddSpeedLerp(cache.nowSpeed, carMaxSpeed, carAccSpeed);
		AnimSpeedUp();
		
		while (true) {
			if (cache.gamePause) {
				yield return 0;
				continue;
			}
			
			// Raised on each pass while the tank is empty; H003 refills and unsubscribes on the
			// first one.
			if (cache.oilRate <= 0)
				OnOilZeroEvent(this, null);
			
			// Checked again because an OilZero handler may have refilled the tank.
			if (cache.oilRate <= 0)
				yield return StartCoroutine(WaitRaceRefuelApi());
			else if (showDistance < nextOilDistance)
				yield return 0;
			else {
				// cost oil
				nextOilDistance += config.costOilDistance;
				AddOilRate(costOilStep);
				// Example: scorePerOil 10, showSpeed 200 and scoreSpeedBuff 0.01 give 10 × 3 = 30
				// points.
				AddScore(config.scorePerOil * (1 + cache.showSpeed * config.scoreSpeedBuff));
				
				yield return 0;
			}
		}
	}
	
	/// <summary>
	/// Scores nothing while paused. The C005 half-oil bonus multiplies every gain: 30 points with a
	/// 0.2 bonus become 36.
	/// </summary>
	void AddScore(float val)
	{
		if (cache.gamePause)
			return;
		
		// half oil
		val *= (1 + cache.scoreBuff4HalfOil);
		
		cache.score += val;
		OnAddScoreEvent(this, new CountEventArgs(val));
	}

	void AddCoin(float val)
	{
		cache.coin += val;
	}

	/// <summary>
	/// Oil is a percent clamped to 0 to 100. On reaching zero it drops the speed buff, plays the
	/// stop sounds, pushes an airborne car down and lerps speed to 0 at the dead rate.
	/// </summary>
	void AddOilRate(float val)
	{
		cache.oilRate = Mathf.Clamp(cache.oilRate + val, 0, 100);
		
		if (cache.oilRate <= 0) {
			AddSpeedBuff(0, true);
			
			PlayAudio(EnumAudioType.oilzero, true);
			PlayAudio(EnumAudioType.stop, false, true);
			
			if (!goCc.isGrounded)
				goCc.Move(new Vector3(0, -100, 2 * config.accSpeedDead));
			AddSpeedLerp(cache.nowSpeed, 0, config.accSpeedDead);
		}
	}
	
	/// <summary>
	/// Speed cannot be raised on an empty tank; the result is clamped to 0 to carMaxSpeed, and
	/// setFlag replaces instead of adding.
	/// </summary>
	void AddSpeed(float val, bool setFlag = false)
	{
		if (cache.oilRate <= 0 && val > 0)
			return;
		
		if (setFlag)
			cache.SetSpeed(Mathf.Clamp(val, 0, carMaxSpeed), config.speedShowScale, carSpeedScale);
		else cache.SetSpeed(Mathf.Clamp(cache.nowSpeed + val, 0, carMaxSpeed), config.speedShowScale, carSpeedScale);
	}
	
	/// <summary>
	/// With oil the engine loop restarts; on an empty tank only lerps toward 0 proceed. The engine
	/// loop stops when the lerp reaches its target.
	/// </summary>
	void AddSpeedLerp(float from, float to, float step)
	{
		if (cache.oilRate > 0) {
			StopAudio(EnumAudioType.stop);
			PlayAudio(EnumAudioType.engine, false, true);
		}
		else if (to > 0)
			return;

		AddBuffLerpCore(EnumBuffLerpType.Speed,
		() => {
			return cache.nowSpeed;
		},
		i => {
			cache.SetSpeed(i, config.speedShowScale, carSpeedScale);
		},
		() => {
			StopAudio(EnumAudioType.engine);
		},
		from, to, step);
	}
	
	/// <summary>
	/// Same empty-tank rule as AddSpeed, but the buff is not clamped.
	/// </summary>
	void AddSpeedBuff(float val, bool setFlag = false)
	{
		if (cache.oilRate <= 0 && val > 0)
			return;
		
		if (setFlag)
			cache.SetSpeedBuff(val, config.speedShowScale, carSpeedScale);
		else cache.SetSpeedBuff(cache.speedBuff + val, config.speedShowScale, carSpeedScale);
	}
	
	/// <summary>
	/// Refused on an empty tank or during forced sprint. Gas shares SetSpeedBuffTimeInactive, so
	/// whichever of the two timers ends first sets the speed buff to 0.
	/// </summary>
	void AddSpeedBuffTime(float val, float per, float seconds)
	{
		if (cache.oilRate <= 0 || cache.forceSprintFlag)
			return;
		
		AddBuffTimeCore(EnumBuffTimeType.SpeedTime, seconds, () => {
			SetSpeedBuffTimeActive(val, per);
		}, SetSpeedBuffTimeInactive);
		
		ShowPlayerEffect(EnumEffectType.EFSpeed, seconds, true);
		ShowWorldEffect(EnumEffectType.EFSpeedWorld, seconds, true);

		CameraFollow.instance.SpeedUp();
	}
	
	void AddGasSpeedBuffTime(float val, float per, float seconds)
	{
		if (cache.oilRate <= 0 || cache.forceSprintFlag)
			return;
		
		AddBuffTimeCore(EnumBuffTimeType.GasTime, seconds, () => {
			SetSpeedBuffTimeActive(val, per);
		}, SetSpeedBuffTimeInactive);
		
		ShowWorldEffect(EnumEffectType.EFSpeedWorld, seconds, true);
		
		CameraFollow.instance.SpeedUp();
	}

	/// <summary>
	/// The gas lerp stops moving while paused (checkPause true); the speed lerp does not.
	/// </summary>
	void AddGasLerp(float from, float to, float step, Action finisher = null)
	{
		AddBuffLerpCore(EnumBuffLerpType.Gas,
		() => {
			return cache.gasRate;
		},
		i => {
			cache.gasRate = i;
		},
		finisher,
		from, to, step, true);
	}
	
	void AddMagnetTime(float seconds, bool enableProp)
	{
		AddBuffTimeCore(EnumBuffTimeType.MagnetTime, seconds, () => {
			SetMagnetActive(true, enableProp);
		}, () => {
			SetMagnetActive(false, false);
		});
	}
	
	void AddShieldTime(float seconds)
	{
		AddBuffTimeCore(EnumBuffTimeType.ShieldTime, seconds, () => {
			cache.shieldFlag = true;
		}, SetShieldTimeInactive);
	}
	
	/// <summary>
	/// shieldTimes counts one-hit shields that HitNpcCar spends; the shield effect shows only when
	/// shields are gained.
	/// </summary>
	void AddShieldTimes(int val, bool setFlag = false)
	{
		if (setFlag)
			cache.shieldTimes = val;
		else cache.shieldTimes += val;

		if (val > 0)
			ShowPlayerEffect(EnumEffectType.EFShield, 0f, false);
	}

	/// <summary>
	/// Uses the CloakingTime slot directly instead of AddBuffTimeCore because its countdown also
	/// fades transparency.
	/// </summary>
	void AddCloakingTime(float seconds, float hintSeconds, bool checkPause = false)
	{
		int idx = (int)EnumBuffTimeType.CloakingTime;
		if (crtBuffTime[idx] != null)
			StopCoroutine(crtBuffTime[idx]);
		
		if (seconds <= 0)
			return;
		
		arrBuffTime[idx] = seconds;
		crtBuffTime[idx] = StartCoroutine(UpdateCloakingTime(seconds, hintSeconds, checkPause));
	}
	
	/// <summary>
	/// Starts at alpha 0.5. Each time the seconds left drop below hintSeconds, alpha rises by 0.05
	/// and the threshold moves down 0.3 s, so 10 s with hint 3 fades in at 3, 2.7, 2.4 and so on,
	/// then alpha is set to 1.
	/// </summary>
	IEnumerator UpdateCloakingTime(float seconds, float hintSeconds, bool checkPause = false)
	{
		cache.cloakingFlag = true;
		
		int idx = (int)EnumBuffTimeType.CloakingTime;
		float alpha = 0.5f;
		SetCloakingActive(alpha);
		
		while (arrBuffTime[idx] > 0) {
			if (checkPause && cache.gamePause) {
				yield return 0;
				continue;
			}
			
			arrBuffTime[idx] -= 1.0f * Time.deltaTime;
			if (arrBuffTime[idx] < hintSeconds) {
				hintSeconds -= 0.3f;
				
				alpha += 0.05f;
				SetCloakingActive(alpha);
			}
			
			yield return 0;
		}
		
		SetCloakingActive(1);
		
		cache.cloakingFlag = false;
	}
	
	void SetCloakingActive(float alpha)
	{
		alpha = Mathf.Clamp(alpha, 0, 1);
		if (heroMatCs)
			heroMatCs.ChangeTransparent(alpha);
		if (carMatCs)
			carMatCs.ChangeTransparent(alpha);
	}
	
	void AddFuryTime(float seconds)
	{
		AddBuffTimeCore(EnumBuffTimeType.FuryTime, seconds, () => {
			SetFuryTimeActive(true);
		}, () => {
			SetFuryTimeActive(false);
		});
		
		ShowPlayerEffect(EnumEffectType.EFFury, seconds, true);
	}
	
	/// <summary>
	/// enableProp is passed to the magnet collider; sprints set it, plain magnet pickups do not.
	/// </summary>
	void SetMagnetActive(bool activeFlag, bool enableProp)
	{
		magnetCs.enableProp = enableProp;
		magnetCs.gameObject.SetActive(activeFlag);
	}
	
	void SetCheatingActive(bool activeFlag)
	{
		cheatingCs.gameObject.SetActive(activeFlag);
	}
	
	/// <summary>
	/// The buff is val plus per times current speed; every call here passes per 0. Lamps and sound
	/// react only to a positive buff.
	/// </summary>
	void SetSpeedBuffTimeActive(float val, float per)
	{
		val += cache.nowSpeed * per;
		cache.SetSpeedBuff(val, config.speedShowScale, carSpeedScale);
		
		if (val > 0) {
			SetLampSpeedActive(true);
			
			PlayAudio(EnumAudioType.speed, true);
		}
	}
	
	void SetSpeedBuffTimeInactive()
	{
		cache.SetSpeedBuff(0, config.speedShowScale, carSpeedScale);
		SetLampSpeedActive(false);
	}

	/// <summary>
	/// Bounces nearby NPC cars away as the shield ends.
	/// </summary>
	void SetShieldTimeInactive()
	{
		ClearNpcCar(config.carClearDistance, true);
		
		cache.shieldFlag = false;
	}
	
	void SetLampSpeedActive(bool activeFlag)
	{
		if (!leftLampPe || !rightLampPe)
			return;
		
		if (activeFlag) {
			leftLampPe.maxEmission = leftLampPeEmission + 30;
			leftLampPe.maxSize = leftLampPeSize + 0.7f;
			
			rightLampPe.maxEmission = rightLampPeEmission + 30;
			rightLampPe.maxSize = rightLampPeSize + 0.7f;
		}
		else {
			leftLampPe.maxEmission = leftLampPeEmission;
			leftLampPe.maxSize = leftLampPeSize;
			
			rightLampPe.maxEmission = rightLampPeEmission;
			rightLampPe.maxSize = rightLampPeSize;
		}
	}
	
	/// <summary>
	/// Forced sprint: full speed, half of top speed again as buff, shield and prop magnet, with
	/// effects that have no timeout. While forceSprintFlag is set, sprint, magnet, ramp and gas
	/// buffs and the gas button are refused.
	/// </summary>
	void SetForceSprintActive(bool activeFlag)
	{
		if (activeFlag) {
			cache.forceSprintFlag = true;
			
			AddSpeed(carMaxSpeed, true);
			AddSpeedBuff(carMaxSpeed * 0.5f, true);
			
			cache.shieldFlag = true;
			SetMagnetActive(true, true);
			
			ShowPlayerEffect(EnumEffectType.EFSpeed, 0, false);
			ShowWorldEffect(EnumEffectType.EFSpeedWorld, 0, false);
		}
		else {
			AddSpeedBuff(0, true);
			
			cache.shieldFlag = false;
			SetMagnetActive(false, false);
			
			ClearPlayerEffect(EnumEffectType.EFSpeed);
			ClearWorldEffect(EnumEffectType.EFSpeedWorld);
			
			ClearNpcCar(config.carClearDistance, true);
			
			cache.forceSprintFlag = false;
		}
	}
	
	void SetFuryTimeActive(bool activeFlag)
	{
		if (!activeFlag)
			ClearNpcCar(config.carClearDistance, true);

		cache.furyFlag = activeFlag;
	}
	
	/// <summary>
	/// Collects NPC-layer colliders in a 200-unit sphere around the player and skips PoolPropMove
	/// cars. With bounceFlag the rest are bounced toward four positions in turn and only the first
	/// eight get true as the last Bounce argument; otherwise they are deactivated.
	/// </summary>
	void ClearNpcCar(float radius, bool bounceFlag)
	{
		var poses = new PoolMove.EnumCarCrushPos[] {
			PoolMove.EnumCarCrushPos.LeftRear,
			PoolMove.EnumCarCrushPos.RightRear,
			PoolMove.EnumCarCrushPos.LeftMiddle,
			PoolMove.EnumCarCrushPos.RightMiddle,
		};
		int loopIdx = 0, crushIdx = 0;

		var arrCars = Physics.OverlapSphere(playerTf.position, 200f, 1 << layerId4Npc);
		PropNpcCar propCar = null;
		PoolMove poolCar = null;

		ShowPlayerEffect(EnumEffectType.EFShockwave, 0.8f, false);
		for (int i = 0; i < arrCars.Length; ++i)
		{
			if (!arrCars[i]) continue;
			
			propCar = arrCars[i].gameObject.GetComponent<PropNpcCar>();
			if (!propCar) continue;
			
			poolCar = propCar.poolCar;
			if (poolCar is PoolPropMove) continue;
			
			if (bounceFlag)
				poolCar.Bounce(poses[loopIdx++ % 4], cache.realSpeed, crushIdx++ < 8);
			else poolCar.SetActive(false);
		}
	}
	#endregion

	#region Buff Control
	/// <summary>
	/// Stops the running lerp of this kind and starts a new one, keeping it in crtBuffLerp.
	/// </summary>
	void AddBuffLerpCore(EnumBuffLerpType buffType, Func<float> getter, Action<float> setter, Action finisher, float from, float to, float step, bool checkPause = false)
	{
		int idx = (int)buffType;
		if (crtBuffLerp[idx] != null)
			StopCoroutine(crtBuffLerp[idx]);
		
		crtBuffLerp[idx] = StartCoroutine(UpdateBuffLerp(getter, setter, finisher, from, to, step, checkPause));
	}
	
	/// <summary>
	/// Integer overload sharing the same crtBuffLerp slot as the float one.
	/// </summary>
	void AddBuffLerpCore(EnumBuffLerpType buffType, Func<int> getter, Action<int> setter, Action finisher, int from, int to, int step, bool checkPause = false)
	{
		int idx = (int)buffType;
		if (crtBuffLerp[idx] != null)
			StopCoroutine(crtBuffLerp[idx]);
		
		crtBuffLerp[idx] = StartCoroutine(UpdateBuffLerp(getter, setter, finisher, from, to, step, checkPause));
	}
	
	/// <summary>
	/// A negative from starts at the getter's value; a step of 0 or less becomes to, so a lerp from
	/// 0 reaches to in one second. It moves |step| per second, clamps the last move and stops
	/// within 0.01. Example: 0 to 100 at step 50 takes two seconds.
	/// </summary>
	IEnumerator UpdateBuffLerp(Func<float> getter, Action<float> setter, Action finisher, float from, float to, float step, bool checkPause = false)
	{
		float val = getter.Invoke();
		if (from >= 0)
			val = from;
		
		if (step <= 0) step = to;

		while (val != to && Mathf.Abs(val - to) > 0.01f) {
			if (checkPause && cache.gamePause)
				yield return 0;
			else if (val < to) {
				val += Mathf.Abs(step) * Time.deltaTime;
				if (val > to) val = to;
				setter.Invoke(val);
				yield return 0;
			}
			else {
				val -= Mathf.Abs(step) * Time.deltaTime;
				if (val < to) val = to;
				setter.Invoke(val);
				yield return 0;
			}
		}
		
		if (finisher != null)
			finisher.Invoke();
	}
	
	/// <summary>
	/// Integer version; each frame's move is truncated to an int.
	/// </summary>
	IEnumerator UpdateBuffLerp(Func<int> getter, Action<int> setter, Action finisher, int from, int to, int step, bool checkPause = false)
	{
		int val = getter.Invoke();
		if (from >= 0)
			val = from;
		
		if (step <= 0) step = to;
		
		while (val != to || Mathf.Abs(val - to) > 0.01f) {
			if (checkPause && cache.gamePause)
				yield return 0;
			else if (val < to) {
				val += (int)(Mathf.Abs(step) * Time.deltaTime);
				if (val > to) val = to;
				setter.Invoke(val);
				yield return 0;
			}
			else {
				val -= (int)(Mathf.Abs(step) * Time.deltaTime);
				if (val < to) val = to;
				setter.Invoke(val);
				yield return 0;
			}
		}
		
		if (finisher != null)
			finisher.Invoke();
	}

	/// <summary>
	/// Re-applying restarts the buff with the new duration: the old countdown stops without its
	/// remove action and addBuff runs again. A duration of 0 or less only stops the old countdown
	/// and leaves the buff's state as it is.
	/// </summary>
	void AddBuffTimeCore(EnumBuffTimeType buffType, float seconds, Action addBuff, Action removeBuff, bool checkPause = false)
	{
		int idx = (int)buffType;
		if (crtBuffTime[idx] != null)
			StopCoroutine(crtBuffTime[idx]);

		if (seconds <= 0)
			return;
		
		if (addBuff != null)
			addBuff.Invoke();
		
		arrBuffTime[idx] = seconds;
		crtBuffTime[idx] = StartCoroutine(UpdateBuffTime(buffType, removeBuff, checkPause));
	}
	
	/// <summary>
	/// Ends the timer without running its remove action.
	/// </summary>
	void StopBuffTimeCore(EnumBuffTimeType buffType)
	{
		int idx = (int)buffType;
		if (crtBuffTime[idx] != null)
			StopCoroutine(crtBuffTime[idx]);
		
		arrBuffTime[idx] = 0;
	}

	/// <summary>
	/// Counts seconds down by frame time and runs removeBuff once they reach zero; with checkPause
	/// the count holds while paused.
	/// </summary>
	IEnumerator UpdateBuffTime(EnumBuffTimeType buffType, Action removeBuff, bool checkPause = false)
	{
		int idx = (int)buffType;
		
		while (arrBuffTime[idx] > 0) {
			if (checkPause && cache.gamePause) {
				yield return 0;
				continue;
			}

			arrBuffTime[idx] -= 1.0f * Time.deltaTime;
			yield return 0;
		}
		
		if (removeBuff != null)
			removeBuff.Invoke();
	}

	/// <summary>
	/// One-shot form: addBuff runs now, then removeBuff runs once when checkRemove first returns
	/// true.
	/// </summary>
	void AddBuffCheckCore(EnumBuffCheckType buffType, Func<bool> checkRemove, Action addBuff, Action removeBuff)
	{
		int idx = (int)buffType;
		if (crtBuffCheck[idx] != null)
			StopCoroutine(crtBuffCheck[idx]);
		
		if (addBuff != null)
			addBuff.Invoke();
		
		crtBuffCheck[idx] = StartCoroutine(UpdateBuffCheck(checkRemove, removeBuff));
	}
	
	/// <summary>
	/// Edge form: addBuff on each change of checkBuff from false to true, removeBuff on each change
	/// back, starting from preVal. loopTimes of 0 or less watches forever; otherwise each change
	/// uses one count.
	/// </summary>
	void AddBuffCheckCore(EnumBuffCheckType buffType, bool preVal, Func<bool> checkBuff, Action addBuff, Action removeBuff, int loopTimes)
	{
		int idx = (int)buffType;
		if (crtBuffCheck[idx] != null)
			StopCoroutine(crtBuffCheck[idx]);
		
		crtBuffCheck[idx] = StartCoroutine(UpdateBuffCheck(preVal, checkBuff, addBuff, removeBuff, loopTimes));
	}
	
	IEnumerator UpdateBuffCheck(Func<bool> checkBuff, Action doBuff)
	{
		while (!checkBuff.Invoke())
			yield return 0;
		
		if (doBuff != null)
			doBuff.Invoke();
	}
	
	IEnumerator UpdateBuffCheck(bool preVal, Func<bool> checkBuff, Action addBuff, Action removeBuff, int loopTimes)
	{
		bool loopFlag = loopTimes <= 0;
		while (loopFlag || loopTimes > 0) {
			bool val = checkBuff.Invoke();
			if (val == preVal) {
				yield return 0;
				continue;
			}
			
			if (val) {
				if (addBuff != null)
					addBuff.Invoke();
				
				if (!loopFlag) loopTimes--;
			}
			else {
				if (removeBuff != null)
					removeBuff.Invoke();
				
				if (!loopFlag) loopTimes--;
			}
			
			preVal = val;
			
			yield return 0;
		}
	}
	#endregion
	
	#region Events
	/// <summary>
	/// These raisers invoke an event only when it has subscribers.
	/// </summary>
	private void OnHitCoinEvent(object sender, CountEventArgs e)
	{
		if (HitCoinEvent != null)
			HitCoinEvent(sender, e);
	}
	
	private void OnAddScoreEvent(object sender, CountEventArgs e)
	{
		if (AddScoreEvent != null)
			AddScoreEvent(sender, e);
	}
	
	private void OnCrushNpcEvent(object sender, EventArgs e)
	{
		if (CrushNpcEvent != null)
			CrushNpcEvent(sender, e);
	}
	
	private void OnFuryNpcEvent(object sender, EventArgs e)
	{
		if (FuryNpcEvent != null)
			FuryNpcEvent(sender, e);
	}
	
	private void OnHitGasStationEvent(object sender, EventArgs e)
	{
		if (HitGasStationEvent != null)
			HitGasStationEvent(sender, e);
	}
	
	private void OnHitSprintEvent(object sender, EventArgs e)
	{
		if (HitSprintEvent != null)
			HitSprintEvent(sender, e);
	}
	
	private void OnHitMagnetEvent(object sender, EventArgs e)
	{
		if (HitMagnetEvent != null)
			HitMagnetEvent(sender, e);
	}
	
	private void OnOilZeroEvent(object sender, EventArgs e)
	{
		if (OilZeroEvent != null)
			OilZeroEvent(sender, e);
	}
	#endregion
	
	#region checker
	#region Global Buffs
	/// <summary>
	/// Refused during forced sprint or fury. Below 99 percent gas the player is offered a purchase;
	/// at 99 or more the bar is spent for free.
	/// </summary>
	public void HitGasButton()
	{
		if (cache.forceSprintFlag || furySeconds > 0.1f)
			return;
		
		if (cache.gasRate < 99)
			StartGasBuy();
		else UseGas(false, false);
	}
	
	/// <summary>
	/// Free use restarts the bar from 0 at the recovery rate, e.g. gasRecPerSecond 2 with
	/// gasRecBuff 0.5 refills at 3 per second. A cash purchase fills from the current level at 200
	/// per second; a diamond purchase drains from 100 to 0 at 250 per second and then refills.
	/// Every path gives full speed, a gas speed buff and fury.
	/// </summary>
	void UseGas(bool buyFlag, bool bonusFlag)
	{
		float seconds = 8; // 写死这个值以实现gas总和lerp思路
		
		if (!buyFlag)
			AddGasLerp(0, 100.02f, config.gasRecPerSecond * (1f + cache.gasRecBuff));
		else {
			if (bonusFlag)
				AddGasLerp(cache.gasRate, 100.02f, 200f);
			else {
				AddGasLerp(100, 0, 250f, () => {
					AddGasLerp(0, 100.02f, config.gasRecPerSecond * (1f + cache.gasRecBuff));
				});
			}
		}

		AddSpeed(carMaxSpeed, true);
		
		if (seconds > 0f) {
			AddGasSpeedBuffTime(carMaxSpeed * 0.5f, 0, seconds);
			AddFuryTime(seconds);
			
			ShowPlayerEffect(EnumEffectType.EFGas, seconds, true);
			PlayAudio(EnumAudioType.gas, true);
		}
	}
	
	/// <summary>
	/// No effect on an empty tank. Raises HitGasStationEvent, which C003 and C004 listen to.
	/// </summary>
	public void HitGasStation(PropGasStation item)
	{
		if (cache.oilRate <= 0)
			return;
		
		AddOilRate(config.oilStationAdd);
		
		OnHitGasStationEvent(item, null);

		GameUIController.Static.ShowGetOilEffect(item.transform.position);
	}

	/// <summary>
	/// Hides the grandparent of the hit transform, the object that holds the tanker.
	/// </summary>
	public void HitCarTanker(PropCarTanker item)
	{
		if (cache.oilRate <= 0)
			return;
		
		AddOilRate(config.oilTankerAdd);

		GameUIController.Static.ShowGetOilEffect(item.transform.position);
		
		HideItem(item.transform.parent.parent);
		PlayAudio(EnumAudioType.prop, true);
	}

	/// <summary>
	/// Plain coins count 1; car cash in HitCarCoin counts 50 and hides the grandparent object.
	/// </summary>
	public void HitCoin(PropCoin item)
	{
		AddHeroCoin(1, item.transform);
	}
	
	public void HitCarCoin(PropCarCash item)
	{
		AddHeroCoin(50, item.transform.parent.parent);
		PlayAudio(EnumAudioType.prop, true);
	}
	#endregion

	#region Skill Buffs
	public void HitMagnet(PropMagnet item)
	{
		AddHeroMagnetTime();
		HideItem(item.transform);
		PlayAudio(EnumAudioType.prop, true);
		
		OnHitMagnetEvent(this, null);
	}
	
	public void HitSprint(PropSprint item)
	{
		AddHeroSprintTime();
		HideItem(item.transform);
		PlayAudio(EnumAudioType.prop, true);
		
		OnHitSprintEvent(this, null);
	}
	
	public void HitShield(PropShield item)
	{
		AddShieldTimes(1);
		HideItem(item.transform);
		PlayAudio(EnumAudioType.prop, true);
	}
	
	public void HitFury(PropFury item)
	{
		AddHeroFuryTime();
		HideItem(item.transform);
		PlayAudio(EnumAudioType.prop, true);
	}

	/// <summary>
	/// AddRampBuff runs now (a 10 s speed buff and a 10 s protect timer). When CheckRampBuff sees
	/// the car land after being airborne, RemoveRampBuff swaps in a 2 s buff and fury; if the
	/// protect timer ends first, EnsureRampBuff clears the buff and stops the watcher.
	/// </summary>
	public void HitRamp(PropRamp item)
	{
		AddBuffCheckCore(EnumBuffCheckType.Ramp, CheckRampBuff, AddRampBuff, RemoveRampBuff);
	}

	/// <summary>
	/// Cloaking ignores the hit. Airborne, ramp-air, or shield without fury just removes the NPC.
	/// Fury scores and still bounces it; a stored one-hit shield is spent instead of a crash. A
	/// real crash with oil drops every speed buff, restarts acceleration from reduced speed and
	/// applies oilStrikeMiss to oil.
	/// </summary>
	public void HitNpcCar(PoolMove car)
	{
		if (cache.cloakingFlag)
			return;
		
		var carTf = car.transform;
		if (!goCc.isGrounded || rampAirFlag || (cache.shieldFlag && !cache.furyFlag)) {
			HideItem(car.transform);
			return;
		}
		
		if (cache.furyFlag) {
			AddScore(config.scorePerCar);
			OnFuryNpcEvent(this, null);
		}
		else if (cache.shieldTimes > 0) {
			AddShieldTimes(-1);
			HideItem(carTf);
			ClearPlayerEffect(EnumEffectType.EFShield);
			
			PlayAudio(EnumAudioType.gas, true);
			return;
		}
		
		// Positions name where the NPC is struck, and the player's effect is on the opposite side:
		// an NPC with larger x and z than the player is struck at LeftRear and the player shows
		// the fore effect.
		var pos = CheckCrushPos(carTf);
		car.Bounce(pos, cache.realSpeed, true);
		
		switch (pos)
		{
		case PoolMove.EnumCarCrushPos.LeftFore:
		case PoolMove.EnumCarCrushPos.RightFore:
			ShowEffect(playerTf, EnumEffectType.EFCarcrash, "rear", 0.4f, false);
			break;
		case PoolMove.EnumCarCrushPos.LeftRear:
		case PoolMove.EnumCarCrushPos.RightRear:
			ShowEffect(playerTf, EnumEffectType.EFCarcrash, "fore", 0.4f, false);
			break;
		case PoolMove.EnumCarCrushPos.LeftMiddle:
			ShowEffect(playerTf, EnumEffectType.EFCarcrash, "right", 0.4f, false);
			break;
		case PoolMove.EnumCarCrushPos.RightMiddle:
			ShowEffect(playerTf, EnumEffectType.EFCarcrash, "left", 0.4f, false);
			break;
		}

		PlayAudio(crushAudios[UnityEngine.Random.Range(0, crushAudios.Length)], true);
		
		if (cache.oilRate > 0 && !cache.furyFlag) {
			AddSpeedBuff(0, true);

			SetLampSpeedActive(false);

			ClearPlayerEffect(EnumEffectType.EFSpeed);
			ClearPlayerEffect(EnumEffectType.EFGas);

			ClearWorldEffect(EnumEffectType.EFSpeedWorld);

			StopBuffTimeCore(EnumBuffTimeType.GasTime);

			// Example: speedRemain4CarRush 0.6 at speed 50 restarts the acceleration lerp from 30.
			AddSpeedLerp(cache.speedRemain4CarRush * cache.nowSpeed, carMaxSpeed, carAccSpeed);
			
			if (limitOilFlag && !cache.gamePause)
				AddOilRate(config.oilStrikeMiss);
			
			CameraFollow.instance.Shake();
			
			OnCrushNpcEvent(this, null);
		}
	}
	
	/// <summary>
	/// A lateral offset over 0.2 with a forward offset under 1.5 is a middle hit; an offset under
	/// 0.1 picks the side at random. Example: dx 0.5 and dz 1.0 give a middle position.
	/// </summary>
	PoolMove.EnumCarCrushPos CheckCrushPos(Transform carTf)
	{
		bool left = playerTf.position.x < carTf.position.x;
		bool rear = playerTf.position.z < carTf.position.z;
		
		float absx = Mathf.Abs(carTf.position.x - playerTf.position.x);
		float absz = Mathf.Abs(carTf.position.z - playerTf.position.z);
		if (absx > 0.2f && absz < 1.5f)
			return left ? PoolMove.EnumCarCrushPos.LeftMiddle : PoolMove.EnumCarCrushPos.RightMiddle;

		if (absx < 0.1f)
			left = UnityEngine.Random.Range(0, 2) == 0;
		
		if (left)
			return rear ? PoolMove.EnumCarCrushPos.LeftRear : PoolMove.EnumCarCrushPos.LeftFore;
		else return rear ? PoolMove.EnumCarCrushPos.RightRear : PoolMove.EnumCarCrushPos.RightFore;
	}
	#endregion
	#region Buffs
	/// <summary>
	/// Coin and score both scale with coinNum, and pickups over 10 also show a UI effect. The event
	/// is raised before HideItem, which can move a plain item away, so OnC001 reads the pickup's
	/// real position.
	/// </summary>
	void AddHeroCoin(int coinNum, Transform item)
	{
		AddCoin(coinNum);
		AddScore(coinNum * config.scorePerCoin);
		ShowPlayerEffect(EnumEffectType.EFCoin, 0.5f, false);
		PlayAudio(EnumAudioType.coin, true);
		if (coinNum > 10)
			GameUIController.Static.ShowGetCoinEffect(item.transform.position);
		
		OnHitCoinEvent(item, new CountEventArgs(coinNum));
		
		HideItem(item);
	}
	
	/// <summary>
	/// Duration is the config magnet time plus the hero's magnet bonus.
	/// </summary>
	void AddHeroMagnetTime()
	{
		if (cache.forceSprintFlag)
			return;
		
		var seconds = config.magnetSeconds + heroMagnetBuff;
		AddMagnetTime(seconds, false);
	}
	
	/// <summary>
	/// A negative seconds uses config.sprintSeconds plus the hero bonus; C004 passes 10. Full
	/// speed, speed buff, shield and prop magnet all run for the same time, plus the cheating
	/// collider when H002 has set cheatingFlag.
	/// </summary>
	void AddHeroSprintTime(float seconds = -1)
	{
		if (cache.forceSprintFlag)
			return;
		
		if (seconds < 0)
			seconds = config.sprintSeconds + heroSprintBuff;
		
		AddSpeed(carMaxSpeed, true);
		AddSpeedBuffTime(carMaxSpeed * 0.5f, 0, seconds);
		AddShieldTime(seconds);
		AddMagnetTime(seconds, true);
		
		if (cache.cheatingFlag)
			AddBuffTimeCore(EnumBuffTimeType.CheatingTime, seconds, () => {
				SetCheatingActive(true);
			}, () => {
				SetCheatingActive(false);
			});
	}
	
	void AddHeroFuryTime()
	{
		float seconds = config.furySeconds + heroFuryBuff;
		AddFuryTime(seconds);
	}

	/// <summary>
	/// Returns true only on the first grounded check after being airborne; otherwise records
	/// whether the car is airborne now (not grounded or above y 0.1).
	/// </summary>
	bool CheckRampBuff()
	{
		if (rampAirFlag && goCc.isGrounded) {
			rampAirFlag = false;
			return true;
		}
		
		rampAirFlag = !goCc.isGrounded || playerTf.position.y > 0.1f;
		
		return false;
	}
	
	/// <summary>
	/// Refused during forced sprint.
	/// </summary>
	void AddRampBuff()
	{
		if (cache.forceSprintFlag)
			return;
		
		AddSpeedBuffTime(carMaxSpeed * 0.5f, 0, 10);
		AddBuffTimeCore(EnumBuffTimeType.RampProtectTime, 10, null, EnsureRampBuff);
	}
	
	/// <summary>
	/// Stops the protect timer so EnsureRampBuff does not later set the new 2 s buff to 0.
	/// </summary>
	void RemoveRampBuff()
	{
		AddSpeedBuffTime(carMaxSpeed * 0.5f, 0, 2);
		AddHeroFuryTime();
		
		int idx = (int)EnumBuffTimeType.RampProtectTime;
		if (crtBuffTime[idx] != null)
			StopCoroutine(crtBuffTime[idx]);
	}
	
	/// <summary>
	/// Clears the ramp speed buff and stops the landing watcher; the SpeedTime countdown keeps
	/// running and clears the buff again when it ends.
	/// </summary>
	public void EnsureRampBuff()
	{
		if (cache.forceSprintFlag)
			return;

		AddSpeedBuff(0, true);

		ClearWorldEffect(EnumEffectType.EFSpeedWorld);
		SetLampSpeedActive(false);
		
		int idx = (int)EnumBuffCheckType.Ramp;
		if (crtBuffCheck[idx] != null)
			StopCoroutine(crtBuffCheck[idx]);
	}
	#endregion
	#endregion

	#region Hero Skill
	/// <summary>
	/// The one-shot watcher applies forced sprint at once and removes it when distance reaches
	/// 2000.
	/// </summary>
	void H001()
	{
		AddBuffCheckCore(EnumBuffCheckType.StartDistance, () => {
			return showDistance >= 2000;
		}, () => {
			SetForceSprintActive(true);
		}, () => {
			SetForceSprintActive(false);
		});
	}
	
	/// <summary>
	/// Lets sprints also turn on the cheating collider.
	/// </summary>
	void H002()
	{
		cache.cheatingFlag = true;
	}
	
	/// <summary>
	/// One rescue: the first time the tank empties, OnH003 refills to 100, accelerates again and
	/// unsubscribes itself.
	/// </summary>
	void H003()
	{
		OilZeroEvent -= OnH003;
		OilZeroEvent += OnH003;
	}
	
	void OnH003(object sender, EventArgs e)
	{
		AddOilRate(100);
		AddSpeedLerp(cache.nowSpeed, carMaxSpeed, carAccSpeed);

		OilZeroEvent -= OnH003;
		
		GameUIController.Static.ShowGetOilEffect(playerTf.position);
	}
	
	void H004()
	{
		cache.gasRecBuff = config.gasRecBuff;
	}
	#endregion

	#region Car Skill
	/// <summary>
	/// Every 500 coins give 5 percent oil; 520 coins pay once and keep 20.
	/// </summary>
	void C001()
	{
		HitCoinEvent -= OnC001;
		HitCoinEvent += OnC001;
	}
	
	void OnC001(object sender, CountEventArgs e)
	{
		cntCoin500 += e.value;
		if (cntCoin500 >= 500) {
			AddOilRate(5);
			cntCoin500 -= 500;
			
			GameUIController.Static.ShowGetOilEffect(((Transform)sender).position);
		}
	}
	
	/// <summary>
	/// Raises the share of speed kept after a crash by the config bonus.
	/// </summary>
	void C002()
	{
		cache.speedRemain4CarRush = config.speedRemain4CarRush + config.speedRemain4CarRushBuff;
	}
	
	/// <summary>
	/// Stores the car and hero materials, then each gas station hit cloaks for 10 s with the
	/// fade-in starting at 3 s left.
	/// </summary>
	void C003()
	{
		if (carMatCs) carMatCs.Store();
		if (heroMatCs) heroMatCs.Store();
		HitGasStationEvent -= OnC003;
		HitGasStationEvent += OnC003;
	}
	
	void OnC003(object sender, EventArgs e)
	{
		AddCloakingTime(10, 3);
	}
	
	/// <summary>
	/// Each gas station hit gives a 10 s sprint.
	/// </summary>
	void C004()
	{
		HitGasStationEvent -= OnC004;
		HitGasStationEvent += OnC004;
	}
	
	void OnC004(object sender, EventArgs e)
	{
		float seconds = 10;
		AddHeroSprintTime(seconds);
	}
	
	/// <summary>
	/// Watches forever (loopTimes -1): the score bonus is on while oil is below 50 and off when it
	/// rises again.
	/// </summary>
	void C005()
	{
		AddBuffCheckCore(EnumBuffCheckType.HalfOil, false, () => {
			return cache.oilRate < 50;
		}, () => {
			cache.scoreBuff4HalfOil = config.scoreBuff4HalfOil;
		}, () => {
			cache.scoreBuff4HalfOil = 0;
		}, -1);
	}
	
	/// <summary>
	/// Every 300 coins give 10 s of fury.
	/// </summary>
	void C006()
	{
		HitCoinEvent -= OnC006;
		HitCoinEvent += OnC006;
	}
	
	void OnC006(object sender, CountEventArgs e)
	{
		cntCoin300 += e.value;
		if (cntCoin300 >= 300) {
			AddFuryTime(10);
			cntCoin300 -= 300;
		}
	}
	#endregion
	
	void OnRestart()
	{
		SoundManager2.instance.MuteBGM(false);
		SoundManager2.instance.MuteSND(false);

		SceneManager.nextSceneName = EnumScene.Menu.ToString();
		Application.LoadLevel("Loading2");
	}
	
	#region Api
	#region Race Start
	/// <summary>
	/// Keeps the game paused. Below full HP it asks for a repair price (three tries, 10 s timeout)
	/// and waits for FixCar, which OnCarPrice, DoFixCar or DoIgnoreFix settle. After the server
	/// race start it reads HP again and scales acceleration, top speed and range.
	/// </summary>
	IEnumerator WaitRaceStartAPi()
	{
		cache.Pause();
		
		// Example: HP 60 gives a buff of 70, so after the race start carMaxSpeed is cut to 70
		// percent.
		carHp = dtoOnCar.RealHP4Unity(DataHolder.GetServerTime(), 1);
		carHpBuff = GetHPBuffPer(carHp);
		if (carHpBuff != 100) {
			yield return StartApi(
				EnumApiType.CarPrice,
				() => UnityFrame.HttpClient.TALLELIO.RBHttpFacade.GetCarHPPrice(this, OnCarPrice, dtoOnCar.CarId
				),
				false, 3, 10
			);
			
			while (!apiEndFlag(EnumApiType.FixCar)) yield return 0;
		}
		
		if (stageMode) {
			yield return StartApi(EnumApiType.MissionStart, () => UnityFrame.HttpClient.TALLELIO.RBHttpFacade.MissionRaceStart(this, MissionOnRaceStart, stageId), false, 3, 0);
		} else {
			yield return StartApi(EnumApiType.RaceStart, () => UnityFrame.HttpClient.TALLELIO.RBHttpFacade.ScoreRaceStart(this, ScoreOnRaceStart), false, 3, 0);
		}
		
		carHp = dtoOnCar.RealHP4Unity(DataHolder.GetServerTime(), 1);
		carHpBuff = GetHPBuffPer(carHp);
		if (carHpBuff < 100) {
			carAccSpeed *= carHpBuff / 100f;
			carMaxSpeed *= carHpBuff / 100f;
			carMaxDistance *= carHpBuff / 100f;
			// Recomputed because carMaxDistance changed; a shorter range makes each oil charge
			// larger.
			costOilStep = -config.costOilDistance * 100 / carMaxDistance;
		}
	}
	
	/// <summary>
	/// Holds RaceRefuel open, shows the refuel dialog and waits until refuel and race end have both
	/// ended, then half a second more. On the ignore path the wait stays open after the game-over
	/// screen appears, until StartRace stops coroutines and ends RaceEnd.
	/// </summary>
	IEnumerator WaitRaceRefuelApi()
	{
		if (cache.oilRate <= 0) {
			StartApi(EnumApiType.RaceRefuel);
			string msg = string.Format(Strings.TXT_OilRate_Zero, config.oilCostDiamond, config.oilDiamondAdd);
			Components.Confirm.Show(uiRoot, msg, DoRefuel, DoIgnoreRefuel, true, "UI", "立即补充", "结算奖励", false);
			
			while (!apiEndFlag(EnumApiType.RaceRefuel) || !apiEndFlag(EnumApiType.RaceEnd))
				yield return 0;
		
			float delay = 0.5f;
			while (delay > 0) {
				delay -= Time.deltaTime;
				yield return 0;
			}
		}
		
		yield return 0;
	}
	
	/// <summary>
	/// An empty asset list ends the call; a zero price sets HP to 100. Otherwise FixCar is opened
	/// before CarPrice ends, so WaitRaceStartAPi keeps waiting on the dialog. The message shows HP
	/// lost and speed lost: HP 60 shows 40 and 30.
	/// </summary>
	void OnCarPrice(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTOAssetList> dto)
	{
		EnumApiType apiType = EnumApiType.CarPrice;
		
		// ShowError either retries or, on the last try, shows the server message.
		if (dto.MsgCode != 0) {
			ShowError(dto, apiType);
			return;
		}
		
		var assetList = dto.Data.AssetList;
		if (assetList == null || assetList.Count == 0) {
			EndApi(apiType);
			return;
		}
		
		var assetItem = assetList[0];
		if (assetItem.Value <= 0) {
			dtoOnCar.HP = 100;
			EndApi(apiType);
			return;
		}
		
		StartApi(EnumApiType.FixCar);

		EndApi(apiType);
		string msg = string.Format(Strings.TXT_OilRate_Start, 100 - carHp, 100 - carHpBuff, assetItem.Value, Strings.getCostNameByType(assetItem.AssetType));
		Components.Confirm.Show(uiRoot, msg, DoFixCar, DoIgnoreFix, true, "UI", "立即维修", "继续比赛", true);
	}

	/// <summary>
	/// One try with a 10 s timeout.
	/// </summary>
	void DoFixCar()
	{
		StartApi(EnumApiType.FixCar, () => UnityFrame.HttpClient.TALLELIO.RBHttpFacade.FixCarHP(this, OnFixCar, dtoOnCar.CarId), false, 1, 10);
	}
	
	void DoIgnoreFix()
	{
		EndApi(EnumApiType.FixCar);
	}
	
	void DoRefuel()
	{
		StartApi(EnumApiType.RaceRefuel, () => UnityFrame.HttpClient.TALLELIO.RBHttpFacade.RaceRefuel(this, RaceOnRefuel, raceId), false, 1, 10);
	}
	
	/// <summary>
	/// RaceEnd is opened before refuel is ended so WaitRaceRefuelApi, which needs both ended, does
	/// not move on in between. It then pauses, settles the prize and reports the end with pausing
	/// on.
	/// </summary>
	void DoIgnoreRefuel()
	{
		StartApi(EnumApiType.RaceEnd);
		EndApi(EnumApiType.RaceRefuel);
		
		cache.Pause();
		ScoreCalcPrize();	

		StartApi(EnumApiType.RaceEnd, () => UnityFrame.HttpClient.TALLELIO.RBHttpFacade.ScoreRaceEnd(this, ScoreOnRaceEnd, raceId, cache.scorePrize, cache.coinPrize, 0, string.Empty), true, 3, 0);
	}
	
	/// <summary>
	/// Example: score 1000, heroScoreBuff 0.15, prizeCoinPerScore 10 and heroCoinBuff 0.1 give
	/// scorePrize 1150 and coinPrize 110; coins come from the unbuffed score. Convert.ToInt32
	/// rounds halves to even.
	/// </summary>
	void ScoreCalcPrize()
	{
		cache.scorePrize = Convert.ToInt32(cache.score * (1f + heroScoreBuff));
		
		int coinPrize = Convert.ToInt32(cache.score / config.prizeCoinPerScore);
		cache.coinPrize = Convert.ToInt32(coinPrize * (1f + heroCoinBuff));
	}
	
	/// <summary>
	/// Replaces dtoOnCar with the server's car so the HP read in WaitRaceStartAPi sees the repair;
	/// an empty car list sets HP to 100.
	/// </summary>
	void OnFixCar(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTORoleDetail> dto)
	{
		EnumApiType apiType = EnumApiType.FixCar;
		
		if (dto.MsgCode != 0) {
			ShowError(dto, apiType);
			return;
		}
		
		DataHolder.UpdateAsset(dto.Data.AssetList);

		var carList = dto.Data.CarList;
		if (carList == null || carList.Count == 0) {
			dtoOnCar.HP = 100;
			EndApi(apiType);
			return;
		}
		
		dtoOnCar = carList[0];
		DataHolder.UpdateCarItem(dtoOnCar);
		
		EndApi(apiType);
	}

	/// <summary>
	/// After a refuel: adds oil, accelerates again, bounces nearby NPCs away, passes the current
	/// distance to the track spawner, grants fury and resumes.
	/// </summary>
	void RaceOnRefuel(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTOAssetList> dto)
	{
		EnumApiType apiType = EnumApiType.RaceRefuel;
		
		if (dto.MsgCode != 0) {
			ShowError(dto, apiType);
			return;
		}
		
		DataHolder.UpdateAsset(dto.Data.AssetList);
		
		AddOilRate(config.oilDiamondAdd);
		AddSpeedLerp(cache.nowSpeed, carMaxSpeed, carAccSpeed);

		EndApi(apiType);
		
		ClearNpcCar(config.carClearDistance, true);
		SpawnOnTrack.instance.resetCarLen = (int)showDistance;
		
		AddHeroFuryTime();
		PlayAudio(EnumAudioType.prop, true);
		
		cache.Resume();
	}
	
	/// <summary>
	/// On the last failed try the alert leads to OnRestart and the menu instead of a retry.
	/// </summary>
	void ScoreOnRaceStart(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTOScoreRaceStart> dto)
	{
		EnumApiType apiType = EnumApiType.RaceStart;
		
		if (dto.MsgCode != 0) {
			ShowError(dto, apiType, OnRestart);
			return;
		}
		
		raceId = dto.Data.RaceId;
		
		EndApi(apiType);
	}

	/// <summary>
	/// Cancels the waiting coroutine and shows game over, whose first action replays the race.
	/// </summary>
	void ScoreOnRaceEnd(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTOScoreRaceEnd> dto)
	{
		if (!ScoreOnRaceEndCore(dto, null))
			return;
		
		CancelApi(EnumApiType.RaceEnd);
		
		PlayAudio(EnumAudioType.end, false);
		GameUIController.Static.ShowGameOver(StartRace, null);
	}
	
	void ScoreOnRaceBack(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTOScoreRaceEnd> dto)
	{
		if (!ScoreOnRaceEndCore(dto, null))
			return;
		
		EndApi(EnumApiType.RaceEnd);
	}
	
	/// <summary>
	/// Applies the server's assets and car wear; returns false after handing an error to ShowError.
	/// </summary>
	bool ScoreOnRaceEndCore(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTOScoreRaceEnd> dto, Action haltHandler = null)
	{
		EnumApiType apiType = EnumApiType.RaceEnd;
		if (dto.MsgCode != 0) {
			ShowError(dto, apiType, haltHandler);
			return false;
		}
		
		DataHolder.UpdateAsset(dto.Data.AssetList);

		// 損耗
		DataHolder.UpdateCarItem(dto.Data.CarInfo);
		return true;
	}
	
	/// <summary>
	/// Failures with tries left are retried through LoopApi without a message. The last failure
	/// shows the server message; closing it ends the call, or runs haltHandler when one is given.
	/// </summary>
	void ShowError(PelreBex.Data.Transfer.DTORig dto, EnumApiType apiType, Action haltHandler = null)
	{
		if (Mathf.Abs(arrApiTimes[(int)apiType]) == 1) {
			if (haltHandler == null)
				Components.Alert.Show(uiRoot, UnityFrame.Cache.StaticCache.Instance.GetMessageText(dto), () => LoopApi(apiType), "UI", Components.Alert.TYPE.WARN);
			else Components.Alert.Show(uiRoot, UnityFrame.Cache.StaticCache.Instance.GetMessageText(dto), haltHandler, "UI", Components.Alert.TYPE.WARN);
		}
		else LoopApi(apiType);
	}
	#endregion

	/// <summary>
	/// Keeps the coroutine in crtAPi so CancelApi can stop it; callers can yield the return value
	/// to wait.
	/// </summary>
	Coroutine StartApi(EnumApiType apiType, Action apiHandler, bool pauseFlag, int times = 3, float time = 10)
	{
		return crtAPi[(int)apiType] = StartCoroutine(WaitApi(apiType, apiHandler, pauseFlag, times, time));
	}
	
	void CancelApi(EnumApiType apiType)
	{
		if (crtAPi[(int)apiType] != null) {
			StopCoroutine(crtAPi[(int)apiType]);
			crtAPi[(int)apiType] = null;
		}
	}
	
	/// <summary>
	/// Opens the state with times tries and optionally pauses. time above 0 is a timeout that ends
	/// the call; 0 waits forever. A positive state sends the request and turns negative until a
	/// callback ends it or LoopApi makes it positive. Example with 3: send at -3, fail to 2, send
	/// at -2, fail to 1, send at -1, fail shows the alert.
	/// </summary>
	IEnumerator WaitApi(EnumApiType apiType, Action apiHandler, bool pauseFlag, int times = 3, float time = 5)
	{
		StartApi(apiType, times);
		if (pauseFlag)
			cache.Pause();
		
		bool timeFlag = time > 0;
		while (!apiEndFlag(apiType)) {
			if (timeFlag) {
				time -= Time.deltaTime;
				if (time <= 0) {
					EndApi(apiType);
					break;
				}
			}
		
			if (!apiPendFlag(apiType)) {
				PendApi(apiType);
				apiHandler();
			}
			
			yield return 0;
		}
		
		if (pauseFlag)
			cache.Resume();
	}

	bool apiEndFlag(EnumApiType apiType)
	{
		return arrApiTimes[(int)apiType] == 0;
	}
	
	bool apiPendFlag(EnumApiType apiType)
	{
		return arrApiTimes[(int)apiType] < 0;
	}

	/// <summary>
	/// Opens a state with a try budget without sending, which holds a wait open while a dialog is
	/// up.
	/// </summary>
	void StartApi(EnumApiType apiType, int times = 3)
	{
		arrApiTimes[(int)apiType] = times;
	}

	/// <summary>
	/// Marks a request as in flight by making the count negative.
	/// </summary>
	void PendApi(EnumApiType apiType)
	{
		arrApiTimes[(int)apiType] = -Mathf.Abs(arrApiTimes[(int)apiType]);
	}

	/// <summary>
	/// Does nothing on an ended state, so a late failure cannot reopen it.
	/// </summary>
	void LoopApi(EnumApiType apiType)
	{
		if (apiEndFlag(apiType)) return;
		
		arrApiTimes[(int)apiType] = Mathf.Abs(arrApiTimes[(int)apiType]) - 1;
	}
	
	void EndApi(EnumApiType apiType)
	{
		arrApiTimes[(int)apiType] = 0;
	}
	#endregion

	#region Mission
	/// <summary>
	/// Mission mode is any positive stageId; MissionReset sets 0 and MissionInit sets it from
	/// DataHolder.
	/// </summary>
	bool stageMode {
		get {
			return stageId > 0;
		}
	}
	
	/// <summary>
	/// stageId holds the map in the hundreds and the stage in the last two digits: 305 is map 3,
	/// stage 5.
	/// </summary>
	int mapId {
		get {
			return stageId / 100;
		}
	}
	
	int stageIdx {
		get {
			return stageId % 100;
		}
	}

	/// <summary>
	/// Track per map, repeating every four maps: map 1 uses 0, map 2 uses 5, map 5 uses 0 again.
	/// </summary>
	static readonly int[] missionTrackIds = new int[] {
		0, 5, 3, 2,
	};
	
	private int stageId;
	private bool limitDistanceFlag, limitTimeFlag;
	
	MissionEvalPair[] evalPairs;
	/// <summary>
	/// Returned for any index before mission goals exist, so callers read zeros instead of null.
	/// </summary>
	static readonly MissionEvalPair NULLEvalPair = new MissionEvalPair();
	
	EnumMissionResult missionResult;
	private bool payingFlag;
	private float payedTime;
	
	
	public MissionEvalPair GetMissionEvalPair(int idx)
	{
		return evalPairs == null ? NULLEvalPair : evalPairs[idx];
	}

	/// <summary>
	/// Outside PASS mode it passes -1 to SetTrackIdx and leaves stageId at 0, so the race runs in
	/// score mode. Otherwise it picks the track for the map, then builds the goals from the stage
	/// config.
	/// </summary>
	void MissionInit()
	{
		if (DataHolder.Instance().game_mode != DataHolder.GAME_MODE.PASS) {
			SpawnKit.SpawnTrack.instance.SetTrackIdx(-1);
			return;
		}

		// 必须使用stageId而非stageIdx, 因为一个map下的stage在跨game_type还能进行编码叠加的操作
		stageId = DataHolder.getCurrentMissionId();
		int trackIdx = missionTrackIds[(mapId - 1) % 4];
		SpawnKit.SpawnTrack.instance.SetTrackIdx(trackIdx);
		
		if (evalPairs == null) {
			evalPairs = new MissionEvalPair[4];
			for (int i = 0; i < evalPairs.Length; ++i)
				evalPairs[i] = new MissionEvalPair();
		}
		
		PelreBex.Data.Transfer.StaticMissionItem stageConfig = UnityFrame.Cache.StaticCache.Instance.GetMissionStage(stageId);
		limitOilFlag = stageConfig.LimitOil > 0;
		
		MissionEvalPair pair = null;
		int f = 1;
		foreach (var spec in stageConfig.EvalList) // 组装副本关卡要求
		{
			f = 1;
			if (spec.EvalType == (int)EnumMissionCond.Distance) {
				pair = evalPairs[EnumEvalTypeIdx.Distance];
				f = 1000;
				limitDistanceFlag = true;
			}
			else if (spec.EvalType == (int)EnumMissionCond.Time) {
				pair = evalPairs[EnumEvalTypeIdx.Time];
				limitTimeFlag = true;
			}
			else {
				if (spec.EvalType == (int)EnumMissionCond.Rank)
					pair = evalPairs[EnumEvalTypeIdx.Score];
				else pair = evalPairs[EnumEvalTypeIdx.Items];
				// The goal type is formatted with two digits, so type 3 invokes Eval03, which
				// hooks the matching event.
				Invoke("Eval" + spec.EvalType.ToString("00"), 0);
			}
			
			// Distance targets are scaled by 1000 to compare with showDistance: a target of 5
			// becomes 5000.
			pair.maxValue = spec.EvalValue * f;
			pair.EvalType = spec.EvalType;
			pair.curValue = 0;
			pair.cdValue = pair.maxValue;
			pair.countDownFlag = spec.CountDownFlag > 0;
		}

		// 检查颠倒类型的条件要求
		foreach (var eval in evalPairs) {
			if (eval.EvalType <= 0)
				continue;
			
			PelreBex.Data.Transfer.StaticMissionEvalTypeItem evalConfig = UnityFrame.Cache.StaticCache.Instance.GetMissionEval(eval.EvalType);
			if (evalConfig == null)
				continue;
			
			eval.revertFlag = evalConfig.RevertFlag > 0;
		}
	}

	/// <summary>
	/// Puts every mission field back to score-mode defaults before the next MissionInit.
	/// </summary>
	void MissionReset()
	{
		stageId = 0;
		limitDistanceFlag = false;
		limitTimeFlag = false;
		limitOilFlag = true;
		deferTimes = 1;
		
		if (evalPairs != null) {
			for (int i = 0; i < evalPairs.Length; ++i)
				evalPairs[i].Reset();
		}
	}

	/// <summary>
	/// Mission loop. Once a result is set, each pass goes to the race-end report. Oil charges and
	/// the distance goal update at each costOilDistance step. With a time limit, elapsed time is
	/// buffered and added every missionUpdateDueTime seconds, and an expired limit gets one offer
	/// of more time before the result is settled.
	/// </summary>
	IEnumerator MissionUpdateDistance()
	{
		AddSpeedLerp(cache.nowSpeed, carMaxSpeed, carAccSpeed);
		AnimSpeedUp();
		
		bool costDistance = false, costTime = false;
		float bufferTime = 0;
		
		while (true) {
			if (cache.gamePause) {
				yield return 0;
				continue;
			}
			
			if (missionResult != EnumMissionResult.None) {
				yield return StartCoroutine(MissionWaitRaceEndApi());
				continue;
			}
			
			if (cache.oilRate <= 0)
				OnOilZeroEvent(this, null);
			
			if (cache.oilRate <= 0)
				yield return StartCoroutine(MissionWaitRaceRefuelApi());
			else {
				costDistance = showDistance >= nextOilDistance;
				// Time-limited stages enter the update branch every frame.
				costTime = limitTimeFlag;

				if (!costDistance && !costTime)
					yield return 0;
				else {
					if (costDistance) {
						// cost oil
						nextOilDistance += config.costOilDistance;
						AddScore(config.scorePerOil * (1 + cache.showSpeed * config.scoreSpeedBuff));
						if (limitOilFlag)
							AddOilRate(costOilStep);
						
						if (limitDistanceFlag) {
							evalPairs[EnumEvalTypeIdx.Distance].curValue = showDistance;
							MissionCheckResult(EnumEvalTypeIdx.Distance, true);
						}
					}
					
					if (costTime) {
						bufferTime += Time.deltaTime;
						if (bufferTime >= config.missionUpdateDueTime) {
							// With missionUpdateDueTime 1 and a 60 s limit, curValue rises by
							// about 1 per second and cdValue holds the seconds left.
							evalPairs[EnumEvalTypeIdx.Time].AddCurValue(bufferTime, true, true);
							bufferTime = 0;
							
							if (deferTimes > 0 && evalPairs[EnumEvalTypeIdx.Time].FailFlag()) {
								deferTimes--;
								
								cache.Pause();
								yield return StartCoroutine(MissionWaitDeferApi());
								cache.Resume();
							}
							else MissionCheckResult(EnumEvalTypeIdx.Time, true);
						}
					}

					yield return 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Mission version of WaitRaceRefuelApi; it waits on MissionEnd instead of RaceEnd.
	/// </summary>
	IEnumerator MissionWaitRaceRefuelApi()
	{
		if (cache.oilRate <= 0) {
			StartApi(EnumApiType.RaceRefuel);
			string msg = string.Format(Strings.TXT_OilRate_Zero, config.oilCostDiamond, config.oilDiamondAdd);
			Components.Confirm.Show(uiRoot, msg, DoRefuel, MissionDoIgnoreRefuel, true, "UI", "立即补充", "结算奖励", false);
			
			while (!apiEndFlag(EnumApiType.RaceRefuel) || !apiEndFlag(EnumApiType.MissionEnd))
				yield return 0;
			
			float delay = 0.5f;
			while (delay > 0) {
				delay -= Time.deltaTime;
				yield return 0;
			}
		}
		
		yield return 0;
	}

	/// <summary>
	/// Settles the result with haltFlag, so any unmet normal goal counts as a failure, then reports
	/// the end.
	/// </summary>
	void MissionDoIgnoreRefuel()
	{
		StartApi(EnumApiType.MissionEnd);
		EndApi(EnumApiType.RaceRefuel);
		
		MissionCheckResult(-1, true);
		
		StartCoroutine(MissionWaitRaceEndApi());
	}
	
	/// <summary>
	/// Holds MissionDefer open while the time-extension dialog is shown, then waits half a second.
	/// </summary>
	IEnumerator MissionWaitDeferApi()
	{
		StartApi(EnumApiType.MissionDefer);
		string msg = string.Format(Strings.TXT_MissionTime_Zero, config.missionTimeCostDiamond, config.missionTimeDimandAdd);
		Components.Confirm.Show(uiRoot, msg, MissionDoDefer, MissionIgnoreDefer, true, "UI", "加时", "取消", false);
		
		while (!apiEndFlag(EnumApiType.MissionDefer))
			yield return 0;
		
		float delay = 0.5f;
		while (delay > 0) {
			delay -= Time.deltaTime;
			yield return 0;
		}
	}
	
	void MissionDoDefer()
	{
		StartApi(EnumApiType.MissionDefer, () => UnityFrame.HttpClient.TALLELIO.RBHttpFacade.MissionDefer(this, MissionOnDefer, raceId), false, 1, 10);
	}
	
	/// <summary>
	/// Settles the result now; the loop's next pass then reports the end.
	/// </summary>
	void MissionIgnoreDefer()
	{
		MissionCheckResult(-1, true);
		
		EndApi(EnumApiType.MissionDefer);
	}
	
	/// <summary>
	/// AddMaxValue adds the bought seconds to the limit and restarts the countdown from them.
	/// </summary>
	void MissionOnDefer(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTOAssetList> dto)
	{
		EnumApiType apiType = EnumApiType.MissionDefer;
		
		if (dto.MsgCode != 0) {
			ShowError(dto, apiType);
			return;
		}
		
		DataHolder.UpdateAsset(dto.Data.AssetList);
		
		evalPairs[EnumEvalTypeIdx.Time].AddMaxValue(config.missionTimeDimandAdd);
		
		PlayAudio(EnumAudioType.prop, true);
		EndApi(apiType);
	}

	/// <summary>
	/// Returns the stored result once set. With evalIdx that goal is checked first: a revert goal
	/// at target fails, a normal goal below target gives None. Then every other configured goal: a
	/// revert goal at target fails; a normal, non-countdown goal below target gives None, or Fail
	/// with haltFlag. Otherwise Succ. Example: distance 5000 of 5000 and items 7 of 10 give None,
	/// or Fail with haltFlag.
	/// </summary>
	EnumMissionResult MissionCheckResult(int evalIdx = -1, bool haltFlag = false)
	{
		if (missionResult != EnumMissionResult.None)
			return missionResult;
		
		MissionEvalPair eval = null;
		if (evalIdx >= 0) {
			eval = evalPairs[evalIdx];
			if (eval.revertFlag && eval.curValue >= eval.maxValue)
				return missionResult = EnumMissionResult.Fail;
			if (!eval.revertFlag && eval.curValue < eval.maxValue)
				return missionResult = EnumMissionResult.None;
			
		}
		
		int i;
		for (i = 0; i < evalPairs.Length; ++i) {
			if (i == evalIdx)
				continue;
			
			eval = evalPairs[i];
			if (eval.EvalType <= 0)
				continue;
			
			if (eval.revertFlag && eval.curValue >= eval.maxValue)
				return missionResult = EnumMissionResult.Fail;
			
			if (!eval.revertFlag && !eval.countDownFlag && eval.curValue < eval.maxValue)
				return missionResult = haltFlag ? EnumMissionResult.Fail : EnumMissionResult.None;
		}
		
		return missionResult = EnumMissionResult.Succ;
	}
	
	/// <summary>
	/// Builds type:cur/max per configured goal with a trailing comma, e.g. 1:5000/5000,3:7/10,
	/// </summary>
	string MissionGetEvalMap()
	{
		if (evalPairs == null)
			return string.Empty;

		MissionEvalPair eval = null;
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < evalPairs.Length; ++i) {
			eval = evalPairs[i];
			if (eval.EvalType <= 0)
				continue;
			
			sb.AppendFormat("{0}:{1}/{2},", eval.EvalType, eval.curValue, eval.maxValue);
		}

		string res = sb.ToString();
		sb.Remove(0, sb.Length);
		
		return res;
	}
	
	void MissionOnContinue()
	{
		SoundManager2.instance.MuteBGM (false);
		SoundManager2.instance.MuteSND (false);
		Application.LoadLevel(EnumScene.Mission.ToString());
	}

	/// <summary>
	/// Pauses, settles prizes and the goal map, and reports the end with three tries and no
	/// timeout.
	/// </summary>
	IEnumerator MissionWaitRaceEndApi()
	{
		cache.Pause();
		
		StartApi(EnumApiType.MissionEnd);

		bool succFlag;
		int coin, diamond;
		MissionCalcPrize(out succFlag, out coin, out diamond);
		string evalMap = MissionGetEvalMap();
		
		StartApi(EnumApiType.MissionEnd, () => UnityFrame.HttpClient.TALLELIO.RBHttpFacade.MissionRaceEnd(this, MissionOnRaceEnd, raceId, stageId, succFlag, evalMap, coin, diamond, string.Empty), true, 3, 0);
		
		while (!apiEndFlag(EnumApiType.MissionEnd))
			yield return 0;
	}
	
	/// <summary>
	/// Applies the hero score bonus to cache.score itself, then coins are score / prizeCoinPerScore
	/// with the coin bonus. Example: 1000 with 0.15 becomes 1150, 1150 / 10 = 115, times 1.1 is
	/// 126.5, which Convert.ToInt32 rounds to 126. Stage prizes are added only on success at the
	/// player's current stage for the map.
	/// </summary>
	void MissionCalcPrize(out bool succFlag, out int coin, out int diamond)
	{
		succFlag = missionResult == EnumMissionResult.Succ;
		
		int score = coin = diamond = 0;
		cache.score = score = Convert.ToInt32(cache.score * (1f + heroScoreBuff));
		coin = Convert.ToInt32(cache.score / config.prizeCoinPerScore);
		coin = Convert.ToInt32(coin * (1f + heroCoinBuff));
		
		if (succFlag && stageIdx == DataHolder.GetMissionIndex(mapId)) {
			PelreBex.Data.Transfer.StaticMissionItem curMission = UnityFrame.Cache.StaticCache.Instance.GetMissionStage(stageId);
			foreach (var prize in curMission.PrizeList) {
				if (prize.PrizeType == (int)PelreBex.Data.EnumAssetType.Coin) {
					cache.coinPrize = coin + prize.PrizeValue;
					coin += prize.PrizeValue;
				}
				else if (prize.PrizeType == (int)PelreBex.Data.EnumAssetType.Diamond) {
					cache.diamondPrize = prize.PrizeValue;
					diamond += prize.PrizeValue;
				}
			}
		}
		else {
			cache.coinPrize = coin;
			cache.diamondPrize = diamond = 0;
		}
	}
	
	/// <summary>
	/// The server's stage id replaces the one set by MissionInit.
	/// </summary>
	void MissionOnRaceStart(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTOMissionRaceStart> dto)
	{
		EnumApiType apiType = EnumApiType.MissionStart;
		
		if (dto.MsgCode != 0) {
			ShowError(dto, apiType, OnRestart);
			return;
		}
		
		raceId = dto.Data.RaceId;
		stageId = dto.Data.StageId;
		
		EndApi(apiType);
	}
	
	/// <summary>
	/// Cancels the waiting coroutine and shows the win or fail screen; both continue to the mission
	/// scene.
	/// </summary>
	void MissionOnRaceEnd(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTOMissionRaceEnd> dto)
	{
		if (!MissionOnRaceEndCore(dto, null))
			return;
		
		CancelApi(EnumApiType.MissionEnd);
		
		PlayAudio(EnumAudioType.end, false);
		if (missionResult == EnumMissionResult.Succ)
			GameUIController.Static.ShowMissionWin(MissionOnContinue);
		else GameUIController.Static.ShowMissionFail(MissionOnContinue, null);
	}
	
	void MissionOnRaceBack(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTOMissionRaceEnd> dto)
	{
		if (!MissionOnRaceEndCore(dto, null))
			return;
		
		EndApi(EnumApiType.MissionEnd);
	}

	/// <summary>
	/// The server's current stage becomes stageId, and mapId is then taken from it.
	/// </summary>
	bool MissionOnRaceEndCore(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTOMissionRaceEnd> dto, Action haltHandler = null)
	{
		EnumApiType apiType = EnumApiType.MissionEnd;
		if (dto.MsgCode != 0) {
			ShowError(dto, apiType, haltHandler);
			return false;
		}
		
		DataHolder.UpdateAsset(dto.Data.AssetList);
		DataHolder.UpdateCarItem(dto.Data.CarInfo);
		DataHolder.SetMissionInfo(dto.Data.RoleInfo);
		stageId = dto.Data.RoleInfo.DoingStageId;
		DataHolder.SetCurrentMissionId(stageId);
		DataHolder.SetMissionMapId(mapId);
		
		return true;
	}
	#endregion

	#region Gas Buy
	/// <summary>
	/// Enough diamonds opens the diamond purchase; otherwise a cash purchase of the diamond ware.
	/// </summary>
	void StartGasBuy()
	{
		if (DataHolder.GetDiamond() < config.gasCostDiamond)
			StartCoroutine(GasCachWait());
		else StartCoroutine(GasDiamondWait());
	}
	
	/// <summary>
	/// Keeps the game paused while GasDiamond is open; GasDiamondOk, GasDiamondCancel and
	/// GasDiamondBack end it. One extra frame and half a second pass before resuming.
	/// </summary>
	IEnumerator GasDiamondWait()
	{
		cache.Pause();
		
		StartApi(EnumApiType.GasDiamond);
		string msg = string.Format(Strings.TXT_GasRate_Diamond, config.gasCostDiamond);
		Components.Confirm.Show(uiRoot, msg, GasDiamondOk, GasDiamondCancel, true, "UI", string.Empty, string.Empty, true);
		
		while (!apiEndFlag(EnumApiType.GasDiamond))
			yield return 0;
		
		yield return 0;
		
		float delay = 0.5f;
		while (delay > 0) {
			delay -= Time.deltaTime;
			yield return 0;
		}
		
		cache.Resume();
	}
	
	/// <summary>
	/// One try with a 10 s timeout.
	/// </summary>
	void GasDiamondOk()
	{
		StartApi(EnumApiType.GasDiamond, () => UnityFrame.HttpClient.TALLELIO.RBHttpFacade.RaceAddGas(this, GasDiamondBack, raceId), false, 1, 10);
	}
	
	void GasDiamondCancel()
	{
		EndApi(EnumApiType.GasDiamond);
	}
	
	void GasDiamondBack(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTOAssetList> dto)
	{
		EnumApiType apiType = EnumApiType.GasDiamond;
		
		if (dto.MsgCode != 0) {
			ShowError(dto, apiType);
			return;
		}
		
		DataHolder.UpdateAsset(dto.Data.AssetList);
		
		UseGas(true, false);
		
		EndApi(EnumApiType.GasDiamond);
	}
	
	/// <summary>
	/// The price and name shown come from the first asset of the SDK diamond ware.
	/// </summary>
	IEnumerator GasCachWait()
	{
		cache.Pause();
		
		StartApi(EnumApiType.GasDiamond);

		PelreBex.Data.Transfer.StaticWareItem wareItem = UnityFrame.Cache.StaticCache.Instance.getShopWare(DataHolder.Instance().SDKDiamondWareNo);
		string wareName = wareItem.WareName;
		int costValue = wareItem.AssetList[0].Value;
		string msg = string.Format(Strings.TXT_GasRate_Cash, costValue, wareName);
		Components.Confirm.Show(uiRoot, msg, GasCashOk, GasCashCancel, true, "UI", string.Empty, string.Empty, true);
		
		while (!apiEndFlag(EnumApiType.GasDiamond))
			yield return 0;
		
		yield return 0;
		
		float delay = 0.5f;
		while (delay > 0) {
			delay -= Time.deltaTime;
			yield return 0;
		}
		
		cache.Resume();
	}
	
	/// <summary>
	/// Creates the bill without StartApi; GasCashBack continues with payment or cancels.
	/// </summary>
	void GasCashOk()
	{
		UnityFrame.HttpClient.TALLELIO.RBHttpFacade.ShopNewBill(this, GasCashBack, DataHolder.Instance().SDKDiamondWareNo);
	}
	
	void GasCashCancel()
	{
		EndApi(EnumApiType.GasDiamond);
	}
	
	void GasCashBack(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTOPayStart> dto)
	{
		Components.Loading.Hide();
		
		if (dto.MsgCode != 0) {
			Components.Alert.Show(gameObject.transform.parent, UnityFrame.Cache.StaticCache.Instance.GetMessageText(dto), GasCashCancel, "UI", Components.Alert.TYPE.WARN);
			return;
		}
		
		StartCoroutine(StartPay(dto.Data.BillId));
	}
	
	/// <summary>
	/// Closes the dialog, waits two frames, then calls the Android pay bridge with the bill; the
	/// bridge gets the class name and PostPay as the callback.
	/// </summary>
	IEnumerator StartPay(string billId)
	{
		Components.Confirm.Close();
		yield return 0;
		yield return 0;
		
		string sdkError = string.Empty;
		string url = UnityFrame.Cache.GlobalCache.Instance.Session.OpenApiUrl;
		string extend = UnityFrame.Cache.GlobalCache.Instance.Session.rid.ToString("N");
		UnityFrame.AndroidApi.DorviNixApi.Pay(out sdkError, DataHolder.Instance().SDKDiamondWareIdx, billId, url, extend, "PlayerController", "PostPay");
		if (!string.IsNullOrEmpty(sdkError)) {
			Components.Alert.Show(gameObject.transform.parent, sdkError, GasCashCancel, "UI", Components.Alert.TYPE.WARN);
		}
		
		// Arms the cancel guard in input_CommandCancel for five seconds.
		payingFlag = true;
		payedTime = Time.realtimeSinceStartup + 5;
	}
	
	/// <summary>
	/// State "0" counts as success: it applies UseGas(true, true), ends GasDiamond and fetches role
	/// info to sync assets. Any other state ends the purchase.
	/// </summary>
	public void PostPay(string state)
	{
		payingFlag = true;
		payedTime = Time.realtimeSinceStartup + 5;
		
		if (state != "0") {
			EndApi(EnumApiType.GasDiamond);
			return;
		}
		
		UseGas(true, true);
		
		EndApi(EnumApiType.GasDiamond);
		UnityFrame.HttpClient.TALLELIO.RBHttpFacade.GetRoleInfo(this, SyncPay);
	}
	
	/// <summary>
	/// Failures leave the local assets as they are.
	/// </summary>
	void SyncPay(PelreBex.Data.Transfer.DTORig<PelreBex.Data.Transfer.DTORoleInfo> dto)
	{
		if (dto.MsgCode != 0)
			return;
		
		DataHolder.UpdateAsset(dto.Data.AssetList);
	}
	#endregion

	#region Misc
	
	/// <summary>
	/// Goal type 3 counts coins by amount; Eval04 counts score, Eval05 crashes and Eval06 fury
	/// hits.
	/// </summary>
	private void Eval03()
	{
		HitCoinEvent -= OnEvalCount;
		HitCoinEvent += OnEvalCount;
	}
	
	private void Eval04()
	{
		AddScoreEvent -= OnScoreCount;
		AddScoreEvent += OnScoreCount;
	}
	
	private void Eval05()
	{
		CrushNpcEvent -= OnEval;
		CrushNpcEvent += OnEval;
	}
	
	private void Eval06()
	{
		FuryNpcEvent -= OnEval;
		FuryNpcEvent += OnEval;
	}
	
	/// <summary>
	/// Also passes 0 and 5 to the track spawner's SetSpecPropId before counting sprint pickups.
	/// </summary>
	private void Eval07()
	{
		SpawnOnTrack.instance.SetSpecPropId(0, 5);
		HitSprintEvent -= OnEval;
		HitSprintEvent += OnEval;
	}
	
	private void Eval08()
	{
		SpawnOnTrack.instance.SetSpecPropId(4, 5);
		HitMagnetEvent -= OnEval;
		HitMagnetEvent += OnEval;
	}
	
	/// <summary>
	/// Checks without haltFlag, so only success or a revert failure can be set here.
	/// </summary>
	void OnScoreCount(object sender, CountEventArgs e)
	{
		evalPairs[EnumEvalTypeIdx.Score].curValue += e.value;
		MissionCheckResult(EnumEvalTypeIdx.Score);
	}
	
	void OnEvalCount(object sender, CountEventArgs e)
	{
		evalPairs[EnumEvalTypeIdx.Items].curValue += e.value;
		MissionCheckResult(EnumEvalTypeIdx.Items);
	}
	
	void OnEval(object sender, EventArgs e)
	{
		evalPairs[EnumEvalTypeIdx.Items].curValue++;
		MissionCheckResult(EnumEvalTypeIdx.Items);
	}
	
	/// <summary>
	/// Pooled items are deactivated; others are detached and moved to (-100, -100, -100).
	/// </summary>
	void HideItem(Transform item)
	{
		var poolItem = item.GetComponent<SpawnKit.PoolItemBase>();
		if (poolItem) {
			poolItem.SetActive(false);
		}
		else {
			item.parent = null;
			item.localPosition = new Vector3(-100, -100, -100);
		}
	}
	#endregion

	#region Asset load
	/// <summary>
	/// Looks up the car placement by its number as a string; returns null when no entry matches.
	/// </summary>
	Transform AddCar(int carNo)
	{
		string key = carNo.ToString();
		foreach (var pair in config.carPlaces)
		{
			if (pair.key != key) continue;
			
			return AddChild(playerTf, "car", key, pair, false);
		}
		
		return null;
	}
	
	/// <summary>
	/// Uses the hero placement and, when present, the per-car local position keyed by car number.
	/// </summary>
	Transform AddHero(int heroNo, int carNo)
	{
		string rawKey = heroNo.ToString();
		string subKey = carNo.ToString();
		
		PlaceObjectPair pair;
		PlacePair subPair = null;
		for (int i = 0; i < config.heroPlaces.Count; ++i) {
			pair = config.heroPlaces[i];
			if (pair.key != rawKey) continue;
			
			for (int j = 0; j < pair.localPosLib.Count; ++j) {
				subPair = pair.localPosLib[j];
				if (subPair.key == subKey)
					break;
				subPair = null;
			}
			
			return AddChild(playerTf, "hero", rawKey, pair, false, subPair);
		}
		
		return null;
	}
	
	void ClearPlayerEffect(EnumEffectType type)
	{
		ClearEffect(playerTf, type);
	}
	
	void ClearWorldEffect(EnumEffectType type)
	{
		ClearEffect(worldTf, type);
	}

	/// <summary>
	/// Effects are found by exact child name, which is the enum name.
	/// </summary>
	void ClearEffect(Transform root, EnumEffectType type)
	{
		Transform child = root.Find(type.ToString());
		if (!child)
			return;
		
		Recycle(child);
	}

	Transform ShowPlayerEffect(EnumEffectType type, float seconds, bool forceFlag)
	{
		string subKey = dtoOnCar.CarNo.ToString();
		return ShowEffect(playerTf, type, subKey, seconds, forceFlag);
	}
	
	/// <summary>
	/// Sets the effect's local rotation to the negative of the camera's angles.
	/// </summary>
	Transform ShowWorldEffect(EnumEffectType type, float seconds, bool forceFlag)
	{
		Transform child = ShowEffect(worldTf, type, string.Empty, seconds, forceFlag);
		child.localEulerAngles = Vector3.zero - worldTf.eulerAngles;
		
		return child;
	}
	
	Transform ShowEffect(Transform root, EnumEffectType type, string subKey, float seconds, bool forceFlag)
	{
		return ShowEffect(root, type.ToString(), subKey, seconds, forceFlag);
	}

	/// <summary>
	/// Finds the placement by type name and an optional position per subKey, such as the car number
	/// for lamps. A positive seconds schedules recycling; 0 keeps the effect until cleared.
	/// </summary>
	Transform ShowEffect(Transform root, string typeStr, string subKey, float seconds, bool forceFlag)
	{
		PlaceObjectPair pair;
		PlacePair subPair = null;
		for (int i = 0; i < config.effectPlaces.Count; ++i)
		{
			pair = config.effectPlaces[i];
			if (pair.key != typeStr) continue;
			
			for (int j = 0; j < pair.localPosLib.Count; ++j) {
				subPair = pair.localPosLib[j];
				if (subPair.key == subKey)
					break;
				subPair = null;
			}

			Transform child = AddChild(root, typeStr, string.Empty, pair, forceFlag, subPair);
			if (child && seconds > 0)
				Recycle(child, seconds);
			
			return child;
		}
		
		return null;
	}
	
	/// <summary>
	/// Only pooled objects are reused in place: repositioned and reactivated. Plain objects return
	/// false.
	/// </summary>
	bool Reload(Transform tf, PlacePair subPair)
	{
		var poolItem = tf.GetComponent<SpawnKit.PoolItemBase>();
		if (!poolItem)
			return false;
		
		if (subPair != null)
			tf.localPosition = subPair.localPos;
		poolItem.SetActive(true);
		
		return true;
	}

	/// <summary>
	/// Pooled objects are deactivated, after seconds when given; plain objects are destroyed.
	/// </summary>
	void Recycle(Transform tf, float seconds = 0)
	{
		var poolItem = tf.GetComponent<SpawnKit.PoolItemBase>();
		if (!poolItem) {
			if (seconds <= 0)
				Destroy(tf.gameObject);
			else Destroy(tf.gameObject, seconds);
		}
		else {
			if (seconds <= 0)
				poolItem.SetActive(false);
			else poolItem.SetActive(false, seconds);
		}
	}
	#endregion
	
	public void StopAudio(EnumAudioType type)
	{
		audioObj.Stop(type.ToString());
	}
	
	public void PlayAudio(EnumAudioType type, bool oneShot, bool loop = false)
	{
		audioObj.Play(type.ToString(), oneShot, null, loop, -1f);
	}
	
	/// <summary>
	/// Stops every running clip, then plays the requested one with the given speed and wrap mode.
	/// </summary>
	void PlayAnim(EnumAnimType type, float speed, WrapMode mode = WrapMode.Default)
	{
		if (!heroAnim) return;
		
		var state = heroAnim[type.ToString()];
		if (!state) return;
		
		heroAnim.Stop();
		
		state.speed = speed;
		state.wrapMode = mode;
		heroAnim.Play(type.ToString());
	}
	
	#region Misc
	/// <summary>
	/// An existing pooled child is reactivated and returned; an existing plain child with the exact
	/// full name is kept unless forceFlag; anything else is recycled and replaced. With a subName
	/// the lookup matches by prefix, so car3 replaces any child named car*. New objects come from
	/// the pool by name or from pair.rawPref at posStart.
	/// </summary>
	Transform AddChild(Transform root, string name, string subName, PlaceObjectPair pair, bool forceFlag, PlacePair subPair = null)
	{
		bool fuzzyFlag = !string.IsNullOrEmpty(subName);
		Transform tf = GetChild(root, name, fuzzyFlag);

		name += subName;
		if (tf) {
			if (Reload(tf, subPair))
				return tf;
			
			if (!forceFlag && tf.name == name)
				return tf;
			
			Recycle(tf);
		}

		GameObject child = null;
		if (pair.poolFlag)
			child = SpawnKit.PoolManager.instance.LoadObject(name);
		else child = Instantiate(pair.rawPref, posStart, Quaternion.identity) as GameObject;
		child.name = name;
		
		tf = child.transform;
		tf.parent = root;
		tf.localPosition = subPair != null ? subPair.localPos : pair.localPos;
		
		if (pair.poolFlag) {
			var poolItem = child.GetComponent<SpawnKit.PoolItemBase>();
			if (poolItem) {
				poolItem.SetActive(true);
			}
		}
		
		return tf;
	}

	/// <summary>
	/// A fuzzy lookup returns the first child whose name starts with name, ignoring case; otherwise
	/// Transform.Find.
	/// </summary>
	Transform GetChild(Transform root, string name, bool fuzzyFlag)
	{
		if (!fuzzyFlag)
			return root.Find(name);
		
		Transform c;
		for (int i = 0; i < root.childCount; ++i)
		{
			c = root.GetChild(i);
			if (c.name.StartsWith(name, StringComparison.InvariantCultureIgnoreCase))
				return c;
		}
		
		return null;
	}
	
	/// <summary>
	/// HP 40 or below gives 50, 41 to 70 gives HP + 10, above 70 gives 100. Example: 55 gives 65.
	/// </summary>
	int GetHPBuffPer(int nowHp)
	{
		if (nowHp <= startLoadingPercent)
			return 50;
		
		if (nowHp <= 70)
			return nowHp + 10;
		
		return 100;
	}
	
	/// <summary>
	/// At or below speedSourceMin it returns speedLogicMin; above, it rises linearly at
	/// speedLogicRate.
	/// </summary>
	float CastLogicSpeed(float val)
	{
		if (val <= config.speedSourceMin)
			return config.speedLogicMin;
		else return config.speedLogicMin + (val - config.speedSourceMin) * config.speedLogicRate;
	}
	
	/// <summary>
	/// Truncates to whole km/h, adds 0.5 and converts to m/s: 180.7 becomes 180.5 / 3.6, about
	/// 50.14, then times speedScale.
	/// </summary>
	float CastKMHSpeed(float kmh)
	{
		return ((int)kmh + 0.5f) / 3.6f * config.speedScale;
	}
	
	float CastMSSpeed(float ms)
	{
		return ms * config.speedScale;
	}

	/// <summary>
	/// Multiplied by distanceScale and 1000 into z units.
	/// </summary>
	float CastDistance(float distance)
	{
		return distance * config.distanceScale * 1000;
	}
	#endregion
}
