/*
 * Shows a message with a single OK button by reusing Confirm with no cancel handler. WARN messages
 * are wrapped in an NGUI colour tag that renders them red, and every message is logged.
 */
using UnityEngine;

namespace Components
{
    public class Alert
    {

        public enum TYPE
        {
            NORMAL,
            WARN
        }

        public static void Show(Transform Root, string Message, System.Action okHandler = null, string layerName = "UI", TYPE type = TYPE.NORMAL)
        {
            if (type == TYPE.WARN)
            {
                Message = "[ff0000]" + Message + "[-]";
            }

            Debug.Log("Alert Message = " + Message);

            Confirm.Show(Root, Message, okHandler, null, false, layerName, string.Empty, string.Empty, true);
        }
    }
}
