/*
 * Shows a row of chapter tiles and lets the player pick one by click or by keys. Start gives each
 * tile its array index and a click handler. Init resets focus to the first tile and refreshes
 * every tile's status from the cached mission info, fetching it from the server first when nothing
 * is cached. Choosing a locked tile asks the server to open that chapter and, on success,
 * re-caches the info and redraws the tiles. Choosing an unlocked tile stores its one-based map id
 * and loads the mission scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelreBex.Data.Transfer;
using UnityFrame.HttpClient.TALLELIO;

public class MapUI : BaseUI {

	public GameObject[] MAP_TILES;

	/// <summary>
	/// Zero-based position of the focused tile, shared by the click handlers, the arrow keys and
	/// the open-stage callback.
	/// </summary>
	private int focusIndex;
	private int focusTotal;

	private DTOMissionRoleItem MissionInfo;


	private void Start () {
		focusIndex = 0;
		// Last valid index, used as the upper clamp in keyRightHandle; five tiles give 4.
		focusTotal = MAP_TILES.Length - 1;
		int size = MAP_TILES.Length;
		for (int i = 0; i < size; i ++) {
			GameObject map_tile = MAP_TILES[i];
			MapTile tile = map_tile.GetComponent<MapTile>();
			tile.SetIndex(i);
			// The handler receives only the GameObject, so the index set just above is how it
			// finds the tile's position.
			UIEventListener.Get(map_tile).onClick += OnClickMapTile;
		}
	}

	private void Awake(){
		viewId = "MapUI";
	}

	private void OnClickMapTile(GameObject go) {
		MapTile tile = go.GetComponent<MapTile>();
		// Kept so the error callback in MissionOpenStageResult can re-select this same tile.
		focusIndex = tile.GetIndex();
		if (tile.IsLock()) {	// 点击锁住的章节
			Components.Loading.Show(transform.parent, "UI");
			// Chapter ids sent to the server are one-based: tile 0 requests chapter 1.
			RBHttpFacade.MissionOpenStage(this, MissionOpenStageResult, focusIndex + 1);
		} else {
			DataHolder.SetMissionMapId(focusIndex + 1);
			StartCoroutine (EnterMissionScene());
		}
	}

	/// <summary>
	/// Keyboard path: takes the index directly and routes through the "Loading2" scene after
	/// setting nextSceneName.
	/// </summary>
	private void OnClickMapTile(int index) {
		MapTile tile = MAP_TILES[index].GetComponent<MapTile>();
		if (tile.IsLock()) {	// 点击锁住的章节
			Components.Loading.Show(transform.parent, "UI");
			RBHttpFacade.MissionOpenStage(this, MissionOpenStageResult, index + 1);
		} else {
			DataHolder.SetMissionMapId(index + 1);
			SceneManager.nextSceneName = EnumScene.Mission.ToString();
			Application.LoadLevel ("Loading2");
		}
	}

	public void Init()
	{
		InitFocusMenu();
		UpdateMapStatus();
	}

	private void UpdateMapStatus()
	{
		MissionInfo = DataHolder.GetMissionInfo();
		if (MissionInfo == null) {
			Components.Loading.Show(transform.parent, "UI");
			// After the response is cached, MissionGetRoleResult calls this method again, which
			// then takes the else branch.
			RBHttpFacade.MissionGetRole(this, MissionGetRoleResult);
		}
		else {
			foreach (GameObject map_tile in MAP_TILES) {
				// Every tile is first reset to -1, so any tile not named in OpenStageList keeps
				// that status.
				map_tile.GetComponent<MapTile>().UpdateStatus(-1);
			}
			List<int> stageList = MissionInfo.OpenStageList;
			int size = stageList.Count;
			for (int i = 0; i < size; i ++) {
				int stage = stageList[i];
				// Each stage is encoded as chapter * 100 + stage, e.g. 305 gives chapter 3 and
				// stage 5, so MAP_TILES[2].UpdateStatus(5).
				int chapter = stage / 100;
				int chapter_stage = stage % 100;
				MAP_TILES[chapter - 1].GetComponent<MapTile>().UpdateStatus(chapter_stage);
			}
		}
	}

	private void MissionGetRoleResult(PelreBex.Data.Transfer.DTORig<DTOMissionRole> Result)
	{
		Components.Loading.Hide();
		int code = Result.MsgCode;
		// A code of 0 means success; any other code shows an alert and resets focus to the first
		// tile when it is dismissed.
		if (code == 0) {
			DTOMissionRole dto = Result.Data;
			DataHolder.SetMissionInfo(dto.RoleInfo);
			UpdateMapStatus();
		} else{
			Components.Alert.Show(transform.parent, UnityFrame.Cache.StaticCache.Instance.GetMessageText(Result), delegate() {
				InitFocusMenu();
			}, "UI", Components.Alert.TYPE.WARN);
		}
	}

	private void InitFocusMenu()
	{
		focusIndex = 0;
		UpdateFocusPosition(MAP_TILES[focusIndex]);
	}
	
	protected override void UpdateFocusPosition(GameObject MenuObj, string LayerName = "UI")
	{
		base.UpdateFocusPosition (MenuObj, LayerName);
		int size = MAP_TILES.Length;
		// Exactly one tile, the one at focusIndex, is marked selected.
		for (int i = 0; i < size; i ++) {
			if (i == focusIndex) {
				MAP_TILES[i].GetComponent<MapTile>().Select(true);
			} else{
				MAP_TILES[i].GetComponent<MapTile>().Select(false);
			}
		}
	}
	
	public override void keyUpHandle ()
	{
		base.keyUpHandle ();
		// Up and Down both toggle focus: from the top bar back to the first tile, otherwise from
		// the tiles to the top bar.
		if (BearUIController.instance.HasTopFocus()) {
			InitFocusMenu();
		} else{
			BearUIController.instance.SetTopFocus();
		}
	}
	
	public override void keyEscapeHandle ()
	{
		base.keyEscapeHandle ();
		BearUIController.instance.ShowMenuPanel();
	}
	
	public override void keyDownHandle ()
	{
		keyUpHandle();
	}
	
	public override void keyLeftHandle ()
	{
		base.keyLeftHandle ();
		focusIndex -= 1;
		// Clamped at 0 so the index never goes below the first tile.
		focusIndex = Mathf.Max(0, focusIndex);
		UpdateFocusPosition(MAP_TILES[focusIndex]);
	}
	
	public override void keyRightHandle()
	{
		base.keyRightHandle ();
		focusIndex += 1;
		focusIndex = Mathf.Min(focusTotal, focusIndex);
		UpdateFocusPosition(MAP_TILES[focusIndex]);
	}
	
	public override void keyOkHandle()
	{
		base.keyOkHandle();
		OnClickMapTile(focusIndex);
	}

	// 回调处理
	private void MissionOpenStageResult(PelreBex.Data.Transfer.DTORig<DTOMissionRole> Result)
	{
		Components.Loading.Hide();
		// When ShowShopError returns true the response is not applied, and its callback re-selects
		// the tile at focusIndex.
		if (Utils.ShowShopError(Result, transform.parent, delegate() {
			UpdateFocusPosition(MAP_TILES[focusIndex]);
		})){
			return;
		}
		DTOMissionRole dto = Result.Data;
		DataHolder.SetMissionInfo(dto.RoleInfo);
		// The response also carries an asset list, which is stored alongside the role info.
		DataHolder.UpdateAsset(dto.AssetList);
		UpdateMapStatus();
	}

	private IEnumerator EnterMissionScene() {
		yield return Application.LoadLevelAsync(EnumScene.Mission.ToString());
	}
}
