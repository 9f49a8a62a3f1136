/*
 * Shows the hero selection screen as pages of HeroTile objects, PAGE_SIZE per page. A page is
 * turned automatically when the selection moves past either edge. Init must run first: it loads
 * the user and hero lists and opens the page holding the user's current hero. Left and right move
 * selectTileIndex across the whole list, and UpdateFocusMenu converts it into a page and slot. OK
 * either unlocks a locked hero through a hire request or hands an owned hero to the upgrade panel.
 */
using UnityEngine;
using PelreBex.Data.Transfer;
using System.Collections.Generic;
using UnityFrame.Cache;
using UnityFrame.HttpClient.TALLELIO;

public class CreateRoleUI : BaseUI {

	public static int PAGE_SIZE = 3;
	
	public  GameObject listContainer;

	public  GameObject roleTilePrefab;


	public UISprite preBtn;
	
	public UISprite nextBtn;

	//模型是从数据源为0开始读取的
	private List<StaticHeroItem> heroList;

	//当前选中的角色
	private HeroTile currentSelectRoleTile;

	//当前选中的角色index
	private int selectTileIndex;

	private DTORoleInfo info;

	private List<HeroTile> HeroTiles;

	private int currentPage = 1;

	private int totalPage = 1;

	private int  childIndex;

	
	public void Init(){
		info = DataHolder.GetUserBasicInfo();
		heroList = StaticCache.Instance.Data.HeroList;
		initRoleList ();
	}

	void Awake(){
		viewId = "CreateRoleUI";
	}

	void initRoleList () {
		//最终选中的角色
		selectTileIndex = DataHolder.GetUserBasicInfo().RoleInfo.OnHeroNo - 1;

		//设置角色在第几页
		currentPage = (selectTileIndex + PAGE_SIZE) / PAGE_SIZE ;
		//一共是多少页
		totalPage = ( heroList.Count + PAGE_SIZE - 1 ) / PAGE_SIZE;

		//在页面中是第几个
		childIndex = selectTileIndex - (currentPage - 1) * PAGE_SIZE;

		Debug.Log("currentPage = " +currentPage + ", totalPage = " + totalPage);
		//读取需要显示的数据
		RenderHeroTiles ();

		UpdateFocusMenu ();
	}

	void RenderHeroTiles(){
		

		// Pooled tiles from the previous page are cleared and recycled before the new page is
		// spawned.
		HeroTile[] list = listContainer.GetComponentsInChildren<HeroTile>();
		for(int i=0,count=list.Length;i<count;i++){
			list[i].Select(false);
			list[i].Set(false);
			list[i].gameObject.Recycle();
		}

		HeroTiles = new List<HeroTile>();


		List<StaticHeroItem> items = Utils.getDataByPage<StaticHeroItem>(currentPage,heroList,PAGE_SIZE);

		for(int i=0,count = items.Count; i < count; i++){
			StaticHeroItem tmp = items[i];

			GameObject obj = roleTilePrefab.Spawn (listContainer.transform);

			HeroTile tile = obj.GetComponent<HeroTile>();
		
			tile.SetData(tmp);

			//设置位置
			obj.transform.parent = listContainer.transform;
			// Tiles are laid out left to right, 309 units apart.
			obj.transform.localPosition = new Vector3(173 + 309*i,-240,0);

			HeroTiles.Add(tile);
		}

		preBtn.spriteName = "arrow2";
		nextBtn.spriteName = "arrow2";
		preBtn.MakePixelPerfect();
		nextBtn.MakePixelPerfect();
		if(this.currentPage >= this.totalPage)
		{
			nextBtn.spriteName = "arrow3";
			nextBtn.MakePixelPerfect();
		}
		if(this.currentPage <= 1)
		{
			preBtn.spriteName = "arrow3";
			preBtn.MakePixelPerfect();
		}
	}

