/*
 * Shows one hero as a selectable tile: name, icon, 3D model, level, and either an owned state or a
 * purchase price. SetData binds the static hero entry, shows the matching model and calls
 * checkIfOwnThis. checkIfOwnThis looks up the player's record for that hero through DataHolder and
 * switches the lock, level and price widgets. The widgets then act as state: lockSprite being
 * active is what isLocked reports, and ownFlag being active is what isSet reports. Set(true) on an
 * unlocked tile plays the model and asks the server to make this hero the active one, and
 * SetResult stores the hero the server returns.
 */
using UnityEngine;


using PelreBex.Data;
using PelreBex.Data.Transfer;

public class HeroTile : MonoBehaviour {
	public UILabel nickName;
	public UILabel levelTF;
	public UIProgressBar levelProgress;
	
	
	public GameObject ownFlag;
	public GameObject upgradeButton;
	public GameObject activeButton;
	public UISprite upgradeLabel;
	public GameObject lockSprite;
	public GameObject lockBg;
	public UISprite bg;

	public UILabel price;
	public GameObject priceIcon;

	public UITexture HeroIcon;
	public GameObject[] HeroModels;

	private GameObject heroModel;


	public StaticHeroItem StaticData;

	private DTOHeroItem HeroData;
	/// <summary>
	/// Hide the lock visuals so that isLocked reports false until checkIfOwnThis has run for real
	/// data.
	/// </summary>
	private void Awake(){
		lockSprite.SetActive(false);
		lockBg.SetActive(false);
	}

	public void Select(bool value)
	{
		
		bg.spriteName = value?"roleTileBg_over":"roleTileBg";
		bg.MakePixelPerfect();
	}

	/// <summary>
	/// Returns whichever of the two buttons is visible, so callers get a single focus target for
	/// this tile.
	/// </summary>
	public GameObject GetBtn()
	{
		if (upgradeButton.activeSelf)
		{
			return upgradeButton;
		}
		return activeButton;
	}

	/// <summary>
	/// Relies on SetData having run, because heroModel and HeroData are read here. Passing false
	/// only clears ownFlag and makes no server call.
	/// </summary>
	public void Set(bool value)
	{
		if (value)
		{
			ownFlag.SetActive(!isLocked());
			
			if (!isLocked())
			{
				//守护此角色的请求
				heroModel.GetComponent<DmxAvatar>().Play();

				// The request is sent only when the tile is unlocked, and checkIfOwnThis unlocks a
				// tile only when HeroData is non-null.
				UnityFrame.HttpClient.TALLELIO.RBHttpFacade.SetHeroOn(this, SetResult, HeroData.HeroId);
				
			}
			

		}
		else
		{
			ownFlag.SetActive(false);
		}
	}

	/// <summary>
	/// MsgCode 0 means success, and the first hero in HeroList becomes the active one. A null or
	/// empty list leaves the stored user info unchanged. On failure, closing the alert refreshes
	/// the focus on CreateRoleUI.
	/// </summary>
	private void SetResult(DTORig<DTORoleDetail> result){
		if (result.MsgCode == 0)	{

			if(result.Data.HeroList !=null&&result.Data.HeroList.Count>0){
				int OnHeroNo=result.Data.HeroList[0].HeroNo;

				DataHolder.GetUserBasicInfo().RoleInfo.OnHeroNo=OnHeroNo;
				DataHolder.GetUserBasicInfo().HeroInfo=result.Data.HeroList[0];
				
			}
		}  else	{
		
			Components.Alert.Show(this.gameObject.transform.parent,
				                      UnityFrame.Cache.StaticCache.Instance.GetMessageText(result),
				                      () =>{
				BearUIController.instance.CreatePanel.GetComponent<CreateRoleUI>().UpdateFocusMenu();
			}, "UI", Components.Alert.TYPE.WARN);
		}

	}

