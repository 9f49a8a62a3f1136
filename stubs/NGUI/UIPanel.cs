// Stand-in for NGUI's UIPanel (the Unity asset NGUI): groups widgets; a higher depth draws on top.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public int depth;
}
