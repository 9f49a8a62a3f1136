// Stand-in for NGUI's UICamera (the Unity asset NGUI): the camera that sends touch messages
// (OnClick, OnDrag) to UI objects. currentTouch is the touch being handled; a handler may set its
// clickNotification to None so the touch ends without a click (whoever sends the clicks checks it).
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ClickNotification
    {
        None,
        Always,
        BasedOnDelta,
    }

    public class MouseOrTouch
    {
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    public static MouseOrTouch currentTouch = new MouseOrTouch();
}
