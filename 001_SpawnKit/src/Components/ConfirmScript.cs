/*
 * Drives the confirm prefab: it shows a message, picks button sprites by label text, and runs the
 * ok or cancel callback before deactivating its own GameObject. Click handlers are attached in
 * OnEnable and removed in OnDisable, so each activation subscribes exactly once. Keyboard input
 * arrives through the inherited BaseUI overrides. Left and right move the focus marker between the
 * buttons through UpdateView. OK runs whichever button lastButton names. Escape cancels, or
 * confirms when there is no cancel button, unless it was turned off. The focus marker is placed
 * with the inherited UpdateFocusPosition, and FocusMenu is hidden whenever a choice completes.
 */
using UnityEngine;
using System;

namespace Components
{
    public class ConfirmScript : BaseUI
    {
        public RaycastHit hit;
        public UILabel messageTF;
        public GameObject okButton;
        public GameObject cancelButton;
        public Action okCallBack;
        public Action cancelCallBack;
        /// <summary>
        /// These are the layout positions read in Awake, so ShowCancelButton can put both buttons
        /// back after centring a lone ok button.
        /// </summary>
        public Vector3 oldOkPosition;
        public Vector3 oldCancelPosition;

        /// <summary>
        /// When false, keyEscapeHandle returns at once and Escape does nothing.
        /// </summary>
        private bool cancelKey = true;
        private Boolean isFocusOkButton = true;
        void Awake()
        {
            viewId = "confirm";
            messageTF.color = Color.black;
            messageTF.text = string.Empty;
            // These are captured before any ShowCancelButton call can move the buttons.
            oldOkPosition = okButton.transform.localPosition;
            oldCancelPosition = cancelButton.transform.localPosition;
        }

        void MouseUp(Vector3 pos)
        {
            Debug.Log("mousePosition = " + pos.ToString());
        }
        // Use this for initialization
        void Start()
        {

        }

        void OnDisable()
        {
            // This removes what OnEnable added, so reopening the dialog does not stack duplicate
            // click handlers.
            UIEventListener.Get(okButton).onClick -= okHandle;
            UIEventListener.Get(cancelButton).onClick -= cancelHandle;
        }

        void OnEnable()
        {
            UIEventListener.Get(okButton).onClick += okHandle;
            UIEventListener.Get(cancelButton).onClick += cancelHandle;
        }

        /// <summary>
        /// The default null parameter lets the keyboard paths call this directly, while the
        /// signature still fits UIEventListener's onClick.
        /// </summary>
        void okHandle(GameObject go = null)
        {
            FocusMenu.Hide();
            if (okCallBack != null)
            {
                okCallBack();
            }
            // Deactivating here fires OnDisable, which unsubscribes both click handlers until the
            // next Show enables the dialog.
            NGUITools.SetActive(gameObject, false);
        }

        void cancelHandle(GameObject go = null)
        {
            FocusMenu.Hide();
            if (cancelCallBack != null)
            {
                cancelCallBack();
            }
            NGUITools.SetActive(gameObject, false);
        }

        public void ShowCancelButton(bool value)
        {
            cancelButton.SetActive(value);
            if (!value)
            {
                // A lone ok button moves to (0, -60, 0); the hidden cancel button keeps its
                // position.
                okButton.transform.localPosition = new Vector3(0, -60, 0);
            }
            else
            {
                okButton.transform.localPosition = oldOkPosition;
                cancelButton.transform.localPosition = oldCancelPosition;
            }
            // Focus goes to ok when isFocusOkButton is set or cancel is hidden, and to cancel
            // otherwise.
            if (isFocusOkButton || !cancelButton.activeSelf)
            {
                UpdateFocusPosition(okButton, LayerMask.LayerToName(gameObject.layer));
            }
            else
            {
                UpdateFocusPosition(cancelButton, LayerMask.LayerToName(gameObject.layer));
            }
        }

        void UpdateView()
        {
            // With only one button visible, focus stays on ok.
            if (!cancelButton.activeSelf)
            {
                UpdateFocusPosition(okButton, LayerMask.LayerToName(gameObject.layer));
            }
            else
            {
                // With two buttons, focus toggles. If lastButton is cancel, a left or right press
                // moves focus to ok; in any other case it moves to cancel.
                if (lastButton == cancelButton)
                {
                    UpdateFocusPosition(okButton, LayerMask.LayerToName(gameObject.layer));
                }
                else
                {
                    UpdateFocusPosition(cancelButton, LayerMask.LayerToName(gameObject.layer));
                }
            }
        }

        public void SetMsgAndCallBack(string message, Action okHandler, Action Cancel_Handler, string okText = "", string cancelText = "", bool enableCacelKey = true)
        {
            messageTF.text = message;
            okCallBack = okHandler;
            cancelCallBack = Cancel_Handler;
            cancelKey = enableCacelKey;
            #region 设置按钮
            // The text only selects a sprite by exact match. Any other value, including the empty
            // default, gets the generic popup sprite.
            if (okText == "立即维修")
            {
                okButton.GetComponent<UISprite>().spriteName = "repairButton";
            }
            else if (okText == "立即补充")
            {
                okButton.GetComponent<UISprite>().spriteName = "addButton";
            }
            else
            {
                okButton.GetComponent<UISprite>().spriteName = "popupOkButton";
            }

            if (cancelText == "继续比赛")
            {
                cancelButton.GetComponent<UISprite>().spriteName = "continueButton";
            }
            else if (cancelText == "结算奖励")
            {
                cancelButton.GetComponent<UISprite>().spriteName = "overButton";
            }
            else
            {
                cancelButton.GetComponent<UISprite>().spriteName = "popupCancelButton";
            }
            // Only the ok sprite is resized to its native size; the cancel sprite keeps its
            // current dimensions.
            okButton.GetComponent<UISprite>().MakePixelPerfect();
            #endregion
        }

        public override void keyLeftHandle()
        {
            base.keyLeftHandle();
            UpdateView();
        }

        public override void keyRightHandle()
        {
            base.keyRightHandle();
            UpdateView();
        }

        public override void keyEscapeHandle()
        {
            if (!cancelKey)
            {
                return;
            }
            base.keyEscapeHandle();
            // With no cancel button, Escape confirms instead, so the dialog can still be
            // dismissed.
            if (!cancelButton.activeSelf)
            {
                okHandle();
            }
            else
            {
                cancelHandle();
            }
        }

        public override void keyOkHandle()
        {
            base.keyOkHandle();
            // Any lastButton other than okButton, including null, runs the cancel path.
            if (lastButton == okButton)
            {
                okHandle();
            }
            else
            {
                cancelHandle();
            }
        }

        public override void Update()
        {
            base.Update();
            // GetKeyDown fires on the press, not the release, and this only logs the mouse
            // position.
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                MouseUp(Input.mousePosition);
            }
        }
    }
}
