/*
 * Runs the car garage screen, where the player steps through the static car list, buys cars and
 * upgrades three stats of owned cars. Start loads the static list and selects the player's current
 * car, and ChangeCar then redraws the model, rank, buy panel and stat bars through checkIfHasCar
 * and RenderCarProperty. Buying and upgrading go through RBHttpFacade calls whose callbacks store
 * the returned car and assets in DataHolder and then redraw. Arrow keys and buttons share carIndex
 * and rowIndex: left/right change the car, up/down pick the stat row, and OK either buys or
 * upgrades depending on which panel is active.
 */
using UnityEngine;
using System.Collections;
using PelreBex.Data.Transfer;
using PelreBex.Data;
using UnityFrame.Cache;
using System.Collections.Generic;
using UnityFrame.HttpClient.TALLELIO;
using System.Linq;

public class CreateCarUI : BaseUI {

	public UILabel skillDesc;

	public UILabel levelTF;

	public UILabel carNameTF;

	public GameObject BuyPanel;

	public UILabel buyPrice;

	public UILabel costTF;

	public UISprite buyBtn;

	public GameObject PropertyPanel;

	public GameObject accelerationBtn;

	public UIProgressBar accelerationBar;

	public UILabel accelerationFromTF;

	public UILabel accelerationToTF;

	public UILabel accelerationPriceValue;

	public UISprite accelerationPriceType;

	public UILabel accelerationLv;

	public GameObject accelerationMax;
	

	public GameObject fuelEconomyBtn;

	public UIProgressBar fuelEconomyBar;

	public UILabel fuelEconomyFromTF;

	public UILabel fuelEconomyToTF;

	public UILabel fuelEconomyValue;

	public UISprite fuelEconomyType;

	public UILabel fuelEconomyLv;

	public GameObject fuelEconomyMax;


	public GameObject highSpeedBtn;

	public UIProgressBar highSpeedBar;

	public UILabel highSpeedFromTF;

	public UILabel highSpeedToTF;

	public UILabel highSpeedPriceValue;

	public UISprite highSpeedPriceType;

	public UILabel highSpeedLv;

	public GameObject highSpeedMax;

	public UISprite preBtn;

	public UISprite nextBtn;

	public UISprite starLevelFlag;


	public GameObject[] stars;

	public GameObject LevelUpParticle;

	/// <summary>
	/// Static car definitions from StaticCache. The code treats position i as CarNo i + 1.
	/// </summary>
	private List<StaticCarItem> StaticDataList;

	public GameObject[] CarPrefab;

	/// <summary>
	/// Index of the browsed car in StaticDataList. ChangeCar turns it into currentCarData.
	/// </summary>
	private int colIndex;

	//当前选中的车辆index
	private int carIndex;

	private StaticCarItem currentCarData;

	public string[] starLevels = new string[]{"D", "C", "B", "A", "S"};

	/// <summary>
	/// Focused stat row: 1 = acceleration, 2 = high speed, 3 = fuel economy. The same number is
	/// sent as the upgrade type.
	/// </summary>
	private int rowIndex = 1;

	void Start ()
	{
		System.GC.Collect();
		SceneManager.SetCurrentLoadScene(EnumScene.CreateCar.ToString());

		SoundManager2.instance.PlayBGM(1, true);

		StaticDataList = StaticCache.Instance.Data.CarList;
		// Starts on the player's current car. CarNo 3 gives carIndex 2; with no current car the
		// index stays 0.
		DTOCarItem c = DataHolder.GetUserCurrentCar();
		if( c != null){
			carIndex = c.CarNo - 1;
		}
		rowIndex = 1;
		ChangeCar();
	}

	void Awake ()
	{
		viewId = "CreateCarUI";
	}

	void OnDisable ()
	{
		// Detaches the same handlers OnEnable attaches, so re-enabling the screen does not stack
		// duplicate click callbacks.
		UIEventListener.Get(buyBtn.gameObject).onClick -= OnBuyBtnHandle;
		UIEventListener.Get(preBtn.gameObject).onClick -= OnPreBtnHandle;
		UIEventListener.Get(nextBtn.gameObject).onClick -= OnNextBtnHandle;
	}