	public void UpdateFocusMenu(){
		if( heroList.Count <= 0 )
			return;
		// A slot past the last tile moves to the next page and re-runs this method with the
		// recomputed slot. A negative slot moves back one page in the same way.
		if( childIndex >= HeroTiles.Count ){
			if( currentPage >= totalPage)
				return;
			currentPage ++;
			currentPage = Mathf.Min(totalPage,currentPage );
			childIndex = selectTileIndex - (currentPage-1) * PAGE_SIZE;
			RenderHeroTiles();
			UpdateFocusMenu();
			return;
		}else if( childIndex < 0 ){
			if( currentPage <=1 )
				return;
			currentPage --;
			currentPage = Mathf.Max(1,currentPage );
			childIndex = selectTileIndex - (currentPage-1) * PAGE_SIZE;
			RenderHeroTiles();
			UpdateFocusMenu();
			return;
		}

		Vector3 point = Vector3.zero;

		// The focus marker is placed with the same 309-unit spacing as the tiles.
		point.Set(-315 + 309 * childIndex, -229, 0);
		FocusMenu.Show(transform.parent,point);
		FocusMenu.Focus_ViewId = viewId;
		HeroTile currentTile = HeroTiles[childIndex];
		currentSelectRoleTile = currentTile;
		// A locked tile receives focus and becomes the OK target, but it is not highlighted.
		if(currentTile.isLocked() ) {
			return;
		}

		//设置当前高亮
		foreach(HeroTile tile in HeroTiles){
			tile.Select(false);
			tile.Set(false);
		}
		currentTile.Select(true);
		currentTile.Set(true);	

	}

	public override void keyLeftHandle ()
	{
		base.keyLeftHandle ();

		if( heroList.Count <= 0 )
			return;
		
		selectTileIndex --;
		// The index is clamped at both ends of the list instead of wrapping.
		selectTileIndex = Mathf.Max(0,selectTileIndex);
		childIndex = selectTileIndex - (currentPage-1) * PAGE_SIZE;

		UpdateFocusMenu();
	}

	public override void keyRightHandle ()
	{
		base.keyRightHandle ();

		if( heroList.Count <= 0 )
			return;
		selectTileIndex ++;
		selectTileIndex = Mathf.Min(heroList.Count -1 ,selectTileIndex);
		childIndex = selectTileIndex - (currentPage-1) * PAGE_SIZE;

		UpdateFocusMenu();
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

	public override void keyDownHandle ()
	{
		// Down behaves the same as up.
		keyUpHandle();
	}

	public override void keyEscapeHandle ()
	{
		BearUIController.instance.ShowMenuPanel();
	}

	public override void keyOkHandle ()
	{
		base.keyOkHandle();

		if( this.currentSelectRoleTile != null){
			StaticHeroItem item = this.currentSelectRoleTile.getData();

			if( this.currentSelectRoleTile.isLocked() ){
				//未解锁的，解锁处理
				if(item.AssetList == null || item.AssetList.Count <= 0){
					activeRoleHandle();
					return;
				}

				StaticAssetItem loseAsset = item.AssetList[0];
				string type = Strings.getCostNameByType(loseAsset.AssetType);

				Components.Confirm.Show(transform.parent,string.Format(Strings.TXT_ACTIVE_ROLE,loseAsset.Value,type),activeRoleHandle,()=>{
					UpdateFocusMenu();
				});
			}else {
				
				// An owned hero is stored as the temporary hero before the upgrade panel opens.
				DataHolder.SetTempHero(this.currentSelectRoleTile.getHeroData());

				BearUIController.instance.ShowUpgradeRolePanel();
			}

		}
	}


	/// <summary>
	/// active role
	/// </summary>
	void activeRoleHandle ()
	{
		// Focus is refreshed before hiring so that currentSelectRoleTile is the tile in the
		// current slot.
		UpdateFocusMenu();

		StaticHeroItem heroData = this.currentSelectRoleTile.getData();

		Components.Loading.Show(transform.parent);
		RBHttpFacade.Hire(this,HireResult,EnumRole.HERO,heroData.HeroNo);
	}

	void HireResult(DTORig<DTORoleDetail> result){
		Components.Loading.Hide();
		if( Utils.ShowShopError(result,transform.parent,()=>{
			UpdateFocusMenu();
		})){
			return;
		}

		List<DTOHeroItem> userHeroList = result.Data.HeroList;
		if( userHeroList == null || userHeroList.Count <= 0 ){
			return;
		}

		DTOHeroItem newHero = userHeroList[0];

		DataHolder.UpdateAsset(result.Data.AssetList);
		DataHolder.UpdateHeroItem(newHero);

		// The tile re-checks ownership against the updated DataHolder, and then it becomes the
		// only highlighted tile.
		currentSelectRoleTile.checkIfOwnThis();

		foreach(HeroTile tile in HeroTiles){
			tile.Set(false);
		}
		currentSelectRoleTile.Set(true);
	}

}
