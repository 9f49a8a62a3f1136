// Stand-in for NGUI's UISprite (the Unity asset NGUI): a widget showing the atlas sprite named by spriteName.
public class UISprite : UIWidget
{
    public string spriteName;
}
