/*
 * Key-driven shop grid of up to 2 rows by 4 columns of buy buttons. Init narrows the visible
 * columns according to the SDK's maximum price. A row/column selection maps to the flat index
 * row*ROW_NUM+col, which indexes buyButtons and shopIds. OK opens a confirmation, buyConfirm asks
 * the server for a bill, and StartPay hands that bill to the native SDK. The SDK then calls
 * PostPay, and on success SyncPay refreshes the role info and the stored assets.
 */
using UnityEngine;
using System.Collections;


using UnityFrame.Cache;
using PelreBex.Data.Transfer;
//购物界面+ postPay方法调用
public class MallUI : BaseUI {



	public GameObject[] buyButtons;

	public GameObject[] tileSprites;

	/// <summary>
	/// Stride of the flat arrays: every grid row takes four slots, whatever the number of visible
	/// columns.
	/// </summary>
	private static int ROW_NUM=4;

	private int selectRowIndex;
	private int selectColIndex;

	/// <summary>
	/// Maps a flat grid index to a shop ware id; for example, index 2 (row 0, column 2) gives ware
	/// 7.
	/// </summary>
	private int[] shopIds=new int[]{1,2,7,3,
									4,5,8,6};

	private int row = 2;
	private int col = 4;
	private int totalIndex = 8;

	void Awake()
	{
		this.viewId = "MallUI";
	}

	public void Init()
	{
		int maxprice = DataHolder.Instance().SDKMaxPrice;
		// A maxprice below 10 matches no branch, so row and col keep their previous values (2 by 4
		// on the first call).
		if (maxprice >= 100){
			this.row = 2;
			this.col = 4;
		}else if (maxprice >= 50){
			this.row = 2;
			this.col = 3;
		}else if (maxprice >= 30){
			this.row = 2;
			this.col = 2;
		}else if (maxprice >= 10){
			this.row = 2;
			this.col = 1;
		}
		// For example, 2 rows and 3 columns give (2-1)*4+3 = 7.
		this.totalIndex = (row-1) * ROW_NUM + col;

		int max=buyButtons.Length;
		int tilemax = tileSprites.Length;
		for (int i=0;i<max;i++){
			int r = i / ROW_NUM;
			int c = i % ROW_NUM;
			// Hides cells outside the visible area; with col 2, i=6 is row 1, column 2 and is
			// hidden. tileSprites is indexed with i too, so it must be at least as long as
			// buyButtons.
			if (r>row-1 || c>col-1){
				this.buyButtons[i].SetActive(false);
				this.tileSprites[i].SetActive(false);
			}else{
				this.buyButtons[i].SetActive(true);
				this.tileSprites[i].SetActive(true);
			}
			
		}
	
		selectRowIndex=0;
		selectColIndex=0;
		UpdateFocus();
	}

	private void UpdateFocus()
	{
		int index=selectRowIndex*ROW_NUM+selectColIndex;
		this.UpdateFocusPosition(buyButtons[index],"UI");
		
	}	


	
	public override void keyLeftHandle ()
	{
		base.keyLeftHandle ();

		// Wraps within the visible columns: with col 3, moving left from column 0 lands on column
		// 2.
		selectColIndex--;
		if(selectColIndex<0){
			selectColIndex=col-1;
		}
		UpdateFocus();
		
	}

	public override void keyUpHandle ()
	{
		base.keyUpHandle ();
		// From the top focus, up enters the bottom row. From the first row, it hands focus to the
		// top instead of wrapping inside the grid.
		if (BearUIController.instance.HasTopFocus())
		{
			selectRowIndex=row-1;
			selectColIndex=0;
			UpdateFocus();
		}
		else if (selectRowIndex <= 0)
		{
			BearUIController.instance.SetTopFocus();
		}
		else
		{
			selectRowIndex--;
			UpdateFocus();
		}

	}

	public override void keyDownHandle ()
	{
		base.keyDownHandle ();
		// From the top focus, down enters the first cell. From the last row, it passes focus back
		// to the top, so vertical movement cycles through it.
		if (BearUIController.instance.HasTopFocus())
		{
			selectRowIndex=0;
			selectColIndex=0;
			UpdateFocus();
		}
		else if (selectRowIndex >= row - 1)
		{
			BearUIController.instance.SetTopFocus();
		}
		else
		{
			if (selectRowIndex >= row - 1)
			{
				return;
			}
			else
			{
				selectRowIndex++;
				UpdateFocus();
			}
		}

	}

	public override void keyRightHandle ()
	{
		base.keyRightHandle ();
		selectColIndex++;
		if(selectColIndex>col-1){
			selectColIndex=0;
		}

		UpdateFocus();

	}
	
