// Stand-in for NGUI's UISlider (the Unity asset NGUI): a progress bar with a thumb.
public class UISlider : UIProgressBar
{
}
