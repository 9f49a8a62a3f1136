// Stand-in for NGUI's UITexture (the Unity asset NGUI): a widget showing a whole texture.
using UnityEngine;

public class UITexture : UIWidget
{
    public Texture mainTexture;
}
