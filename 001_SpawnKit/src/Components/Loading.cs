/*
 * Keeps a static loading flag: Show only sets the flag and creates no UI. Hide deactivates
 * UI_Prefab if it exists and is active, then clears the flag, which IsShow reports.
 */
using UnityEngine;

namespace Components
{
    public class Loading
    {
        static bool IsShowLoading = false;

        static GameObject UI_Prefab = null;

        public static void Show(Transform root, string layerName = "UI")
        {
            IsShowLoading = true;
        }

        public static void Hide()
        {
            if (UI_Prefab != null && UI_Prefab.activeSelf)
            {
                NGUITools.SetActive(UI_Prefab, false);
            }
            IsShowLoading = false;
        }

        public static bool IsShow()
        {
            return IsShowLoading;
        }
    }
}
