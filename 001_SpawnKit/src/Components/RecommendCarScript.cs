/*
 * Shows a recommended car: SetMsgAndCallBack clears the panel, looks up the car config by its
 * 1-based number, shows the matching model and a pitch line built from the car name, and flags
 * when the first listed price exceeds the player's diamonds or coins. Buy and go come either from
 * clicks on the two buttons, wired only while the panel is enabled, or from OK on the focused
 * button. Up and down keys move focus between the two buttons, and Escape hides the panel before
 * running the close callback.
 */
using UnityEngine;
using System;
using PelreBex.Data;

namespace Components
{
    public class RecommendCarScript : BaseUI
    {
        public GameObject goButton;
        public GameObject buyButton;

        public GameObject diamondTip;
        public GameObject coinTip;

        public UILabel tip;

        /// <summary>
        /// Car models indexed from zero; car number n shows element n - 1.
        /// </summary>
        public GameObject[] PlayerCars;

        public Action buyCallBack;
        public Action goCallBack;
        public Action closeCallBack;

        /// <summary>
        /// 1-based car number; SetMsgAndCallBack uses it as PlayerCars[num - 1], so it must lie
        /// between 1 and PlayerCars.Length.
        /// </summary>
        public int num = 1;

        private void Awake()
        {
            viewId = "recommendCarScript";

            diamondTip.SetActive(false);
            coinTip.SetActive(false);

            clearModels();
        }

        private void clearModels()
        {
            foreach (GameObject go in PlayerCars)
            {
                go.SetActive(false);
            }
        }

        /// <summary>
        /// Pairs with OnEnable so reopening the panel never stacks a second handler on either
        /// button.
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
        /// Each call overwrites the earlier callbacks; a null callback leaves that action doing
        /// nothing but hiding FocusMenu.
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

            PelreBex.Data.Transfer.StaticCarItem conf = UnityFrame.Cache.StaticCache.Instance.getCar(num);

            if (conf != null)
            {
                tip.text = "驾驶" + conf.CarName + "，让你体验真正的速度与激情！";
                PlayerCars[num - 1].SetActive(true);

                // Only the first asset is checked. For example, a price of 500 diamonds against a
                // balance of 300 shows diamondTip, while a coin price can show only coinTip, never
                // both.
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
            // Focus starts on the buy button even when no config was found.
            UpdateFocusPosition(buyButton, LayerMask.LayerToName(gameObject.layer));
        }

        public void PostPay(string state)
        {
            Recommend.PostPay(state);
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
            // With only two buttons, up and down both just move focus to the other one.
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
            // Deactivating first also fires OnDisable, which drops the click handlers before
            // closeCallBack runs.
            NGUITools.SetActive(gameObject, false);
            if (closeCallBack != null)
            {
                closeCallBack();
            }
        }

        public override void keyOkHandle()
        {
            base.keyOkHandle();
            // Any focus other than buyButton, including none, runs the go action.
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
