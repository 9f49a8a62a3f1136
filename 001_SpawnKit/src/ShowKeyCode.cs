/*
 * Debug overlay that reports input. Update records whether any key was pressed, the last KeyCode
 * pressed, and a direction or OK/Cancel name read from the axes. OnGUI draws these in a 200×200
 * area near the top left, green once a key has been pressed.
 */
using UnityEngine;

public class ShowKeyCode : MonoBehaviour {

    private bool anyKey = false;
    private KeyCode evtKey;
    private KeyCode enumKey;
    private string standKey = string.Empty;
    private string crossKey = string.Empty;
    private string showText = string.Empty;

    private Rect rect;

    void Awake()
    {
        rect = new Rect(0, 50, 200, 200);
    }

    void OnGUI() {
        Event keyEvent = Event.current;
        if (null != keyEvent && keyEvent.isKey) {
            evtKey = keyEvent.keyCode;
        }
        showText = string.Format("AnyKey:{0}\nEventKey:{1}\nEnumKey:{2}\nStandKey:{3}", anyKey, evtKey, enumKey, standKey);

        GUI.skin.label.normal.textColor = anyKey ? Color.green : Color.red;
        GUILayout.BeginArea(rect);
        GUILayout.Label(showText);
        GUILayout.EndArea();
    }

    void Update()
    {
        if (Input.anyKeyDown) {
            // Latched and never reset, so the label stays green after the first key press.
            anyKey = true;
        }

        // When several keys go down in one frame, the highest code wins.
        for (int i = 0; i <= 569; ++i)
        {
            if (Input.GetKeyDown((KeyCode)i)) {
                enumKey = (KeyCode)i;
            }
        }

        float tmpH = Input.GetAxisRaw("Horizontal");
        float tmpV = Input.GetAxisRaw("Vertical");
        if (tmpH < 0) {
            standKey = "Left";
        }else if (tmpH > 0) {
            standKey = "Right";
        }
        // Later checks override earlier ones: vertical over horizontal, and Submit and Cancel over
        // both. The value stays after the key is released.
        if (tmpV < 0) {
            standKey = "Down";
        }else if (tmpV > 0) {
            standKey = "Up";
        }

        if (Input.GetAxisRaw("Submit") > 0) {
            standKey = "Ok";
        }
        if (Input.GetAxisRaw("Cancel")> 0) {
            standKey = "Cancel";
        }

    }
}
