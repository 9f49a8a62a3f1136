/*
 * A map tile that is either locked, with the buy and lock icons shown, or unlocked with a level
 * badge. IsLock reports the buy icon's state, so UpdateStatus alone decides what it returns.
 */
using UnityEngine;

public class MapTile : MonoBehaviour {

	public GameObject lockIcon;
	public GameObject buyIcon;
	public GameObject levelIcon;

	public GameObject select;

	private int index;

	private void Awake()
	{
		levelIcon.SetActive(false);
		buyIcon.SetActive(true);
		lockIcon.SetActive(true);

		select.SetActive(false);

	}

	public void SetIndex(int value)
	{
		this.index = value;

	}

	public int GetIndex()
	{
		return this.index;
	}

	public void Select(bool value)
	{
		select.SetActive(value);

	}

	public bool IsLock()
	{
		return buyIcon.activeSelf;
	}

	/// <summary>
	/// The default of -1 means locked. Levels up to 8 use the sprite "level"+n, so 3 gives
	/// "level3", and anything above 8 shows "passed".
	/// </summary>
	public void UpdateStatus(int level=-1)
	{
		if (level == -1)
		{
			levelIcon.SetActive(false);
			buyIcon.SetActive(true);
			lockIcon.SetActive(true);

		}
		else
		{
		
			levelIcon.SetActive(true);
			buyIcon.SetActive(false);
			lockIcon.SetActive(false);

			if (level <= 8)
			{
				levelIcon.GetComponent<UISprite>().spriteName = "level" + level;
			}
			else
			{
				levelIcon.GetComponent<UISprite>().spriteName = "passed";
			}
			levelIcon.GetComponent<UISprite>().MakePixelPerfect();
			
		}
	}
	
}
