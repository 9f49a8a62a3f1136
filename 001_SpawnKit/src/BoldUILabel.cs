using UnityEngine;

public class BoldUILabel : MonoBehaviour {

    public UILabel labelTF;
    string labelStr;

    void Awake()
    {
        labelStr = labelTF.text;
    }

	// Use this for initialization
	void Start () {
        labelTF.text = "[b]" + labelStr + "[-]";
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
