/*
 * Base class for menu screens driven by keyboard and axis input. Each frame, Update turns a fresh
 * key press or a new stick direction into one call of a virtual handler (left, right, up, down, OK
 * or escape), which subclasses override. Input is ignored unless the object is active, no loading
 * screen is shown, and FocusMenu.Focus_ViewId matches this view's viewId. UpdateFocusPosition sets
 * that id when it moves the focus highlight. The raw and new axis fields carry the last direction
 * from frame to frame, so a held direction fires only once.
 */
using UnityEngine;

public class BaseUI : MonoBehaviour {

    protected GameObject lastButton;
	protected string viewId = "baseUI";
    
    public BaseUI() { }

    /// <summary>
    /// Stores the target and, when it is not null, moves the highlight onto it and claims input for
    /// this view. A null target only clears lastButton and leaves input with whichever view held
    /// it.
    /// </summary>
    protected virtual void UpdateFocusPosition(GameObject MenuObj, string LayerName = "UI") {
        lastButton = MenuObj;
        if (lastButton != null)
        {
            FocusMenu.Show(transform.parent, lastButton, LayerName);
			FocusMenu.Focus_ViewId = viewId;
        }
    }

    public virtual void keyDownHandle() {
        SoundManager2.instance.PlaySound(0, false);
    }

    public virtual void keyUpHandle() {
        SoundManager2.instance.PlaySound(0, false);
    }

    public virtual void keyLeftHandle() {
        SoundManager2.instance.PlaySound(0, false);
    }

    public virtual void keyEscapeHandle() {
    }

    public virtual void keyRightHandle() {
        SoundManager2.instance.PlaySound(0, false);
    }

    public virtual void keyOkHandle() {
    }

    bool anyKeyInput;
    float hInputRaw;
    float hInputNew;
    float vInputRaw;
    float vInputNew;

    public virtual void Update()
    {
        anyKeyInput = Input.anyKeyDown;
        if (anyKeyInput) {

            if (!gameObject.activeSelf 
                || Components.Loading.IsShow()
                || FocusMenu.Focus_ViewId != viewId)
            {
                return;
            }
            if (Utils.isCancelKey())
            {
                keyEscapeHandle();
            }
            else if (Utils.isOkKey())
            {
                // In the Menu scene, OK while the repair button has top focus is left to
                // BearUIController.Update, which opens the repair dialog, so this screen does not
                // also act on the same press.
                if (Application.loadedLevelName == EnumScene.Menu.ToString() && (BearUIController.instance.HasTopFocus())) 
                {
                    return;
                }
                keyOkHandle();
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                // Recording the direction lets the reset at the end set hInputRaw to -1. So if the
                // same press also shows on the Horizontal axis next frame, no second keyLeftHandle
                // call follows.
                hInputNew = -1f;
                keyLeftHandle();
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                hInputNew = 1f;
                keyRightHandle();
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                vInputNew = -1f;
                keyDownHandle();
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                vInputNew = 1f;
                keyUpHandle();
            }
        }
        else {

            hInputNew = Input.GetAxisRaw("Horizontal");
            if (hInputNew != 0f) {

                if (!gameObject.activeSelf
                    || Components.Loading.IsShow()
                    || FocusMenu.Focus_ViewId != viewId)
                {
                    return;
                }

                // Edge detection: an axis held at -1 for several frames calls keyLeftHandle on the
                // first frame only, because hInputRaw is -1 from then on; flipping straight to +1
                // fires keyRightHandle.
                if (hInputNew < 0 && hInputRaw >= 0) {
                    keyLeftHandle();
                }else if (hInputNew > 0 && hInputRaw <= 0) {
                    keyRightHandle();
                }
                hInputRaw = hInputNew;
                hInputNew = 0f;
                // Returning here skips the vertical axis and the reset below for this frame, so
                // horizontal wins while both axes are held.
                return;
            }

            vInputNew = Input.GetAxisRaw("Vertical");
            if (vInputNew != 0f) {

                if (!gameObject.activeSelf
                    || Components.Loading.IsShow()
                    || FocusMenu.Focus_ViewId != viewId)
                {
                    return;
                }

                if (vInputNew < 0 && vInputRaw >= 0) {
                    keyDownHandle();
                }else if (vInputNew > 0 && vInputRaw <= 0) {
                    keyUpHandle();
                }
                vInputRaw = vInputNew;
                vInputNew = 0f;
                return;
            }

        }

        // Reached on key-down frames and when both axes read 0. In the latter case this zeroes the
        // stored direction, so the next push fires again.
        if (hInputRaw != hInputNew)
        {
            hInputRaw = hInputNew;
        }
        if (vInputRaw != vInputNew) {
            vInputRaw = vInputNew;
        }
    }
}
