/*
 * Shares one focus-marker instance, loaded lazily from "UIPrefab/FocusMenu", through static
 * fields. Two Show overloads place it either over a target object or at a given local position.
 * Both re-parent it under Root, set depth 1000 and the layer, and activate it. The target overload
 * records TargetObj for GetFocusTarget, and the position overload clears it. Hide only deactivates
 * the instance and keeps it for reuse.
 */
using UnityEngine;

public class FocusMenu : MonoBehaviour
{
    public static string Focus_ViewId = string.Empty;
    private static GameObject UI_Prefab;
    /// <summary>
    /// This is null after the position overload was last used.
    /// </summary>
    private static GameObject Target;
    public static Transform UI_Root;


    public FocusMenu()
    {
    }
    public static void Hide()
    {
        // Unity's bool conversion is false for both null and destroyed objects.
        if (UI_Prefab)
        {
            UI_Prefab.SetActive(false);
        }
    }



    public static GameObject Show(Transform Root, GameObject TargetObj, string layerName = "UI")
    {
        UI_Root = Root;
        Target = TargetObj;
        if (UI_Prefab == null)
        {
            GameObject Prefab = Resources.Load<GameObject>("UIPrefab/FocusMenu");
            if (Prefab != null)
            {
                UI_Prefab = GameObject.Instantiate(Prefab) as GameObject;
            }
        }
        // Depth 1000 sits above the confirm dialog's 999, so the marker draws over it.
        UI_Prefab.GetComponent<UIPanel>().depth = 1000;
        UI_Prefab.layer = LayerMask.NameToLayer(layerName);
        NGUITools.SetActive(UI_Prefab, true);
        Utils.AddChildToTarget(Root, UI_Prefab.transform);
        float posX = TargetObj.transform.localPosition.x;
        float posY = TargetObj.transform.localPosition.y;
        Vector3 localPosition = new Vector3(posX, posY, TargetObj.transform.localPosition.z);
        // This converts the target's local position through its parent into world space, so the
        // marker lands on the target even though it is parented under Root. TargetObj must have a
        // parent.
        Vector3 worldPosition = TargetObj.transform.parent.TransformPoint(localPosition);
        UI_Prefab.transform.position = worldPosition;
        return UI_Prefab;
    }

    public static GameObject Show(Transform Root, Vector3 position, string layerName = "UI")
    {
        UI_Root = Root;
        Target = null;
        if (UI_Prefab == null)
        {
            GameObject Prefab = Resources.Load<GameObject>("UIPrefab/FocusMenu");
            if (Prefab != null)
            {
                UI_Prefab = GameObject.Instantiate(Prefab) as GameObject;
            }
        }
        UI_Prefab.GetComponent<UIPanel>().depth = 1000;
        UI_Prefab.layer = LayerMask.NameToLayer(layerName);
        NGUITools.SetActive(UI_Prefab, true);
        Utils.AddChildToTarget(Root, UI_Prefab.transform);
        // Unlike the target overload, the given value is applied as a local position with no
        // conversion.
        UI_Prefab.transform.localPosition = position;
        return UI_Prefab;
    }

    public static GameObject GetFocusTarget()
    {
        return Target;
    }
}
