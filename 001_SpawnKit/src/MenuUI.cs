/*
 * Drives the main menu, which has five buttons reachable by mouse or keys. Clicks are wired in
 * OnEnable and removed in OnDisable. rowIndex tracks keyboard focus over Menu_Objs, and moving
 * past either end hands focus to the top bar. The OK key dispatches on rowIndex to the same
 * handlers the buttons use. Escape asks for confirmation before quitting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelreBex.Data.Transfer;
using UnityFrame.HttpClient.TALLELIO;

public class MenuUI :BaseUI{
	public GameObject selectButton;
	public GameObject upgradeCarButton;
	public GameObject matchButton;
	public GameObject passButton;
	public GameObject mallButton;
	/// <summary>
	/// Order matters: keyOkHandle maps rows 0–4 to match, pass, role, upgrade and mall.
	/// </summary>
	public GameObject[] Menu_Objs;
	
	/// <summary>
	/// Keyboard row; it is left at -1 or Menu_Objs.Length after focus passes to the top bar.
	/// </summary>
	private int rowIndex;

	public void Init()
	{
		UpdateFocusMenu();
	}

	private void Awake(){
		viewId = "MenuUI";
	}

	private void buyRepairResult()
	{
		UpdateFocusMenu();
	}

	/// <summary>
	/// Removing here and adding in OnEnable keeps each button to a single subscription across
	/// disable/enable cycles.
	/// </summary>
	private void OnDisable()
	{
		UIEventListener.Get(selectButton).onClick -= createOrSelectRoleHandle;
		UIEventListener.Get(upgradeCarButton).onClick -= upgradeCarHandle;
		UIEventListener.Get(passButton).onClick -= passGameHandle;
		UIEventListener.Get(matchButton).onClick -= matchButtonHandle;
		UIEventListener.Get(mallButton).onClick -= mallButtonHandle;
	}
	
	private void OnEnable()
	{
		UIEventListener.Get(selectButton).onClick += createOrSelectRoleHandle;
		UIEventListener.Get(upgradeCarButton).onClick += upgradeCarHandle;
		UIEventListener.Get(passButton).onClick += passGameHandle;
		UIEventListener.Get(matchButton).onClick += matchButtonHandle;
		UIEventListener.Get(mallButton).onClick += mallButtonHandle;
	}
	
	private void UpdateFocusMenu()
	{
		rowIndex = 0;
		UpdateFocusPosition(Menu_Objs[rowIndex]);
	}

	// 商城
	private void mallButtonHandle(GameObject go = null){
		BearUIController.instance.ShowMallPanel();
	}

	private void createOrSelectRoleHandle(GameObject go = null)
	{
		BearUIController.instance.ShowCreateRolePanel();
	}
	
	private void upgradeCarHandle(GameObject go = null)
	{
		// The target scene name is set first, then the intermediate "Loading2" scene is loaded.
		SceneManager.nextSceneName = EnumScene.CreateCar.ToString();
		Application.LoadLevel ("Loading2");
	}
	
	private IEnumerator EnterCreateCarScene() {
		AsyncOperation async = Application.LoadLevelAsync(EnumScene.CreateCar.ToString());
		yield return async;
	}

	private void enterGame(DataHolder.GAME_MODE mode) {
		// The mode is stored before any panel opens; MATCH shows the start panel and every other
		// mode shows the map panel.
		DataHolder.Instance().game_mode = mode;
		if (mode == DataHolder.GAME_MODE.MATCH) {
			BearUIController.instance.ShowStartPanel();
		} else {
			BearUIController.instance.ShowMapPanel();
		}
	}
	
	private void passGameHandle(GameObject go = null)
	{
		enterGame(DataHolder.GAME_MODE.PASS);
	}

	private void matchButtonHandle(GameObject go = null)
	{
		enterGame(DataHolder.GAME_MODE.MATCH);
	}

	public override void keyUpHandle()
	{
		base.keyUpHandle();
		if (BearUIController.instance.HasTopFocus()) {
			// Up from the top bar wraps to the last row, e.g. index 4 for five items.
			rowIndex = Menu_Objs.Length - 1;
			UpdateFocusPosition(Menu_Objs[rowIndex]);
		} else{
			rowIndex -= 1;
			// Moving above row 0 hands focus to the top bar; the next keyDown from there resets
			// rowIndex to 0.
			if (rowIndex < 0) {
				BearUIController.instance.SetTopFocus();
			} else{
				UpdateFocusPosition(Menu_Objs[rowIndex]);
			}
		}
	}
	
	public override void keyDownHandle()
	{
		base.keyDownHandle();
		if (BearUIController.instance.HasTopFocus()) {
			rowIndex = 0;
			UpdateFocusPosition(Menu_Objs[rowIndex]);
		} else{
			rowIndex += 1;
			// Moving past the last row likewise hands focus to the top bar.
			if (rowIndex >= Menu_Objs.Length) {
				BearUIController.instance.SetTopFocus();
			} else{
				UpdateFocusPosition(Menu_Objs[rowIndex]);
			}
		}
	}

	public override void keyEscapeHandle ()
	{
		base.keyEscapeHandle ();
		// Accepting the prompt quits; cancelling resets focus to row 0.
		Components.Confirm.Show(transform.parent, Strings.TXT_QUIT_TIP,
                                                                  QuitGame,
		                                                          delegate() {
			UpdateFocusMenu();
		}, true, "UI");
	}
	
	private void QuitGame()
	{
		Utils.QuitGame();
	}
	
	public override void keyOkHandle()
	{
		switch (rowIndex) {
			case 0:		// 挑战比赛
				matchButtonHandle();
				break;
			case 1:		// 通关模式
				passGameHandle();
				break;
			case 2:		// 角色选择
				createOrSelectRoleHandle();
				break;
			case 3:		// 升级改造
				upgradeCarHandle();
				break;
			case 4:		// 商城
				mallButtonHandle();
				break;
			// Rows outside 0–4, such as -1 left after moving to the top bar, do nothing.
			default:
				break;
		}
	}
}
