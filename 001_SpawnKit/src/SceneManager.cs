/*
 * Keeps scene names in static fields. SetCurrentLoadScene writes both current and last, so
 * GetLastLoadScene returns the most recently set name.
 */
using UnityEngine; 

public class SceneManager 
{
	private static string _lastLoadScene = EnumScene.Loading.ToString();
	private static string _currentLoadScene = EnumScene.Loading.ToString();

	public static string nextSceneName = EnumScene.Menu.ToString();
	
	public static string GetLastLoadScene()
	{
		return _lastLoadScene;
	}
	public static void  SetCurrentLoadScene(string sceneName)
	  {
		_currentLoadScene = sceneName;
		_lastLoadScene = sceneName;
	}
}