	void OnEnable ()
	{
		UIEventListener.Get(buyBtn.gameObject).onClick += OnBuyBtnHandle;
		UIEventListener.Get(preBtn.gameObject).onClick += OnPreBtnHandle;
		UIEventListener.Get(nextBtn.gameObject).onClick += OnNextBtnHandle;


	}

	void OnPreBtnHandle(GameObject go=null){
		// Stops at the first car instead of wrapping, matching the greyed arrow set in ChangeCar.
		if( carIndex <= 0 )
			return;
		carIndex -- ;
		ChangeCar();
	}
	
	void OnNextBtnHandle(GameObject go=null){
		if( carIndex >= StaticDataList.Count - 1 )
			return;
		carIndex ++ ;
		ChangeCar();
	}

	/// <summary>
	/// 购买按钮处理
	/// </summary>
	void OnBuyBtnHandle(GameObject go=null)
	{
		// Finds the first car before the browsed one that the player does not own. For example,
		// browsing index 3 while owning indices 0 and 2 selects index 1.
		StaticCarItem preCarData = null;
		for(int i=0;i<carIndex;i++){
			StaticCarItem csd = StaticDataList[i];
			DTOCarItem dtoCar = DataHolder.getCarByNo(csd.CarNo);
			if( dtoCar == null) {
				preCarData = csd;
				break;
			}
		}

		// Cars must be bought in order, so when an earlier car is unowned the player is asked to
		// buy that one instead. Cancelling only restores focus.
		if( preCarData != null){
			string txt = string.Format(Strings.TXT_PreBuy,preCarData.CarName);
			Components.Confirm.Show(transform.parent,txt,()=>{
				UnLock(preCarData);
			},()=>{
				UpdateFocus();
			});
			return;
		}

		UnLock();
	}

	/// <summary>
	/// Hires the given car, or the browsed car when none is given. Loading stays shown until
	/// HireResult hides it.
	/// </summary>
	void UnLock(StaticCarItem carData = null){

		StaticCarItem newCarData = carData;
		if( newCarData == null){
			newCarData = StaticDataList[carIndex];
		}

		Components.Loading.Show(transform.parent);
		RBHttpFacade.Hire(this,HireResult,EnumRole.CAR,newCarData.CarNo);
	}

	void HireResult(DTORig<DTORoleDetail> result){
		Components.Loading.Hide();
		// When the server reports a shop error, the error dialog is shown and focus is restored on
		// close, and nothing is updated.
		if( Utils.ShowShopError(result,transform.parent,()=>{
			UpdateFocus();
		})){
			return;
		}

		List<DTOCarItem> userCarList = result.Data.CarList;
		if( userCarList == null || userCarList.Count <= 0 ){
			return;
		}

		DataHolder.UpdateAsset(result.Data.AssetList);

		// The first car in the response is taken as the one just bought.
		DTOCarItem newCar = userCarList[0];
		
		DataHolder.UpdateCarItem(newCar);

		StaticCarItem currentCar = StaticDataList[carIndex];

		// The panels are redrawn only if the bought car is the one on screen. After buying an
		// earlier car through the prompt, the browsed car is still unowned and only focus is
		// refreshed.
		if( newCar.CarNo == currentCar.CarNo){
			checkIfHasCar();
			RenderCarProperty();
		}else{
			UpdateFocus();
		}

		StaticCarItem newStaticCar = StaticCache.Instance.getCar(newCar.CarNo);

		if( newStaticCar != null ){
			Components.Alert.Show(transform.parent,"恭喜您，【"+newStaticCar.CarName+"】购买成功",()=>{
				UpdateFocus();
			},"UI",Components.Alert.TYPE.WARN);
		}

	}

	/// <summary>
	/// Shows the buy panel for an unowned car, or the stat panel for an owned one, and resets focus
	/// to the first row.
	/// </summary>
	void checkIfHasCar(){
		DTOCarItem dtoCar = DataHolder.getCarByNo(currentCarData.CarNo);
		if( dtoCar == null ) {
			BuyPanel.SetActive(true);
			PropertyPanel.SetActive(false);
			rowIndex = 1;
			UpdateFocus();
		} else {
			BuyPanel.SetActive(false);
			PropertyPanel.SetActive(true);
			rowIndex = 1;
			UpdateFocus();

			// Browsing to an owned car also makes it the player's active car on the server.
			// SetResult records this in OnCarNo.
			RBHttpFacade.SetCarOn(this,SetResult,dtoCar.CarId);
		}
	}

