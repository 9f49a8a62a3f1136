/*
 * Lazily creates one confirm dialog from the Resources prefab "UIPrefab/confirm", keeps it in a
 * static field and reuses that same instance on every call. Show re-parents it under the given
 * root, sets its depth, layer and position, and passes the message, callbacks and cancel-button
 * choice to its ConfirmScript component. IsShow and Close read and toggle that same instance.
 */
using System;
using UnityEngine;

namespace Components
{
    public class Confirm
    {
        private static GameObject UI_Prefab;

        public static void Show(Transform root, string message, Action okHandler, Action cancelHandle = null, bool showCancelButton = true, string layerName = "UI", string okText = "", string cancelText = "", bool enableCacelKey = true)
        {
            Debug.Log("UI_Prefab = " + UI_Prefab);
            if (UI_Prefab == null)
            {
                GameObject Prefab = Resources.Load<GameObject>("UIPrefab/confirm");
                if (Prefab != null)
                {
                    UI_Prefab = GameObject.Instantiate(Prefab) as GameObject;
                }
            }
            UI_Prefab.GetComponent<UIPanel>().depth = 999;
            UI_Prefab.layer = LayerMask.NameToLayer(layerName);
            NGUITools.SetActive(UI_Prefab, true);
            Utils.AddChildToTarget(root, UI_Prefab.transform);
            UI_Prefab.transform.localPosition = new Vector3(0, 0, -1500);
            UI_Prefab.GetComponent<ConfirmScript>().SetMsgAndCallBack(message, okHandler, cancelHandle, okText, cancelText, enableCacelKey);
            // This runs after the layer is assigned, because ShowCancelButton reads
            // gameObject.layer to place the focus marker.
            UI_Prefab.GetComponent<ConfirmScript>().ShowCancelButton(showCancelButton);
        }

        public static bool IsShow()
        {
            // This is false before the first Show, and also after the dialog deactivates itself
            // when a button is chosen.
            return UI_Prefab != null && UI_Prefab.activeSelf;
        }

        public static void Close()
        {
            if (IsShow())
            {
                NGUITools.SetActive(UI_Prefab, false);
            }
        }
    }
}
