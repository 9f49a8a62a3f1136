/*
 * Loads SceneManager.nextSceneName asynchronously and shows its progress as a bar and a
 * percentage. Scene activation is held back until the displayed count reaches its target.
 */
using UnityEngine;
using System.Collections;

using PelreBex.Data.Transfer;

public class LoadingUI2 : MonoBehaviour {
    public UIProgressBar loadingBar;
	private AsyncOperation async;
	private int progress;
	public UILabel percent;

	void Start()
	{
		//加载进度根据场景结构决定，如果是跑步场景，加载速度非常快，总进度为40
		int maxProgress = SceneManager.nextSceneName == EnumScene.Racing.ToString()?40:100;
		StartCoroutine(LoadScenes(maxProgress));

	}
	
	IEnumerator LoadScenes(int maxProgress)
	{
		int nDisPlayProgress = 0;
		progress = 0;
		async = Application.LoadLevelAsync(SceneManager.nextSceneName);
		// While activation is disallowed, Unity stops async.progress at 0.9, which is why the loop
		// below waits for 0.9 rather than 1.
		async.allowSceneActivation = false;
		while (async.progress<0.9f)
		{	
			// For example, a progress of 0.45 with maxProgress 40 gives 18. The displayed value
			// then climbs one percent per frame to catch up.
			progress = (int)(async.progress*maxProgress);
			//先以显示的为准，等到文件加载完了再继续显示
			while(nDisPlayProgress<progress){
				nDisPlayProgress++;
				percent.text = nDisPlayProgress + "%";
				loadingBar.value = (float)nDisPlayProgress/100;

				
				yield return new WaitForEndOfFrame();	
			}
			yield return null;
		}
		// Once loading stops at 0.9, the display still counts up to maxProgress. For Racing that
		// is 40, so the bar ends at 40% before the scene activates.
		progress = maxProgress;

		//加载剩余的进度
		while(nDisPlayProgress < progress){
			nDisPlayProgress++;
			percent.text = nDisPlayProgress + "%";
			loadingBar.value = (float)nDisPlayProgress/100;
			
			
			yield return new WaitForEndOfFrame();	
		}

		async.allowSceneActivation = true;
	}


}