	/// <summary>
	/// A MsgCode of 0 means success. On any other code the local car data is left unchanged.
	/// </summary>
	void SetResult(DTORig<DTORoleDetail> result){
		int code = result.MsgCode;
		if( code == 0){
			List<DTOCarItem> carList = result.Data.CarList;
			if(carList != null && carList.Count  >0){
				int currentCarNo = carList[0].CarNo;
				DataHolder.GetUserBasicInfo().RoleInfo.OnCarNo = currentCarNo;
				DataHolder.UpdateCarItem(carList[0]);
			}
		}else{
			Debug.Log("SetCar Fail...");
		}
	}

	/// <summary>
	/// Moves the focus marker to the button of the current row. On the buy panel the buy button is
	/// always the target.
	/// </summary>
	void UpdateFocus(bool playSound=true){
		if(PropertyPanel.activeSelf){

			switch(rowIndex){
			case 1:
				UpdateFocusPosition(accelerationBtn);
					break;
			case 2:
					UpdateFocusPosition(highSpeedBtn);
					break;
			case 3:
					UpdateFocusPosition(fuelEconomyBtn);
					break;
			}
		}else{
			UpdateFocusPosition(buyBtn.gameObject);
		}

	}

	public override void keyEscapeHandle ()
	{
		SceneManager.nextSceneName = EnumScene.Menu.ToString();
		// Sets the destination first, then opens the intermediate loading scene, which is expected
		// to read SceneManager.nextSceneName.
		Application.LoadLevel("Loading2");
	}

	IEnumerator EnterMenuScene(){
		AsyncOperation async = Application.LoadLevelAsync( EnumScene.Menu.ToString()) ;
		yield return async;
	}
	// 升级流程
	void Upgrade(int type){
		// A full bar means the stat is at its maximum, so no request is sent. The type numbers
		// match rowIndex.
		if( type == 1 && accelerationBar.value >=1 )
			return;
		if( type == 2 && highSpeedBar.value >=1 )
			return;
		if( type == 3 && fuelEconomyBar.value >=1 )
			return;

		DTOCarItem dtoCar = DataHolder.getCarByNo(currentCarData.CarNo);
		//升级
		Components.Loading.Show(transform.parent);
		RBHttpFacade.Grow(this,GrowResult,EnumRole.CAR,dtoCar.CarId,type);
	}

	void GrowResult(DTORig<DTORoleDetail> result ){
		Components.Loading.Hide();
		if( Utils.ShowShopError(result,transform.parent,()=>{
			UpdateFocus();
		})){
			return;
		}

		List<DTOCarItem> userCarList = result.Data.CarList;
		if( userCarList == null || userCarList.Count <= 0 ){
			return;
		}

		SoundManager2.instance.PlaySound(1);

		LevelUpParticle.SetActive(true);
		
		// Turns the level-up effect off again after one second.
		Invoke("HideLevelUpParticle",1.0f);
		DataHolder.UpdateAsset(result.Data.AssetList);
		DTOCarItem newCar = userCarList[0];
		
		DataHolder.UpdateCarItem(newCar);
		RenderCarProperty();
	}

	void HideLevelUpParticle(){
		LevelUpParticle.SetActive(false);
	}

