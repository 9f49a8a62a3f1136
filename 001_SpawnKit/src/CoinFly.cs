/*
 * Moves a coin from From to To over one second with an ease-in-out-back tween, then calls Recycle
 * on it when the tween's oncomplete message reaches ShowGetCoinEffectComplete.
 */
using UnityEngine;

public class CoinFly : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

    public void Fly(Vector3 From, Vector3 To)
    {
        transform.position = From;
        iTween.MoveTo(gameObject, iTween.Hash(
        "position", To,
        "time", 1.0,
        "isLocal", true,
        "easetype", iTween.EaseType.easeInOutBack,
        "oncomplete", "ShowGetCoinEffectComplete")
        );
    }

    public void ShowGetCoinEffectComplete()
    {
        gameObject.Recycle();
    }
	
	// Update is called once per frame
	void Update () {
	}
}
