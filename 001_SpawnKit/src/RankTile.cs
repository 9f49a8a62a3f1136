/*
 * Fills one leaderboard row from a rank record: score, name with level, rank number, face and car
 * icons loaded by number from Resources, and a medal for ranks one to three. SetData always ends
 * by clearing the selection, and Select swaps the background sprite.
 */
using UnityEngine;
using PelreBex.Data.Transfer;

public class RankTile : MonoBehaviour {

	public UISprite RankIcon;
	public UILabel RankTF;
	public UILabel NameTF;
	public UILabel ScoreTF;
	public UITexture FaceIcon;
	public UITexture CarIcon;
	public UISprite Bg;



	public DTORankItem RankData;

	public void SetData(DTORankItem Value)
	{
		RankData = Value;
		ScoreTF.text = RankData.Score.ToString();
		NameTF.text = RankData.rname + "（Lv."+RankData.OnHeroLevel+"）";
		RankTF.text = RankData.RankNo.ToString();
		int heroID = RankData.OnHeroNo;
		// Icons load from Resources/Icons/Faces/<hero number>; a missing file gives null, so the
		// texture is left empty.
		FaceIcon.mainTexture = Resources.Load("Icons/Faces/"+heroID) as Texture;
		FaceIcon.MakePixelPerfect();
		CarIcon.mainTexture = Resources.Load("Icons/Cars/"+RankData.OnCarNo) as Texture;
		CarIcon.MakePixelPerfect();
		RankIcon.gameObject.SetActive(true);
		if(RankData.RankNo ==1)
		{
			RankIcon.spriteName ="gold";
			RankIcon.MakePixelPerfect();
			// Medal rows move the rank label down to y -13 beside the medal; every other row puts
			// it back at y 2.
			RankTF.transform.localPosition =new Vector3(RankTF.transform.localPosition.x,-13,RankTF.transform.localPosition.z);
		}else if(RankData.RankNo ==2) 
		{
			RankIcon.spriteName ="silver";
			RankIcon.MakePixelPerfect();
			RankTF.transform.localPosition =new Vector3(RankTF.transform.localPosition.x,-13,RankTF.transform.localPosition.z);
		}
		else if(RankData.RankNo ==3) 
		{
			RankIcon.spriteName ="copper";
			RankIcon.MakePixelPerfect();
			RankTF.transform.localPosition =new Vector3(RankTF.transform.localPosition.x,-13,RankTF.transform.localPosition.z);
		}
		else 
		{
			RankIcon.gameObject.SetActive(false);
			RankTF.transform.localPosition =new Vector3(RankTF.transform.localPosition.x,2,RankTF.transform.localPosition.z);
		}

		Select(false);
	}

	public void Select(bool value)
	{
		if(value) Bg.spriteName = "selected";
		else Bg.spriteName = "tileBg";
		Bg.MakePixelPerfect();
	}

	void Awake()
	{
		// The medal stays hidden until SetData decides whether to show it.
		RankIcon.gameObject.SetActive(false);
	}
}
