using UnityEngine;

public class CoinAsset : MonoBehaviour {
    public UILabel valueTF;
    
    // Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        valueTF.text = DataHolder.GetCoin().ToString();
	}
}
