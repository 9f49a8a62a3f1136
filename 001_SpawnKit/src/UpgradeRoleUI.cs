/*
 * Upgrade screen for the hero chosen with DataHolder.SetTempHero, so that must be set before Init.
 * RenderHero shows the name, the level and the next level's cost from StaticCache. Whether the
 * cost icon is active doubles as the flag that an upgrade is possible. A successful Grow reply
 * updates DataHolder's assets and hero entry, then the screen re-renders from the returned hero.
 */
using UnityEngine;
using PelreBex.Data;
using PelreBex.Data.Transfer;
using System.Collections.Generic;
using UnityFrame.Cache;
using UnityFrame.HttpClient.TALLELIO;

public class UpgradeRoleUI : BaseUI {

	public UILabel nameTF;

	public UILabel levelTF;

	public UILabel costTF;

	public UISprite costIcon;

	public GameObject upgradeBtn;

	//当前升级的角色
	private DTOHeroItem hero;

	void Awake(){
		viewId = "UpgradeRoleUI";
	}

	void OnEnable(){
		UIEventListener.Get(upgradeBtn).onClick += OnUpgradeBtnHandle;
	}

	void OnDisable(){
		UIEventListener.Get(upgradeBtn).onClick -= OnUpgradeBtnHandle;
	}

	public void Init(){
		hero = DataHolder.GetTempHero();
		RenderHero();
		UpdateFocusMenu();
	}

	public void UpdateFocusMenu(){
		UpdateFocusPosition(upgradeBtn);
	}

	void RenderHero(){
		StaticHeroItem heroData = StaticCache.Instance.getHero(hero.HeroNo);
		nameTF.text = heroData.HeroName;
		levelTF.text = hero.HeroLv.ToString();

		//下一级的价格
		List<StaticAssetItem> cost = StaticCache.Instance.getHeroLevelCost(hero.HeroLv + 1);
		// The cost looked up is for the next level, so HeroLv 5 reads level 6's cost. MAX shows at
		// MaxLv or when no cost row exists.
		if( hero.HeroLv >= heroData.MaxLv || cost == null || cost.Count <= 0 ){
			costTF.text = "MAX";
			costIcon.gameObject.SetActive(false);
			return;
		}

		// Only the first cost asset is shown; a Diamond type picks the diamond sprite, and any
		// other type the money sprite.
		StaticAssetItem csa = cost[0];
		costTF.text = csa.Value.ToString();
		costIcon.gameObject.SetActive(true);
		costIcon.spriteName = csa.AssetType == (int)EnumAssetType.Diamond ? "diamond2" : "money2";
		costIcon.MakePixelPerfect();
	}

	void OnUpgradeBtnHandle(GameObject go=null){
		// A hidden icon means MAX was rendered, so no Grow request is sent.
		if( !costIcon.gameObject.activeSelf )
			return;

		//升级
		Components.Loading.Show(transform.parent);
		RBHttpFacade.Grow(this,GrowResult,EnumRole.HERO,hero.HeroId);
	}

	void GrowResult(DTORig<DTORoleDetail> result){
		Components.Loading.Hide();
		if( Utils.ShowShopError(result,transform.parent,()=>{
			UpdateFocusMenu();
		})){
			return;
		}

		// The first hero in the returned detail is taken as the upgraded one.
		List<DTOHeroItem> userHeroList = result.Data.HeroList;
		if( userHeroList == null || userHeroList.Count <= 0 ){
			return;
		}

		SoundManager2.instance.PlaySound(1);

		DataHolder.UpdateAsset(result.Data.AssetList);
		hero = userHeroList[0];
		DataHolder.UpdateHeroItem(hero);
		RenderHero();
	}

	public override void keyUpHandle ()
	{
		base.keyUpHandle ();

		if( BearUIController.instance.HasTopFocus() ){
			UpdateFocusMenu();
		}else{
			BearUIController.instance.SetTopFocus();
		}
	}

	/// <summary>
	/// Down behaves exactly like up.
	/// </summary>
	public override void keyDownHandle ()
	{
		keyUpHandle();
	}

	public override void keyEscapeHandle ()
	{
		BearUIController.instance.ShowCreateRolePanel();
	}

	public override void keyOkHandle ()
	{
		base.keyOkHandle();
		OnUpgradeBtnHandle();
	}
}
