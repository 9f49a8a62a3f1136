// Stand-in for NGUI's UIInput (the Unity asset NGUI): a text field holding what the player typed.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    string mValue = "";

    public string value
    {
        get { return mValue; }
        set { mValue = value ?? ""; }
    }
}
