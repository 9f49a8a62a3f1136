/*
 * Runs a step-by-step upsell: it first offers a random hero the user does not own, then the next
 * car above the one they have, and then hands control back through the continue or ignore
 * callback. All state is held in static fields: the root, the two callbacks, the two panels that
 * are created once and reused, and the hero and car numbers under offer. checkIfHasRecommend must
 * therefore run before anything else. When a purchase costs more than the user's balance, a shop
 * ware is offered and a bill is created, then an external payment starts. PostPay then reloads
 * role info and retries the purchase without the balance check. Which panel is active decides
 * which script gets the HTTP callbacks and which purchase is retried.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityFrame.Cache;
using PelreBex.Data.Transfer;
using UnityFrame.HttpClient.TALLELIO;
using UnityFrame.AndroidApi;

namespace Components
{
	public class Recommend
	{
        /// <summary>
        /// Called when the flow ends: no car is left, a car was bought, or "go" was pressed on the
        /// car panel. It may be null and is checked before each call.
        /// </summary>
        public static Action continueCallBack = null;
        /// <summary>
        /// Called when the user closes either panel. It is replaced on every checkIfHasRecommend
        /// call.
        /// </summary>
        public static Action ignoreCallBack = null;
        /// <summary>
        /// Parent for both panels and for every Confirm, Alert and Loading shown here. It is set
        /// only in checkIfHasRecommend.
        /// </summary>
        private static Transform root = null;
		
		/// <summary>
		/// Created once from the "UIPrefab/recommend" resource and then reused. It is hidden rather
		/// than destroyed, so its activeSelf is what isShowHero reports.
		/// </summary>
		private static GameObject UI_Prefab_Hero = null;
        private static GameObject UI_Prefab_Car = null;
        /// <summary>
        /// Stays -1 until a hero is offered. buyRoleHandle reads it again after the bill and
        /// payment round trip, so it must not change while a payment is pending.
        /// </summary>
        private static int currentHeroNo = -1;
        private static int currentCarNo = -1;

        /// <summary>
        /// Stores the root and both callbacks before starting, because every later step reads them
        /// from these static fields.
        /// </summary>
        public static void checkIfHasRecommend(Transform Root, Action continueHandle, Action ignoreHandle)
        {
            root = Root;
            continueCallBack = continueHandle;
            ignoreCallBack = ignoreHandle;

            recommendHero();
        }

        private static void recommendHero()
        {
            //每次重新推荐英雄时，首先隐藏车辆
            if (isShowCar())
            {
                NGUITools.SetActive(UI_Prefab_Car, false);
            }

            // Owned heroes are found by a nested scan on HeroNo, so the cost is static heroes
            // times owned heroes. A duplicate entry in either list does not change which heroes
            // are candidates.
            List<StaticHeroItem> heros = StaticCache.Instance.Data.HeroList;
            List<DTOHeroItem> userHeros = DataHolder.GetUserDetailInfo().HeroList;
            List<int> heroNos = new List<int>();

            foreach (StaticHeroItem sthItem in heros)
            {
                bool isHire = false;
                foreach (DTOHeroItem suhItem in userHeros)
                {
                    if (suhItem.HeroNo == sthItem.HeroNo)
                    {
                        //如果找到则说明已拥有该英雄
                        isHire = true;
                        break;
                    }
                }

                //判断最终是否有购入标志
                if (!isHire)
                {
                    heroNos.Add(sthItem.HeroNo);
                }
            }

            // Example: 5 static heroes and 2 owned give 3 candidates, and the int overload of
            // Random.Range(0, 3) returns 0, 1 or 2. When every hero is owned, the car offer
            // follows at once.
            if (heroNos.Count <= 0)
            {
                //如果没有可以购买的英雄，则直接推荐车辆
                recommendCar();
            }
            else
            {
                //找到一个可购买的英雄进行推荐
                int index = UnityEngine.Random.Range(0, heroNos.Count);
                currentHeroNo = heroNos[index];
                // The "go" action is recommendCar, so declining the hero moves on to the car
                // offer. Closing hides the hero panel and calls ignore. currentHeroNo is passed as
                // the num argument.
                ShowHero(chargeRoleHandle, recommendCar, () => {
                    NGUITools.SetActive(UI_Prefab_Hero, false);
                    if (ignoreCallBack != null)
                        ignoreCallBack();
                }, currentHeroNo);
            }
        }

        private static void RechargeDiamond()
        {
            // Only the first asset entry of the ware is read for the price, so the ware is
            // expected to have at least one.
            StaticWareItem wareItem = StaticCache.Instance.getShopWare(DataHolder.Instance().SDKDiamondWareNo);
            string wareName = wareItem.WareName;
            int price = wareItem.AssetList[0].Value;
            
            string showText = string.Format(Strings.TXT_Recommend_Diamond, price, wareName);
            // On confirm, the bill goes through whichever panel is showing, with the car panel
            // taking priority. Cancelling only refreshes the panel through InitFocusMenu.
            Confirm.Show(root, showText, delegate () {
                if (isShowCar())
                {
                    Loading.Show(root);
                    RBHttpFacade.ShopNewBill(UI_Prefab_Car.GetComponent<RecommendCarScript>(), ShopNewBillResult, wareItem.WareNo);
                }
                else
                {
                    Loading.Show(root);
                    RBHttpFacade.ShopNewBill(UI_Prefab_Hero.GetComponent<RecommendHeroScript>(), ShopNewBillResult, wareItem.WareNo);
                }
            }, InitFocusMenu);
        }

        private static void RechargeCoin()
        {
            StaticWareItem wareItem = StaticCache.Instance.getShopWare(DataHolder.Instance().SDKCoinWareNo);
            string wareName = wareItem.WareName;
            int price = wareItem.AssetList[0].Value;

            string showText = string.Format(Strings.TXT_Recommend_Cash, price, wareName);
            // Same steps as RechargeDiamond, but with the coin ware and the cash prompt text.
            Confirm.Show(root, showText, delegate () {
                if (isShowCar())
                    RBHttpFacade.ShopNewBill(UI_Prefab_Car.GetComponent<RecommendCarScript>(), ShopNewBillResult, wareItem.WareNo);
                else
                    RBHttpFacade.ShopNewBill(UI_Prefab_Hero.GetComponent<RecommendHeroScript>(), ShopNewBillResult, wareItem.WareNo);
            }, InitFocusMenu);
        }

        #region 英雄购买
        private static void chargeRoleHandle()
        {
            buyRoleHandle(true);
        }

        /// <summary>
        /// On the first click chargeFlag is true, and the balance is checked against the first
        /// price asset. Example: a price of 50 against 30 diamonds opens RechargeDiamond, while
        /// against 60 it sends Hire. Retries after a payment pass false, so the request goes out
        /// and the server decides.
        /// </summary>
        private static void buyRoleHandle(bool chargeFlag)
        {
            StaticHeroItem heroItem = StaticCache.Instance.getHero(currentHeroNo);

            if (heroItem.AssetList != null && heroItem.AssetList.Count > 0)
            {
                StaticAssetItem asset = heroItem.AssetList[0];
                // Only asset type 1 is compared with the diamond balance; every other type is
                // compared with coins.
                if (1 == asset.AssetType)	//金砖
                {
                    if (chargeFlag && asset.Value > DataHolder.GetDiamond())
                    {
                        RechargeDiamond();
                    }
                    else
                    {
                        Loading.Show(root);
                        // The argument 1 asks for a hero hire; buyCarHandle sends 2 with a car
                        // number.
                        RBHttpFacade.Hire(UI_Prefab_Hero.GetComponent<RecommendHeroScript>(), HireResult, 1, currentHeroNo);
                    }
                }
                else
                {
                    if (chargeFlag && asset.Value > DataHolder.GetCoin())
                    {
                        RechargeCoin();
                    }
                    else
                    {
                        Loading.Show(root);
                        RBHttpFacade.Hire(UI_Prefab_Hero.GetComponent<RecommendHeroScript>(), HireResult, 1, currentHeroNo);
                    }
                }
            }
        }

        /// <summary>
        /// On success the bill id goes to StartPay. On failure the server message is shown and the
        /// panel is refreshed.
        /// </summary>
        private static void ShopNewBillResult(DTORig<DTOPayStart> dto)
        {
            Loading.Hide();
            if (dto.MsgCode != 0)
            {
                Alert.Show(root, StaticCache.Instance.GetMessageText(dto), InitFocusMenu, "UI", Alert.TYPE.WARN);
                return;
            }

            StartPay(dto.Data.BillId);
        }

        /// <summary>
        /// Applies the returned assets, then retries the purchase for whichever panel is showing,
        /// with the balance check skipped.
        /// </summary>
        private static void ShopPayResult(DTORig<DTOAssetList> dto)
        {
            Loading.Hide();
            if (dto.MsgCode != 0)
            {
                Alert.Show(root, StaticCache.Instance.GetMessageText(dto), InitFocusMenu, "UI", Alert.TYPE.WARN);
                return;
            }
            DataHolder.UpdateAsset(dto.Data.AssetList);
            
            if (isShowHero()) 
                buyRoleHandle(false);
            else
                buyCarHandle(false);
        }

        private static void StartPay(string billId)
        {
            string msg = string.Empty;
            // The last character of the bill id picks the SDK ware index. Example: an id ending in
            // "3" uses the coin index, and one ending in "5" uses the diamond index.
            int op = Convert.ToInt32(billId.Substring(billId.Length - 1, 1));	//最后一位标识充值类型
            int selIdx = 0;
            switch (op)
            {
                case 1:
                case 2:
                case 3:
                case 7:
                    selIdx = DataHolder.Instance().SDKCoinWareIdx;
                    break;
                default:
                    selIdx = DataHolder.Instance().SDKDiamondWareIdx;
                    break;
            }

            string openapiUrl = GlobalCache.Instance.Session.OpenApiUrl;
            string rid = GlobalCache.Instance.Session.rid.ToString("N");
            // The object names match the names Unity gives the instantiated prefabs, and "PostPay"
            // matches the public method below. Which pair is passed depends on the panel that is
            // showing.
            if (isShowHero())
                DorviNixApi.Pay(out msg, selIdx, billId, openapiUrl, rid, "recommend(Clone)", "PostPay");
            else
                DorviNixApi.Pay(out msg, selIdx, billId, openapiUrl, rid, "recommendCar(Clone)", "PostPay");
            // msg is filled through the out parameter. Any non-empty text is shown as a warning.
            if (!string.IsNullOrEmpty(msg))
            {
                Alert.Show(root, msg, InitFocusMenu, "UI", Alert.TYPE.WARN);
            }
        }

        /// <summary>
        /// State "0" continues; any other value only refreshes the panel. On success the role info
        /// is fetched again, so balances come from the server and not from the payment result.
        /// </summary>
        public static void PostPay(string state)
        {
            if (state != "0")
            {
                InitFocusMenu();
                return;
            }
            Loading.Show(root);
            if (isShowCar())
                RBHttpFacade.GetRoleInfo(UI_Prefab_Car.GetComponent<RecommendCarScript>(), SyncPay);
            else
                RBHttpFacade.GetRoleInfo(UI_Prefab_Hero.GetComponent<RecommendHeroScript>(), SyncPay);
        }

        /// <summary>
        /// Stores the refreshed assets, then retries the pending hero or car purchase with
        /// chargeFlag false.
        /// </summary>
        private static void SyncPay(DTORig<DTORoleInfo> dto)
        {
            Loading.Hide();
            if (dto.MsgCode != 0)
            {
                Alert.Show(root, StaticCache.Instance.GetMessageText(dto), InitFocusMenu, "UI", Alert.TYPE.WARN);
                return;
            }

            DataHolder.UpdateAsset(dto.Data.AssetList);

            if (isShowHero())
                buyRoleHandle(false);
            else
                buyCarHandle(false);
        }

        /// <summary>
        /// Utils.ShowShopError returns true when it has already handled an error. Only the first
        /// returned hero is used, and it is then made active through SetHeroOn. An empty hero list
        /// ends here with the panel still shown.
        /// </summary>
        private static void HireResult(DTORig<DTORoleDetail> result)
        {
            Loading.Hide();
            if (Utils.ShowShopError(result, root, InitFocusMenu))
                return;

            DataHolder.UpdateAsset(result.Data.AssetList);

            List<DTOHeroItem> heroList = result.Data.HeroList;
            if (heroList == null || heroList.Count <= 0)
                return;

            DTOHeroItem item = heroList[0];

            DataHolder.UpdateHeroItem(item);
                        
            RBHttpFacade.SetHeroOn(UI_Prefab_Hero.GetComponent<RecommendHeroScript>(), SetResult, item.HeroId);
        }

        /// <summary>
        /// On success the equipped hero is written into the basic info, and the car offer follows
        /// even if the list is empty. On error the alert refreshes CreateRoleUI's menu instead of
        /// this panel.
        /// </summary>
        private static void SetResult(DTORig<DTORoleDetail> result)
        {
            int msgType = result.MsgCode;
            if (msgType == 0)
            {
                List<DTOHeroItem> heroList = result.Data.HeroList;
                if (heroList != null && heroList.Count > 0)
                {
                    int heroNo = heroList[0].HeroNo;
                    DataHolder.GetUserBasicInfo().RoleInfo.OnHeroNo = heroNo;
                    DataHolder.GetUserBasicInfo().HeroInfo = heroList[0];
                }
                
                recommendCar();
            }
            else
            {
                Alert.Show(root, StaticCache.Instance.GetMessageText(result), () => {
                    BearUIController.instance.CreatePanel.GetComponent<CreateRoleUI>().UpdateFocusMenu();
                }, "UI", Alert.TYPE.WARN);
            }
        }

        /// <summary>
        /// Refreshes whichever panel is showing, hero first, and does nothing when neither is
        /// shown.
        /// </summary>
        private static void InitFocusMenu()
        {
            if (isShowHero())
            {
                UI_Prefab_Hero.GetComponent<RecommendHeroScript>().UpdateView();
            }
            else if (isShowCar())
            {
                UI_Prefab_Car.GetComponent<RecommendCarScript>().UpdateView();
            }
        }
        #endregion

        #region 车辆购买
        /// <summary>
        /// Picks the first car, in static list order, that the user does not own and whose CarNo is
        /// above the current car's. Example: current car 3, owned 3 and 5, list 1 to 6 gives 4. If
        /// nothing matches, both panels are hidden and continue is called.
        /// </summary>
        private static void recommendCar()
        {
            List<StaticCarItem> cars = StaticCache.Instance.Data.CarList;
            List<DTOCarItem> userCars = DataHolder.GetUserDetailInfo().CarList;
            int carNo = -1;

            foreach (StaticCarItem stcItem in cars)
            {
                DTOCarItem carItem = DataHolder.getCarByNo(stcItem.CarNo);
                if (null == carItem && stcItem.CarNo > DataHolder.GetUserBasicInfo().CarInfo.CarNo)
                {
                    carNo = stcItem.CarNo;
                    break;
                }
            }

            if (-1 == carNo)
            {
                NGUITools.SetActive(UI_Prefab_Car, false);
                NGUITools.SetActive(UI_Prefab_Hero, false);
                if (continueCallBack != null)
                    continueCallBack();
            }
            else
            {
                currentCarNo = carNo;
                // "Go" on the car panel ends the flow through continue, and close calls ignore.
                ShowCar(chargeCarHandle, () => {
                    NGUITools.SetActive(UI_Prefab_Car, false);
                    if (continueCallBack != null)
                        continueCallBack();
                }, () => {
                    NGUITools.SetActive(UI_Prefab_Car, false);
                    if (ignoreCallBack != null)
                        ignoreCallBack();
                }, currentCarNo);
            }
        }

        private static void chargeCarHandle()
        {
            buyCarHandle(true);
        }

        /// <summary>
        /// Same balance and recharge logic as buyRoleHandle, but it sends Hire type 2 with
        /// currentCarNo.
        /// </summary>
        private static void buyCarHandle(bool chargeFlag)
        {
            StaticCarItem carItem = StaticCache.Instance.getCar(currentCarNo);

            if (carItem.AssetList != null && carItem.AssetList.Count > 0)
            {
                StaticAssetItem asset = carItem.AssetList[0];
                if (1 == asset.AssetType)	//金砖
                {
                    if (chargeFlag && asset.Value > DataHolder.GetDiamond())
                    {
                        RechargeDiamond();
                    }
                    else
                    {
                        Loading.Show(root);
                        RBHttpFacade.Hire(UI_Prefab_Car.GetComponent<RecommendCarScript>(), HireCarResult, 2, currentCarNo);
                    }
                }
                else
                {
                    if (chargeFlag && asset.Value > DataHolder.GetCoin())
                    {
                        RechargeCoin();
                    }
                    else
                    {
                        Loading.Show(root);
                        RBHttpFacade.Hire(UI_Prefab_Car.GetComponent<RecommendCarScript>(), HireCarResult, 2, currentCarNo);
                    }
                }
            }
        }

        /// <summary>
        /// Assets are applied only when at least one car came back, and the first car is then made
        /// active through SetCarOn.
        /// </summary>
        private static void HireCarResult(DTORig<DTORoleDetail> result)
        {
            Loading.Hide();
            if (Utils.ShowShopError(result, root, InitFocusMenu))
                return;

            List<DTOCarItem> carList = result.Data.CarList;
            if (carList == null || carList.Count <= 0)
                return;
            
            DataHolder.UpdateAsset(result.Data.AssetList);
            
            DTOCarItem item = carList[0];
            

            DataHolder.UpdateCarItem(item);

            RBHttpFacade.SetCarOn(UI_Prefab_Car.GetComponent<RecommendCarScript>(), SetCarResult, item.CarId);
        }

        /// <summary>
        /// On success the active car number and car item are stored, the panel is hidden and
        /// continue is called. On error the alert refreshes the panel so the user can retry.
        /// </summary>
        private static void SetCarResult(DTORig<DTORoleDetail> result)
        {
            int msgType = result.MsgCode;
            if (msgType == 0)
            {
                List<DTOCarItem> carList = result.Data.CarList;
                if (carList != null && carList.Count > 0)
                {
                    int carNo = carList[0].CarNo;
                    DataHolder.GetUserBasicInfo().RoleInfo.OnCarNo = carNo;
                    DataHolder.UpdateCarItem(carList[0]);
                }

                NGUITools.SetActive(UI_Prefab_Car, false);
                if (continueCallBack != null)
                    continueCallBack();
            }
            else
            {
                Alert.Show(root, StaticCache.Instance.GetMessageText(result), InitFocusMenu, "UI", Alert.TYPE.WARN);
            }
        }
        #endregion

        /// <summary>
        /// Returns early when the panel is already showing, so the existing callbacks are kept. The
        /// panel is moved under the root on every call at z -1000. The car panel is hidden so only
        /// one panel is active, which the other methods rely on to pick their target.
        /// </summary>
        public static void ShowHero(Action buyHandle, Action goHandle, Action closeHandle, int num = 1, string layerName = "UI")
		{
            if (isShowHero())
                return;

			if (UI_Prefab_Hero == null) 
			{
				//加载UI
				GameObject prefab = Resources.Load<GameObject>("UIPrefab/recommend");
				if(prefab != null)
				{
					UI_Prefab_Hero = (GameObject)GameObject.Instantiate(prefab);
				}
			}
            
            UI_Prefab_Hero.layer = LayerMask.NameToLayer(layerName);
            NGUITools.SetActive(UI_Prefab_Hero, true); 
			Utils.AddChildToTarget(root, UI_Prefab_Hero.transform);  
			UI_Prefab_Hero.transform.localPosition = new Vector3(0, 0, -1000);
            UI_Prefab_Hero.GetComponent<RecommendHeroScript>().SetMsgAndCallBack(buyHandle, goHandle, closeHandle, num);

            //英雄显示，则隐藏汽车
            if (isShowCar())
                NGUITools.SetActive(UI_Prefab_Car, false);
		}

        /// <summary>
        /// Same as ShowHero for the car panel, loaded from "UIPrefab/recommendCar". It hides the
        /// hero panel after being shown.
        /// </summary>
        public static void ShowCar(Action buyHandle, Action goHandle, Action closeHandle, int num = 1, string layerName = "UI")
		{
            if (isShowCar())
                return;
            
			if (UI_Prefab_Car == null) 
			{
				//加载UI
				GameObject prefab = Resources.Load<GameObject>("UIPrefab/recommendCar");
				if(prefab != null)
				{
					UI_Prefab_Car = (GameObject)GameObject.Instantiate(prefab);
				}
			}
            
            UI_Prefab_Car.layer = LayerMask.NameToLayer(layerName);
            NGUITools.SetActive(UI_Prefab_Car, true); 
			Utils.AddChildToTarget(root, UI_Prefab_Car.transform);  
			UI_Prefab_Car.transform.localPosition = new Vector3(0, 0, -1000);
            UI_Prefab_Car.GetComponent<RecommendCarScript>().SetMsgAndCallBack(buyHandle, goHandle, closeHandle, num);

            //车辆显示，则隐藏英雄
            if (isShowHero())
                NGUITools.SetActive(UI_Prefab_Hero, false);
        }

        /// <summary>
        /// Uses activeSelf rather than activeInHierarchy, so the panel counts as showing even when
        /// its parent is inactive.
        /// </summary>
        public static bool isShowCar()
        {
            return UI_Prefab_Car != null && UI_Prefab_Car.activeSelf;
        }

        public static bool isShowHero()
        {
            return UI_Prefab_Hero != null && UI_Prefab_Hero.activeSelf;
        }

        /// <summary>
        /// Hides at most one panel, car first. ShowHero and ShowCar each hide the other panel, so
        /// normally only one is active.
        /// </summary>
        public static void Close()
        {
            if (isShowCar())
            {
                NGUITools.SetActive(UI_Prefab_Car, false);
            }
            else if (isShowHero())
            {
                NGUITools.SetActive(UI_Prefab_Hero, false);
            }
        }
	}
}
