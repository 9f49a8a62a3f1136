/*
 * Shows a recommended hero: SetMsgAndCallBack clears the panel, looks up the hero config by its
 * 1-based number, shows that hero's model and a pitch line built from its name, and flags a
 * shortfall of diamonds or coins against the first listed price. Click handlers on the go and buy
 * buttons exist only while the panel is enabled, and the OK key runs whichever action has focus.
 * Both paths hide FocusMenu before calling the caller's callback, and Escape deactivates the panel
 * and then calls the close callback.
 */
using UnityEngine;
using System;
using PelreBex.Data;

namespace Components
{
    public class RecommendHeroScript : BaseUI
    {
        public GameObject goButton;
        public GameObject buyButton;

        public GameObject diamondTip;
        public GameObject coinTip;

        public UILabel tip;

        /// <summary>
        /// Hero models in number order; hero n is element n - 1.
        /// </summary>
        public GameObject[] PlayerHeros;

        public Action buyCallBack;
        public Action goCallBack;
        public Action closeCallBack;

        /// <summary>
        /// 1-based hero number; it indexes PlayerHeros[num - 1], so it must be within
        /// 1..PlayerHeros.Length.
        /// </summary>
        public int num = 1;

        private void Awake()
        {
            viewId = "recommendHeroScript";

            diamondTip.SetActive(false);
            coinTip.SetActive(false);

            clearModels();
        }

        private void clearModels()
        {
            foreach (GameObject go in PlayerHeros)
            {
                go.SetActive(false);
            }
        }

        public void PostPay(string state)
        {
            Recommend.PostPay(state);
        }

        /// <summary>
        /// Removing the handlers here balances OnEnable, so each enable adds exactly one handler
        /// per button.
        /// </summary>
        void OnDisable()
        {
            UIEventListener.Get(goButton).onClick -= goHandle;
            UIEventListener.Get(buyButton).onClick -= buyHandle;
        }

        void OnEnable()
        {
            UIEventListener.Get(goButton).onClick += goHandle;
            UIEventListener.Get(buyButton).onClick += buyHandle;
        }

        /// <summary>
        /// Clearing models and both tips before the lookup keeps nothing from an earlier hero on
        /// screen, even if the config lookup returns null.
        /// </summary>
        public void SetMsgAndCallBack(Action Buy_Handle, Action go_Handle, Action close_Handle, int Num = 1)
        {
            num = Num;
            buyCallBack = Buy_Handle;
            goCallBack = go_Handle;
            closeCallBack = close_Handle;

            clearModels();

            diamondTip.SetActive(false);
            coinTip.SetActive(false);

            PelreBex.Data.Transfer.StaticHeroItem conf = UnityFrame.Cache.StaticCache.Instance.getHero(num);

            if (conf != null)
            {
                tip.text = conf.HeroName + "想要加入你的队伍！英雄！让我来助你一臂之力吧！";
                PlayerHeros[num - 1].SetActive(true);

                // Diamond is tested before coin and only the first asset counts. For example, a
                // 2000-coin price with a balance of 1500 shows coinTip only.
                if (conf.AssetList != null && conf.AssetList.Count > 0)
                {
                    PelreBex.Data.Transfer.StaticAssetItem asset = conf.AssetList[0];
                    if (asset.AssetType == (int)EnumAssetType.Diamond && asset.Value > DataHolder.GetDiamond())
                    {
                        diamondTip.SetActive(true);
                    }
                    else if (asset.AssetType == (int)EnumAssetType.Coin && asset.Value > DataHolder.GetCoin())
                    {
                        coinTip.SetActive(true);
                    }
                }
            }
            // The buy button always gets the initial focus.
            UpdateFocusPosition(buyButton, LayerMask.LayerToName(gameObject.layer));
        }

        private void buyHandle(GameObject go = null)
        {
            FocusMenu.Hide();
            if (buyCallBack != null)
            {
                buyCallBack();
            }
        }

        private void goHandle(GameObject go = null)
        {
            FocusMenu.Hide();
            if (goCallBack != null)
            {
                goCallBack();
            }
        }

        public override void keyUpHandle()
        {
            base.keyUpHandle();
            // Either arrow key toggles focus, since only two buttons exist.
            UpdateView();
        }

        public override void keyDownHandle()
        {
            base.keyDownHandle();
            UpdateView();
        }

        public override void keyEscapeHandle()
        {
            base.keyEscapeHandle();
            FocusMenu.Hide();
            // OnDisable fires here too, so the clicks are unhooked before closeCallBack runs.
            NGUITools.SetActive(gameObject, false);
            if (closeCallBack != null)
            {
                closeCallBack();
            }
        }

        public override void keyOkHandle()
        {
            base.keyOkHandle();
            // Focus on anything but buyButton falls through to the go action.
            if (lastButton == buyButton)
            {
                buyHandle();
            }
            else
            {
                goHandle();
            }
        }

        public void UpdateView()
        {
            if (lastButton == buyButton)
            {
                UpdateFocusPosition(goButton, LayerMask.LayerToName(gameObject.layer));
            }
            else
            {
                UpdateFocusPosition(buyButton, LayerMask.LayerToName(gameObject.layer));
            }
        }

        void Start()
        {

        }

        // Update is called once per frame
        public override void Update()
        {
            base.Update();
        }
    }
}
