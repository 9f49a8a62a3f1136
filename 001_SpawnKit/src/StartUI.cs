/*
 * Runs the start screen: it shows the today and week ranking lists one page at a time from the
 * server, moves a focus marker between five menu cells with remote-style keys, and checks the
 * car's health before a race starts. Init loads the current car, resets focus, and calls
 * selectTab(1). selectTab and the page keys send a RankList request whose reply goes to
 * getRankListResult, which redraws the arrows and tiles. Play goes through the Recommend check to
 * StartEnterGame. A damaged car gets a price query, then a confirm dialog, then an optional
 * FixCarHP call, and every path ends in EnterGameScene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelreBex.Data.Transfer;
using UnityEngine;
using UnityFrame.Cache;

public class StartUI : BaseUI
{   

    public GameObject playButton;
    public GameObject rewardButton;
    public GameObject tab_select;
    public GameObject rankTilePrefab;
    public GameObject listContainer;
    public GameObject todayRank;
    public GameObject weekRank;
    public UILabel myTodayRank;
    public UILabel myWeekRank;
    
    public UISprite downArrow;
    public UISprite upArrow;

    public GameObject rewardPanel;

    public enum SELECT_POS
    {
		START,
		TODAY_RANK,
		WEEK_RANK,
		REPAIR,
        REWARD,
    }
	
    /// <summary>
    /// 1-based page of the shown ranking; selectTab resets it to 1 and only the up and down keys
    /// move it.
    /// </summary>
    private int currentPage = 1;
    /// <summary>
    /// After a successful reply this is at least 1, because a PageCount of 0 is stored as 1.
    /// </summary>
    private int totalPage = 1;
    /// <summary>
    /// Stays null until the first successful reply; the page keys check for null before paging.
    /// </summary>
    private DTORankList RankList;

    /// <summary>
    /// 1 means the today list and 2 the week list; it is sent as the tab argument of each RankList
    /// request so paging stays on the chosen list.
    /// </summary>
    private int currentTabIndex = 1;

    /// <summary>
    /// Set in StartEnterGame and read again in OnCarPrice to build the repair prompt.
    /// </summary>
    private int carHp;
    private int carHpBuff;
    /// <summary>
    /// Loaded in Init and replaced by the car returned from a repair, so Init must run before play
    /// is pressed.
    /// </summary>
    private DTOCarItem dtoOnCar;

    void Awake()
    {
        // Also copied into FocusMenu.Focus_ViewId when a rank tab takes focus.
        viewId = "StartUI";
    }

    #region 菜单相关
    /// <summary>
    /// Cell the remote focus is on; the left and right handlers cycle it and keyOkHandle acts on
    /// it.
    /// </summary>
    private SELECT_POS selectPos;
    public void InitFocusMenu()
    {
        selectPos = SELECT_POS.START;
        UpdateFocusMenu();
    }
	 
    /// <summary>
    /// Moves the focus marker to selectPos. The rank tab cases keep tab_select's y and z and use
    /// the same x values as selectTab (-357 today, -148 week). Any focus change also closes an open
    /// reward panel.
    /// </summary>
    public void UpdateFocusMenu()
    {
        Vector3 newPos = tab_select.transform.localPosition;
        switch (selectPos)
        {
            case SELECT_POS.START:
                UpdateFocusPosition(playButton, "UI");
                break;
            case SELECT_POS.TODAY_RANK:
				newPos.x = -357;
                FocusMenu.Show(this.transform.parent, newPos, "UI");
				FocusMenu.Focus_ViewId = viewId;
                break;
            case SELECT_POS.WEEK_RANK:
				newPos.x = -148;
                FocusMenu.Show(this.transform.parent, newPos, "UI");
				FocusMenu.Focus_ViewId = viewId;
                break;
            case SELECT_POS.REPAIR:
				// Focus on REPAIR is handed to the top bar controller instead of a local object.
				BearUIController.instance.SetTopFocus();
                break;
            case SELECT_POS.REWARD:
                UpdateFocusPosition(rewardButton, "UI");
                break;
        }
        if (rewardPanel.activeSelf)
        {
            rewardPanel.SetActive(false);
        }
    }

    #endregion

    private void OnDisable()
    {
        // Handlers are removed here and added in OnEnable, so turning the panel off and on does
        // not attach them twice.
        UIEventListener.Get(playButton).onClick -= playButtonHandle;
        UIEventListener.Get(todayRank).onClick -= showTodayRank;
        UIEventListener.Get(weekRank).onClick -= showWeekRank;
        UIEventListener.Get(rewardButton).onClick -= showReward;
    }

    private void OnEnable()
    {
        UIEventListener.Get(playButton).onClick += playButtonHandle;
        UIEventListener.Get(todayRank).onClick += showTodayRank;
        UIEventListener.Get(weekRank).onClick += showWeekRank;
        UIEventListener.Get(rewardButton).onClick += showReward;
    }


    private void showReward(GameObject go)
    {
        rewardPanel.SetActive(!rewardPanel.activeSelf);
    }

	/// <summary>
	/// The car is read first because StartEnterGame uses dtoOnCar; the today list, page 1, is then
	/// requested.
	/// </summary>
	public void Init()
    {
        dtoOnCar = DataHolder.GetUserCurrentCar();
		InitFocusMenu();
		selectTab(1);
    }

    /// <summary>
    /// Handles every ranking reply. It hides the loading view that selectTab or a page key showed,
    /// stores the list, saves the max scores, shows the player's own scores, and dims the arrows at
    /// the list ends. On failure it shows an alert instead.
    /// </summary>
    private void getRankListResult(DTORig<DTORankList> result)
    {
        Components.Loading.Hide();
        int code = result.MsgCode;
        if (code == 0)
        {
            RankList = result.Data;
            // A null list is swapped for an empty one so that renderRankTiles and the Count checks
            // in the key handlers do not hit null.
            if (RankList.RankList == null)
            {
                RankList.RankList = new List<DTORankItem>();
            }
            int maxTodayScore = RankList.MaxDayScore;
            int maxWeekScore = RankList.MaxWeekScore;
            // Negative max scores are not saved, so earlier stored values are kept.
            if (maxTodayScore >= 0)
            {
                DataHolder.SetTodayMaxScore(maxTodayScore);
            }
            if (maxWeekScore >= 0)
            {
                DataHolder.SetWeekMaxScore(maxWeekScore);
            }

            if (RankList.MyDayRank != null)
            {
                myTodayRank.text = RankList.MyDayRank.Score.ToString();
            }
            if (RankList.MyWeekRank != null)
            {
                myWeekRank.text = RankList.MyWeekRank.Score.ToString();
            }
            
            // A PageCount of 0 gives one page, and with currentPage 1 both arrows are then dimmed.
            totalPage = RankList.PageInfo.PageCount == 0 ? 1 : RankList.PageInfo.PageCount;


            // Both arrows are reset to the active sprite first, then any arrow that cannot move is
            // dimmed. With page 1 of 3, up becomes arrow02 and down stays arrow01; with page 3 of
            // 3, only down is dimmed.
            downArrow.spriteName = "arrow01";
            upArrow.spriteName = "arrow01";
            downArrow.MakePixelPerfect();
            upArrow.MakePixelPerfect();

            if (currentPage >= totalPage)
            {
                downArrow.spriteName = "arrow02";
                downArrow.MakePixelPerfect();
            }

            if (currentPage <= 1)
            {
                upArrow.spriteName = "arrow02";
                upArrow.MakePixelPerfect();
            }


            renderRankTiles();
        }
        else
        {
            // When the alert closes, the focus marker is put back.
            Components.Alert.Show(gameObject.transform.parent, StaticCache.Instance.GetMessageText(result), () => { 
				UpdateFocusMenu();
			}, "UI", Components.Alert.TYPE.WARN);
        }
    }

    private void playButtonHandle(GameObject go = null)
    {
        // StartEnterGame runs when the check lets play go ahead; InitFocusMenu is passed as the
        // other callback and resets focus to START.
        Components.Recommend.checkIfHasRecommend(transform.parent, StartEnterGame, InitFocusMenu);
    }

    private void StartEnterGame()
    {
        // HP is computed against server time, and GetHPBuffPer turns it into a performance
        // percent. A value of 100 means no loss, so the game starts with no price query.
        carHp = dtoOnCar.RealHP4Unity(DataHolder.GetServerTime(),1);
        carHpBuff = Utils.GetHPBuffPer(carHp);
        if (carHpBuff != 100)
        {
            UnityFrame.HttpClient.TALLELIO.RBHttpFacade.GetCarHPPrice(this, OnCarPrice, dtoOnCar.CarId);
        }
        else
        {
            EnterGameScene();
        }
    }

    /// <summary>
    /// Reply to the repair price query. A server error shows an alert. No price entry, or a zero or
    /// negative cost, starts the game straight away. Otherwise the player picks repair or continue
    /// in a dialog.
    /// </summary>
    private void OnCarPrice(DTORig<DTOAssetList> dto)
    {
        if (dto.MsgCode != 0)
        {
            Components.Alert.Show(transform.parent, StaticCache.Instance.GetMessageText(dto), () =>
            {
                UpdateFocusMenu();
            }, "UI", Components.Alert.TYPE.WARN);
            return;
        }

        List<DTOAssetItem> assetList = dto.Data.AssetList;
        if (assetList == null || assetList.Count == 0)
        {
            EnterGameScene();
            return;
        }

        DTOAssetItem costAsset = assetList[0];
        // A repair that costs nothing is applied only locally, by setting HP to 100, with no
        // server call.
        if (costAsset.Value <= 0)
        {
            dtoOnCar.HP = 100;
            EnterGameScene();
            return;
        }

        // Worked example: carHp 70 and carHpBuff 85 give 30% wear and 15% less performance,
        // followed by the cost and its currency name.
        string tip = string.Format(Strings.TXT_OilRate_Start, (100 - carHp), (100 - carHpBuff),
           costAsset.Value, Strings.getCostNameByType(costAsset.AssetType));
        // Confirm runs DoFixCar, which repairs and then starts the game; the other button runs
        // DoIgnoreFix, which starts the game unrepaired.
        Components.Confirm.Show(transform.parent, tip, DoFixCar, DoIgnoreFix, true, "UI", Strings.TXT_REPAIR, Strings.TXT_CONTINUE_MATCH, true);
    }

    private void OnFixCar(DTORig<DTORoleDetail> dto)
    {
        // ShowShopError returns true when it has shown an error; the game then does not start, and
        // focus comes back when the alert closes.
        if (Utils.ShowShopError(dto, transform.parent, () => 
        {
            UpdateFocusMenu();
        }))
        {
            return;
        }

        var assetList = dto.Data.AssetList; //资产列表,固定传回所有资源(可能为空，建议取上次资产值更新)
        DataHolder.UpdateAsset(assetList);

        var carList = dto.Data.CarList;   //座驾列表，有则修改，可能为空，不修改
        // A reply without a car counts as a full repair, and the car is set to HP 100 locally.
        if (carList == null || carList.Count == 0)
        {
            dtoOnCar.HP = 100;
            EnterGameScene();
            return;
        }

        // The first returned car replaces the current one here and in DataHolder, so later screens
        // see the repaired values.
        dtoOnCar = carList[0];
        DataHolder.UpdateCarItem(dtoOnCar);
        EnterGameScene();
    }

    private void DoFixCar()
    {
        UnityFrame.HttpClient.TALLELIO.RBHttpFacade.FixCarHP(this, OnFixCar, dtoOnCar.CarId);
    }

    private void DoIgnoreFix()
    {
        EnterGameScene();
    }

    private void EnterGameScene()
    {
        // The race scene name is stored before the Loading2 level is loaded.
        SceneManager.nextSceneName = EnumScene.Racing.ToString();
        Application.LoadLevel("Loading2");
    }

	/// <summary>
	/// Tab 1 selects the today list and any other value the week list. It resets to page 1, moves
	/// the marker, swaps both tab sprites, and requests the first page.
	/// </summary>
	private void selectTab(int tab)
	{
		currentTabIndex = tab;
        currentPage = 1;

		Vector3 newPos = tab_select.transform.localPosition;
		if(tab == 1)
		{
			newPos.x = -357;
			todayRank.GetComponent<UISprite>().spriteName = "todayRank";
			weekRank.GetComponent<UISprite>().spriteName = "weekRank_over";
		}
		else
		{
			newPos.x = -148;
			todayRank.GetComponent<UISprite>().spriteName = "todayRankBg";
			weekRank.GetComponent<UISprite>().spriteName = "weekRank";
		}
		todayRank.GetComponent<UISprite>().MakePixelPerfect();
		weekRank.GetComponent<UISprite>().MakePixelPerfect();
		
		tab_select.transform.localPosition = newPos;

        Components.Loading.Show(transform.parent, "UI");
        UnityFrame.HttpClient.TALLELIO.RBHttpFacade.RankList(this, getRankListResult, tab, currentPage, true);
	}

    /// <summary>
    /// Pooled tiles from the last page are recycled before one tile per item is spawned, so tiles
    /// never pile up between pages.
    /// </summary>
    private void renderRankTiles()
    {
        var tiles = listContainer.GetComponentsInChildren<RankTile>();
        for (int i = 0, l = tiles.Length; i < l; i++)
        {
            tiles[i].gameObject.Recycle();
        }

        var items = RankList.RankList;
        int totalCount = items.Count;



        for (int i = 0; i < totalCount; i++) {
            
            // 创建滚动条块
            GameObject child = rankTilePrefab.Spawn(listContainer.transform);
			RankTile tile = child.GetComponent<RankTile>();
            child.transform.parent = listContainer.transform;
            // 摆放好坐标
            child.transform.localPosition = new Vector3(0, 175 - 82 * i, 0);
            child.transform.localScale = new Vector3(1, 1, 1);
            // 初始化一些数据
            tile.SetData(items[i]);

        }

    
        
        

        
    }

    #region Button
	/// <summary>
	/// Focus is set after the request so a click on a tab also moves the focus cell there.
	/// </summary>
	private void showTodayRank(GameObject go = null)
    {
		selectTab(1);
		selectPos = SELECT_POS.TODAY_RANK;
    }

    private void showWeekRank(GameObject go = null)
    {
		selectTab(2);
		selectPos = SELECT_POS.WEEK_RANK;
	}
	#endregion
	
	/// <summary>
	/// Goes to the next page. Nothing happens when no rows are loaded or the last page is shown;
	/// for example, page 2 of 3 loads page 3, and page 3 of 3 sends nothing.
	/// </summary>
	public override void keyDownHandle()
	{
        base.keyDownHandle();
        if (RankList == null || RankList.RankList == null || RankList.RankList.Count <= 0)
        {
            return;
        }

        if (currentPage >= totalPage)
        {
            return;
        }
        currentPage += 1;
        currentPage = Mathf.Min(totalPage, currentPage);
        
        Components.Loading.Show(transform.parent, "UI");
        UnityFrame.HttpClient.TALLELIO.RBHttpFacade.RankList(this, getRankListResult, currentTabIndex, currentPage, true);
	}
	/// <summary>
	/// Left cycles START, WEEK_RANK, TODAY_RANK, REPAIR, REWARD and back to START; keyRightHandle
	/// walks the same ring the other way.
	/// </summary>
	public override void keyLeftHandle()
	{
        base.keyLeftHandle();
		if(selectPos == SELECT_POS.WEEK_RANK)
		{
			selectPos = SELECT_POS.TODAY_RANK;
		} else if(selectPos == SELECT_POS.START)
		{
			selectPos = SELECT_POS.WEEK_RANK;
		} else if(selectPos == SELECT_POS.TODAY_RANK)
		{
			selectPos = SELECT_POS.REPAIR;
		} else if(selectPos == SELECT_POS.REPAIR)
        {
            selectPos = SELECT_POS.REWARD;
        }else if(selectPos == SELECT_POS.REWARD)
		{
			selectPos = SELECT_POS.START;
		}
		UpdateFocusMenu();
	}
	public override void keyRightHandle()
	{
        base.keyRightHandle();
		if(selectPos == SELECT_POS.WEEK_RANK)
		{
			selectPos = SELECT_POS.START;
		} else if(selectPos == SELECT_POS.TODAY_RANK)
		{
			selectPos = SELECT_POS.WEEK_RANK;
		} else if(selectPos == SELECT_POS.START)
		{
			selectPos = SELECT_POS.REWARD;
		} else if(selectPos == SELECT_POS.REPAIR)
		{
			selectPos = SELECT_POS.TODAY_RANK;
		} else if(selectPos == SELECT_POS.REWARD)
		{
			selectPos = SELECT_POS.REPAIR;
		}
		UpdateFocusMenu();
	}

	/// <summary>
	/// The first Escape only closes an open reward panel; the menu opens only when no panel is
	/// showing.
	/// </summary>
	public override void keyEscapeHandle()
	{
        if (rewardPanel.activeSelf)
        {
            rewardPanel.SetActive(false);
            return;
        }
		BearUIController.instance.ShowMenuPanel();
	}
	/// <summary>
	/// START and REPAIR both fall through to the play handler.
	/// </summary>
	public override void keyOkHandle()
	{
		if(selectPos == SELECT_POS.TODAY_RANK)
		{
			selectTab(1);
		} else if(selectPos == SELECT_POS.WEEK_RANK)
		{
			selectTab(2);
        }
        else if (selectPos == SELECT_POS.REWARD)
        {
            showReward(null);
        }else
		{
			playButtonHandle();
		}
	}
    /// <summary>
    /// Goes to the previous page and does nothing on page 1 or when no rows are loaded; for
    /// example, page 2 loads page 1.
    /// </summary>
    public override void keyUpHandle()
    {
        base.keyUpHandle();
        if(RankList == null || RankList.RankList == null || RankList.RankList.Count <= 0)
        {
            return;
        }

        if(currentPage <= 1)
        {
            return;
        }
        currentPage -= 1;
        currentPage = Mathf.Max(1, currentPage);

        Components.Loading.Show(transform.parent, "UI");
        UnityFrame.HttpClient.TALLELIO.RBHttpFacade.RankList(this, getRankListResult, currentTabIndex, currentPage, true);
    }
}
