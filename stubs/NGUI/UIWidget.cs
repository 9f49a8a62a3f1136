// Stand-in for NGUI's UIWidget (the Unity asset NGUI): the base of the drawn UI components,
// keeping the tint the scripts set. Nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    // Snaps the widget to whole pixels, as NGUI does (there is no art here to take a size from).
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        pos.z = Mathf.Round(pos.z);
        transform.localPosition = pos;
    }
}
