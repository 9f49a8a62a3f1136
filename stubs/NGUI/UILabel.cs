// Stand-in for NGUI's UILabel (the Unity asset NGUI): a widget showing a line of text.
public class UILabel : UIWidget
{
    string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}
