/*
 * Drives the race HUD and its pop-up panels. Each frame Update copies PlayerCache's shown values
 * and the PlayerController's distance and mission condition pairs into labels and bars. The
 * game-over and pause panels share one two-button focus model: ShowPanel stores that panel's
 * buttons and handlers and records the frame it opened on. Mouse clicks and the OK and Escape keys
 * both end in HidePanel and then the stored handler. The mission win and fail panels instead pass
 * their handlers to their own UI components.
 */
using UnityEngine;
using System;
using System.Collections;

public class GameUIController : BaseUI {

	public GameObject GameOver;
	public GameObject GamePause;
	public GameObject MissionWin;
	public GameObject MissionFail;

	//结束和暂停面板的按钮
	public GameObject gameOverContinueBtn;
	public GameObject gameOverBackBtn;
	public GameObject pauseContinueBtn;
	public GameObject pauseBackBtn;
	public UILabel gameOverScoreTF;
	public UILabel gameOverCoinTF;

	//加载进度
	public GameObject LoadingPanel;
	public UIProgressBar loadingBar;
	public UILabel loadingTF;

	//倒计时
	public GameObject CountDownPanel;
	public UILabel countDownTF;

	//比赛中的数据
	public UILabel scoreTF;
	public UILabel coinTF;
	public UILabel speedTF;
	public UILabel distanceTF;
	public UIProgressBar oilBar;
	public UIProgressBar gasBar;

	//副本条件
	public MissionConditionTile[] conditionTiles;

	//金币和汽油飞行效果
	public Camera uiCamera;
	public GameObject coinFlyPrefab;
	public GameObject oilFlyPrefab;

	/// <summary>
	/// Set in Awake, so it points at the most recently awakened controller.
	/// </summary>
	public static GameUIController Static = null;

	private Action continueHandler;
	private Action backHandler;
	private GameObject continueBtn;
	private GameObject backBtn;

	/// <summary>
	/// 0 是返回, 1 是继续
	/// </summary>
	private int focusIndex = 1;

	/// <summary>
	/// Starts at -1, which no Time.frameCount equals, so key handling runs normally until a panel
	/// is first shown.
	/// </summary>
	private int showFrame = -1;

	void Awake(){
		Static = this;
		viewId = "GameUIController";
	}

	/// <summary>
	/// OnDisable removes these same four handlers, so each enable leaves exactly one subscription
	/// per button.
	/// </summary>
	void OnEnable(){
		UIEventListener.Get(gameOverContinueBtn).onClick += OnContinueHandle;
		UIEventListener.Get(gameOverBackBtn).onClick += OnBackHandle;
		UIEventListener.Get(pauseContinueBtn).onClick += OnContinueHandle;
		UIEventListener.Get(pauseBackBtn).onClick += OnBackHandle;
	}

	void OnDisable(){
		UIEventListener.Get(gameOverContinueBtn).onClick -= OnContinueHandle;
		UIEventListener.Get(gameOverBackBtn).onClick -= OnBackHandle;
		UIEventListener.Get(pauseContinueBtn).onClick -= OnContinueHandle;
		UIEventListener.Get(pauseBackBtn).onClick -= OnBackHandle;
	}

	/// <summary>
	/// UpdateRaceInfo runs even on the frame a panel opens; only the base key handling is skipped
	/// then.
	/// </summary>
	public override void Update(){
		UpdateRaceInfo();

		//打开面板的那一帧不处理按键
		if (Time.frameCount != showFrame)
			base.Update();
	}

