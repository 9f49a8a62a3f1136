/*
 * Startup step: creates the DataHolder singleton and initialises the native SDK, keeping its uid.
 * It shows any init error in an alert, then hands the SDK's maximum price to DataHolder.
 */
using UnityEngine;
using System;


public class Init : MonoBehaviour {
	void Awake()
	{
		
		DataHolder.Instance();
		
		int maxPrice = 100;
		string initError;

		string uid = UnityFrame.AndroidApi.DorviNixApi.Init(out initError,"Init","PostInit");
		DataHolder.Instance().uid = uid;
		if (!String.IsNullOrEmpty(initError))
		{
			Components.Alert.Show(this.gameObject.transform.parent, initError, null, "UI", Components.Alert.TYPE.WARN);
		}


		maxPrice = UnityFrame.AndroidApi.DorviNixApi.GetSDKMaxPrice();
		DataHolder.Instance().LoadMaxPrice(maxPrice);

	}
	
	/// <summary>
	/// PostInit is the method name given to the SDK Init call; it loads the Loading scene.
	/// </summary>
	public void PostInit(){
		Application.LoadLevel(EnumScene.Loading.ToString());
	}
}