	private void updateRoleAvatar()
	{
		// The path is built from the hero number, so HeroNo 3 loads "Icons/Heros/3". The "as" cast
		// gives null if the asset is not a Texture.
		HeroIcon.mainTexture = Resources.Load("Icons/Heros/" + StaticData.HeroNo) as Texture;
		HeroIcon.MakePixelPerfect();
	}

	public bool isLocked()
	{
		return lockSprite.activeSelf;
		
	}
	

	public StaticHeroItem getData()
	{
		return StaticData;
	}

	public DTOHeroItem getHeroData()
	{
		return HeroData;
	}

	public void SetData(StaticHeroItem value)
	{
		StaticData = value;
		
		nickName.text = value.HeroName;
		updateRoleAvatar();
		foreach(GameObject go in HeroModels){
			go.SetActive(false);
		}
		// HeroNo is 1-based here: HeroNo 1 selects HeroModels[0]. All models are hidden first, so
		// only this one stays visible.
		heroModel = HeroModels[StaticData.HeroNo-1];
		heroModel.SetActive(true);

		checkIfOwnThis();
	}

	public bool isSet()
	{
		return ownFlag.activeSelf;
	}

	/// <summary>
	/// Needs StaticData to be set first. This is the step that decides the lock state that isLocked
	/// and Set depend on.
	/// </summary>
	public void checkIfOwnThis()
	{
		//是否有

		HeroData = DataHolder.getRoleByNo(StaticData.HeroNo);

		DTORoleInfo user = DataHolder.GetUserBasicInfo();

		//守护
		ownFlag.SetActive(StaticData.HeroNo == user.RoleInfo.OnHeroNo);
		// Highlights the tile when its hero is the user's active hero.
		Select(ownFlag.activeSelf);

		//检查等级
		if (HeroData != null)
		{
			levelTF.text = HeroData.HeroLv.ToString();
			// The fill is the current level over the maximum level; for example, level 5 of MaxLv
			// 20 gives 0.25.
			levelProgress.value = ((float)HeroData.HeroLv) / (float)StaticData.MaxLv;
			levelTF.text = HeroData.HeroLv.ToString();


			lockBg.SetActive(false);
			lockSprite.SetActive(false);
			
			upgradeLabel.spriteName = "upgradeLabel";
			upgradeLabel.MakePixelPerfect();
			// With no price shown, the label sits centred at x 0.
			upgradeLabel.transform.localPosition = new Vector3(0, 4, 0);

			price.gameObject.SetActive(false);
			priceIcon.SetActive(false);
		}
		else
		{
			//没有则显示升级价格
			levelTF.text = "1";
			levelProgress.value =0;
			
			lockBg.SetActive(true);
			lockSprite.SetActive(true);

			upgradeLabel.spriteName = "active";
			upgradeLabel.MakePixelPerfect();
			// The label moves to x 38 to make room for the price beside it.
			upgradeLabel.transform.localPosition = new Vector3(38, 4, 0);


			price.gameObject.SetActive(true);
			priceIcon.SetActive(true);
		
			if (null !=StaticData.AssetList && StaticData.AssetList.Count > 0)
			{
				// Only the first asset entry is shown as the price. Asset types other than Diamond
				// or Coin leave the icon's sprite as it was.
				StaticAssetItem currency = StaticData.AssetList[0];
				price.text = currency.Value.ToString();
				//价格类型处理
				if (currency.AssetType == (int)EnumAssetType.Diamond)
				{
					
					priceIcon.GetComponent<UISprite>().spriteName = "diamond2";


				}
				else if (currency.AssetType == (int)EnumAssetType.Coin)
				{
					priceIcon.GetComponent<UISprite>().spriteName = "money2";

				}
			}
			else{
				// With no price data, the price is hidden and the label goes back to the centred
				// position.
				price.gameObject.SetActive(false);
				priceIcon.SetActive(false);
				upgradeLabel.transform.localPosition = new Vector3(0, 4, 0);
			}
			
		}

	}

}