	void ChangeCar(){
		// Every piece of per-car display on the screen is rebuilt from this entry.
		currentCarData = StaticDataList [carIndex];

		carNameTF.text = currentCarData.CarName;

		skillDesc.text = currentCarData.SkillMemo.Trim();

		string starLevel = currentCarData.Rank.ToUpper();
		starLevelFlag.spriteName = starLevel;
		starLevelFlag.MakePixelPerfect();

		// The rank letter's position in D..S sets how many stars are lit. Rank "B" is index 2, so
		// stars 0 to 2 show; an unknown rank gives -1 and lights none.
		int rankIndex = starLevels.ToList().IndexOf(starLevel);

		for (int i = 0,count = stars.Length ; i < count ; i++){
			if( i <= rankIndex )
				stars[i].SetActive(true);
			else
				stars[i].SetActive(false);
		}

		//将所有车关掉
		for( int i=0;i<= CarPrefab.Length -1 ;i++){
			CarPrefab[i].SetActive(false);
		}

		//CarNo从1开始
		int car = currentCarData.CarNo;

		// CarPrefab must be ordered by CarNo, since CarNo 1 maps to element 0.
		CarPrefab[car -1].SetActive(true);


		checkIfHasCar();

		RenderCarProperty();

		
		// Both arrows are reset to the active sprite first, then the arrow at either end of the
		// list is switched to the greyed sprite.
		preBtn.spriteName = "arrow2";
		nextBtn.spriteName = "arrow2";
		preBtn.MakePixelPerfect();
		nextBtn.MakePixelPerfect();
		if(this.carIndex >= StaticDataList.Count - 1)
		{
			nextBtn.spriteName = "arrow3";
			nextBtn.MakePixelPerfect();
		}
		if(this.carIndex <= 0)
		{
			preBtn.spriteName = "arrow3";
			preBtn.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Fills the three stat rows, upgrade prices, maximum markers and buy price for the browsed
	/// car.
	/// </summary>
	void RenderCarProperty(){

		DTOCarItem dtoCar = DataHolder.getCarByNo(currentCarData.CarNo);

		//没有此车,显示静态数据
		if( dtoCar == null ){
			// For an unowned car the rows show the base value, the value after one upgrade, and
			// level 1.
			accelerationLv.text = "1";
			accelerationFromTF.text = currentCarData.AccSpeedRaw + "m/s";
			accelerationToTF.text = (currentCarData.AccSpeedRaw + currentCarData.AccSpeedPlus) + "m/s";
			accelerationBar.value = currentCarData.AccSpeedRaw/ currentCarData.AccSpeddMax;

			highSpeedFromTF.text = currentCarData.MaxSpeedRaw + "km/h";
			highSpeedToTF.text = (currentCarData.MaxSpeedRaw + currentCarData.MaxSpeedPlus) + "km/h";
			highSpeedBar.value = currentCarData.MaxSpeedRaw / currentCarData.MaxSpeedMax;
			highSpeedLv.text = "1";

			fuelEconomyFromTF.text = currentCarData.MaxDistanceRaw + "km";
			fuelEconomyToTF.text = (currentCarData.MaxDistanceRaw + currentCarData.MaxDistancePlus) + "km";
			fuelEconomyBar.value = currentCarData.MaxDistanceRaw / currentCarData.MaxDistanceMax;
			fuelEconomyLv.text = "1";
		} else{
			// Current value = base + level × step. With base 10, level 2 and step 1.5 the row
			// shows 13 → 14.5 m/s.
			float curAccSpeed = currentCarData.AccSpeedRaw + dtoCar.AccSpeedLv * currentCarData.AccSpeedPlus;
			accelerationFromTF.text = curAccSpeed + "m/s";
			accelerationToTF.text = (curAccSpeed + currentCarData.AccSpeedPlus ) + "m/s";
			accelerationBar.value = curAccSpeed / currentCarData.AccSpeddMax;
			accelerationLv.text = dtoCar.AccSpeedLv.ToString();

			float curMaxSpeed = currentCarData.MaxSpeedRaw + dtoCar.MaxSpeedLv * currentCarData.MaxSpeedPlus;
			highSpeedFromTF.text = curMaxSpeed + "km/h";
			highSpeedToTF.text = (curMaxSpeed + currentCarData.MaxSpeedPlus) + "km/h";
			highSpeedBar.value = curMaxSpeed / currentCarData.MaxSpeedMax;
			highSpeedLv.text = dtoCar.MaxSpeedLv.ToString();


			float curMaxDistance = currentCarData.MaxDistanceRaw + dtoCar.MaxDistanceLv * currentCarData.MaxDistancePlus;
			fuelEconomyFromTF.text = curMaxDistance + "km";
			fuelEconomyToTF.text = (curMaxDistance + currentCarData.MaxDistancePlus) + "km";
			fuelEconomyBar.value = curMaxDistance / currentCarData.MaxDistanceMax;
			fuelEconomyLv.text = dtoCar.MaxDistanceLv.ToString();

			// Prices come from the cost table for the next level, and only the first asset entry
			// is shown.
			List<StaticAssetItem> accelerationCost = StaticCache.Instance.getCarLevelCost(dtoCar.AccSpeedLv + 1);
			List<StaticAssetItem> highSpeedCost = StaticCache.Instance.getCarLevelCost(dtoCar.MaxSpeedLv + 1);
			List<StaticAssetItem> fuelCost = StaticCache.Instance.getCarLevelCost(dtoCar.MaxDistanceLv + 1);

			if( accelerationCost != null && accelerationCost.Count >0 ){
				StaticAssetItem csa = accelerationCost[0];
				accelerationPriceValue.text = csa.Value.ToString() ;
				// A diamond cost uses the diamond button sprite, and any other asset type uses the
				// money sprite.
				accelerationPriceType.spriteName = csa.AssetType == (int)EnumAssetType.Diamond ?  "upgradeDiamondBtn" : "upgradeMoneyBtn";
			}

			if( highSpeedCost != null && highSpeedCost.Count >0 ){
				StaticAssetItem csa = highSpeedCost[0];
				highSpeedPriceValue.text = csa.Value.ToString() ;
				highSpeedPriceType.spriteName = csa.AssetType == (int)EnumAssetType.Diamond ?  "upgradeDiamondBtn" : "upgradeMoneyBtn";

			}

			if( fuelCost != null && fuelCost.Count >0 ){
				StaticAssetItem csa = fuelCost[0];
				fuelEconomyValue.text = csa.Value.ToString() ;
				fuelEconomyType.spriteName = csa.AssetType == (int)EnumAssetType.Diamond ?  "upgradeDiamondBtn" : "upgradeMoneyBtn";
			}

		}

		// Once a bar reaches 1, its maximum marker replaces the upgrade button. Upgrade uses the
		// same test to refuse the request.
		if( accelerationBar.value >= 1 ) {
			accelerationMax.SetActive(true);
			accelerationBtn.SetActive(false);
		}else{
			accelerationMax.SetActive(false);
			accelerationBtn.SetActive(true);
		}

		if( highSpeedBar.value >= 1 ) {
			highSpeedMax.SetActive(true);
			highSpeedBtn.SetActive(false);
		}else{
			highSpeedMax.SetActive(false);
			highSpeedBtn.SetActive(true);
		}

		if( fuelEconomyBar.value >= 1 ) {
			fuelEconomyMax.SetActive(true);
			fuelEconomyBtn.SetActive(false);
		}else{
			fuelEconomyMax.SetActive(false);
			fuelEconomyBtn.SetActive(true);
		}

		// The buy price shown is the car's first unlock asset. The Fund asset type selects a
		// different buy button sprite.
		if( currentCarData.AssetList != null && currentCarData.AssetList.Count >0)
		{
			StaticAssetItem csa = currentCarData.AssetList[0];
			if( csa != null ) {
				string type = Strings.getCostNameByType(csa.AssetType);
				buyPrice.text = "[b]" + string.Format(Strings.TXT_UNLOCK_CAR, csa.Value,type) + "[-]";
				costTF.text = csa.Value.ToString();
				if( csa.AssetType == (int)EnumAssetType.Fund)
				{
					buyBtn.spriteName = "goumai1";
				}else{
					buyBtn.spriteName = "goumai";
				}
				buyBtn.MakePixelPerfect();
			}
		}
	}
	
	public override void keyDownHandle ()
	{
		base.keyDownHandle ();
		// Moves down through rows 1 to 3, wrapping from 3 back to 1.
		rowIndex ++;
		if( rowIndex > 3 )
			rowIndex = 1;

		UpdateFocus();
	}

	public override void keyLeftHandle ()
	{
		base.keyLeftHandle ();
		OnPreBtnHandle();
	}

	public override void keyRightHandle ()
	{
		base.keyRightHandle ();
		OnNextBtnHandle();
	}

	public override void keyUpHandle ()
	{
		base.keyUpHandle ();
		// Moves up through the rows, wrapping from 1 back to 3.
		rowIndex --;
		if( rowIndex < 1 )
			rowIndex = 3;

		UpdateFocus();
	}

	public override void keyOkHandle ()
	{
		base.keyOkHandle ();
		// OK buys the car while the buy panel is showing, otherwise it upgrades the stat in the
		// focused row.
		if(BuyPanel.activeSelf){
			OnBuyBtnHandle();
		}else{
			Upgrade(rowIndex);
		}
	}
}