	public override void keyOkHandle ()
	{
		base.keyOkHandle ();
		// The price and currency come only from the ware's first asset entry.
		int index=selectRowIndex*ROW_NUM+selectColIndex;
		
		StaticWareItem ware = UnityFrame.Cache.StaticCache.Instance.getShopWare(shopIds[index]);
		string productName = ware.WareName;
		int currencyType = ware.AssetList[0].AssetType;
		int costValue = ware.AssetList[0].Value;
		string costTypeName = Strings.getCostNameByType(currencyType);
		
		
		Components.Confirm.Show(this.gameObject.transform.parent,string.Format(Strings.TXT_MALLBUY_CONFIRM,
		                                                                       costValue,costTypeName,productName),
		                        new System.Action(buyConfirm),
		                        new System.Action(buyCancel),
		                        true,"UI",string.Empty,string.Empty,true);
		
	}
	
	public override void keyEscapeHandle ()
	{
		base.keyEscapeHandle ();
		BearUIController.instance.ShowMenuPanel();	
	}
	
	private void buyConfirm()
	{
		// The index is recomputed from the current selection, so it relies on the selection not
		// changing while the confirm dialog is open.
		int index=selectRowIndex*ROW_NUM+selectColIndex;
		StaticWareItem ware = UnityFrame.Cache.StaticCache.Instance.getShopWare(shopIds[index]);

		Components.Loading.Show(this.transform.parent,"UI");

		UnityFrame.HttpClient.TALLELIO.RBHttpFacade.ShopNewBill(
		this, ShopNewBillResult, ware.WareNo);
		
	}
	private void ShopNewBillResult(DTORig<DTOPayStart> dto){
		Components.Loading.Hide();
		if (dto.MsgCode != 0){
			Components.Alert.Show(this.gameObject.transform.parent,
			                      UnityFrame.Cache.StaticCache.Instance.GetMessageText(dto),
			                      new System.Action(buyCancel),"UI",
			                      Components.Alert.TYPE.WARN);
		}else{
			// Payment goes ahead only with a bill id the server has issued.
			StartCoroutine(StartPay(dto.Data.BillId));
		}
	}
	private void ShopPayResult(DTORig<DTOAssetList> dto){
		Components.Loading.Hide();
		if (dto.MsgCode != 0){
			Components.Alert.Show(this.gameObject.transform.parent,
			                      UnityFrame.Cache.StaticCache.Instance.GetMessageText(dto),
			                      new System.Action(buyCancel),"UI",
			                      Components.Alert.TYPE.WARN);
		}else{
			DataHolder.UpdateAsset(dto.Data.AssetList);
			Components.Alert.Show(this.gameObject.transform.parent,"恭喜您购买成功",
			                      new System.Action(buyCancel),"UI",
			                      Components.Alert.TYPE.WARN);
		}
	}
	IEnumerator StartPay(string billId)
	{		
		Components.Confirm.Close ();
		
		// Closes the confirm dialog and waits two frames before calling the SDK.
		yield return 0;
		yield return 0;
		
		string sdkError = string.Empty;

		string url = UnityFrame.Cache.GlobalCache.Instance.Session.OpenApiUrl;
		int index=selectRowIndex*ROW_NUM+selectColIndex;
		string extend = UnityFrame.Cache.GlobalCache.Instance.Session.rid.ToString("N");

		// Passes the flat grid index, not the shop id. The SDK reports back by calling PostPay on
		// MallPanel.
		UnityFrame.AndroidApi.DorviNixApi.Pay(out sdkError,index,billId,url,extend,"MallPanel","PostPay");
		
		if (!string.IsNullOrEmpty(sdkError))
		{
			Components.Alert.Show(this.gameObject.transform.parent, sdkError,null,"UI",Components.Alert.TYPE.WARN);
		}
		
		
	}

	/// <summary>
	/// The state "0" counts as success; any other state only restores the focus.
	/// </summary>
	public void PostPay(string state)
	{
		if (state != "0")
		{
			UpdateFocus();
		}
		else
		{
			Components.Alert.Show(this.gameObject.transform.parent,"恭喜您购买成功",
			                      new System.Action(buyCancel),"UI",
			                      Components.Alert.TYPE.WARN);
		
			// The loading overlay stays up until SyncPay hides it.
			Components.Loading.Show(this.transform.parent, "UI");
			UnityFrame.HttpClient.TALLELIO.RBHttpFacade.GetRoleInfo(
				this, SyncPay );
			
		}
	}
	
	private void SyncPay(DTORig<DTORoleInfo> dto){
		Components.Loading.Hide();
		if (dto.MsgCode != 0){
			Components.Alert.Show(this.gameObject.transform.parent,
			                      UnityFrame.Cache.StaticCache.Instance.GetMessageText(dto),
			                      new System.Action(buyCancel),"UI",
			                      Components.Alert.TYPE.WARN);
		}else{
			DataHolder.UpdateAsset(dto.Data.AssetList);
		}
	}
	/// <summary>
	/// Runs after every alert or cancel, putting focus back on the selected buy button.
	/// </summary>
	private void buyCancel()
	{
		
		
		UpdateFocus();

	}

}