	void UpdateRaceInfo(){
		PlayerCache cache = PlayerCache.instance;
		scoreTF.text = cache.showScore.ToString();
		coinTF.text = cache.showCoin.ToString();
		speedTF.text = (int)cache.showSpeed + "km/h";
		oilBar.value = cache.showOilRate / 100f;
		gasBar.value = cache.showGasRate / 100f;

		PlayerController player = PlayerController.instance;
		// Until the player and its transform exist, the score, coin, speed and bars above still
		// refresh, but distance and conditions do not.
		if (player == null || player.playerTf == null)
			return;
		distanceTF.text = (player.showDistance / 1000f).ToString("0.00") + "km";

		//副本模式下显示条件
		int n = 0;
		// Four condition slots are read, and slots with EvalType <= 0 are empty. Filled slots are
		// packed into tiles from index 0 in slot order, and any beyond the tile count are dropped.
		// For example, slot types (1,0,4,0) with three tiles give tile 0 distance, tile 1 rank and
		// tile 2 hidden.
		for (int i = 0; i < 4; i++) {
			PlayerController.MissionEvalPair pair = player.GetMissionEvalPair(i);
			if (pair.EvalType <= 0 || n >= conditionTiles.Length)
				continue;
			MissionConditionTile tile = conditionTiles[n++];
			tile.gameObject.SetActive(true);
			tile.SetEvalType(pair.EvalType);
			//时间条件显示剩余秒数
			float value = pair.EvalType == (int)EnumMissionCond.Time ? pair.cdValue : pair.curValue;
			tile.UpdateValue(pair.EvalType, value, pair.maxValue);
		}
		// Hides the leftover tiles so that a tile filled on an earlier frame doesn't stay on
		// screen.
		for (; n < conditionTiles.Length; n++) {
			conditionTiles[n].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The panel shows only below 100; for example, 45 sets the bar to 0.45 and the label to "45%".
	/// </summary>
	public void UpdateLoading(int percent){
		LoadingPanel.SetActive(percent < 100);
		loadingBar.value = percent / 100f;
		loadingTF.text = percent + "%";
	}

	/// <summary>
	/// Steps the CountDown once per frame until it reports finished. One lambda hides the panel and
	/// the other writes each count it is given to the label.
	/// </summary>
	public IEnumerator WaitCountDown3(){
		CountDownPanel.SetActive(true);
		CountDown countDown = new CountDown(3, () => {
			CountDownPanel.SetActive(false);
		}, (count) => {
			countDownTF.text = count.ToString();
		});
		while (!countDown.IsFinish()) {
			countDown.Update();
			yield return null;
		}
	}

	public void ShowGameOver(Action onContinue, Action onBack){
		gameOverScoreTF.text = PlayerCache.instance.scorePrize.ToString();
		gameOverCoinTF.text = PlayerCache.instance.coinPrize.ToString();
		ShowPanel(GameOver, gameOverContinueBtn, gameOverBackBtn, onContinue, onBack);
	}

	public void ShowPause(Action onContinue, Action onBack){
		ShowPanel(GamePause, pauseContinueBtn, pauseBackBtn, onContinue, onBack);
	}

	/// <summary>
	/// Each call replaces the stored handlers and buttons, so only the latest panel's actions run.
	/// Focus always starts on continue.
	/// </summary>
	void ShowPanel(GameObject panel, GameObject continueGo, GameObject backGo, Action onContinue, Action onBack){
		continueHandler = onContinue;
		backHandler = onBack;
		continueBtn = continueGo;
		backBtn = backGo;
		showFrame = Time.frameCount;
		panel.SetActive(true);
		focusIndex = 1;
		UpdateFocus();
	}

	/// <summary>
	/// The handlers are set before Init runs; the win panel gets no back handler.
	/// </summary>
	public void ShowMissionWin(Action onContinue){
		MissionWin.SetActive(true);
		MissionWinUI ui = MissionWin.GetComponent<MissionWinUI>();
		ui.ContinueHandler = onContinue;
		ui.Init();
	}

	public void ShowMissionFail(Action onContinue, Action onBack){
		MissionFail.SetActive(true);
		MissionFailUI ui = MissionFail.GetComponent<MissionFailUI>();
		ui.ContinueHandler = onContinue;
		ui.BackHandler = onBack;
		ui.Init();
	}

	public void ShowGetCoinEffect(Vector3 worldPos){
		Fly(coinFlyPrefab, coinTF.transform, worldPos);
	}

	public void ShowGetOilEffect(Vector3 worldPos){
		Fly(oilFlyPrefab, oilBar.transform, worldPos);
	}

	//从世界坐标飞到界面上的目标
	void Fly(GameObject prefab, Transform target, Vector3 worldPos){
		// Projects the world point to the screen with the main camera, then back into the UI
		// camera's world. The z is zeroed so the effect starts on the UI plane.
		Vector3 from = uiCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(worldPos));
		from.z = 0;
		GameObject obj = prefab.Spawn(target.parent);
		obj.GetComponent<CoinFly>().Fly(from, target.localPosition);
	}

	void HidePanel(){
		// Also clears the focus menu's view id, so no view keeps the focus after the panel closes.
		FocusMenu.Hide();
		FocusMenu.Focus_ViewId = string.Empty;
		GameOver.SetActive(false);
		GamePause.SetActive(false);
	}

	void OnContinueHandle(GameObject go){
		HidePanel();
		if (continueHandler != null) {
			continueHandler();
		}
	}

	void OnBackHandle(GameObject go){
		HidePanel();
		if (backHandler != null) {
			backHandler();
		}else{
			SoundManager2.instance.MuteBGM(false);
			SoundManager2.instance.MuteSND(false);
			SceneManager.nextSceneName = EnumScene.Menu.ToString();
			Application.LoadLevel("Loading2");
		}
	}

	void UpdateFocus(){
		if (focusIndex == 0) {
			UpdateFocusPosition(backBtn);
		}else{
			UpdateFocusPosition(continueBtn);
		}
	}

	/// <summary>
	/// There are only two buttons, so left flips the focus between them; right calls this same
	/// handler.
	/// </summary>
	public override void keyLeftHandle(){
		base.keyLeftHandle();
		focusIndex = focusIndex == 0 ? 1 : 0;
		UpdateFocus();
	}

	public override void keyRightHandle(){
		keyLeftHandle();
	}

	/// <summary>
	/// Escape acts as back wherever the focus is.
	/// </summary>
	public override void keyEscapeHandle(){
		OnBackHandle(null);
	}

	public override void keyOkHandle(){
		if (focusIndex == 0) {
			OnBackHandle(null);
		}else{
			OnContinueHandle(null);
		}
	}
}
