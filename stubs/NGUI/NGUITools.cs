// Stand-in for NGUITools (the Unity asset NGUI): helpers for UI objects.
using UnityEngine;

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
            go.SetActive(state);
    }
}
