// Stand-in for the Unity engine's immediate-mode GUI: inert (OnGUI is never called here; nothing is drawn).
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void Label(string text)
        {
        }
    }

    public class Event
    {
        public bool isKey;
        public KeyCode keyCode;

        public static Event current
        {
            // Always null in this stub; Unity sets it to the event being handled inside OnGUI.
            get { return null; }
        }
    }
}
