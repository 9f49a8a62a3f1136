/*
 * Toggles a background object and offers a timing coroutine. Init(show) sets goBg active or
 * inactive to match show, and does nothing when goBg is unassigned. Wait logs Time.time ten times
 * at one-second intervals.
 */
using UnityEngine;
using System.Collections;

public class DataLoading : MonoBehaviour {
    public GameObject goBg;//灰色背景
    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }
	
	public void Init(bool show)
	{
        if (show)
        {
            if(goBg != null)
            goBg.SetActive(true);
        }
        else
        {
            if(goBg != null)
            goBg.SetActive(false);
        }
    }

    /// <summary>
    /// This only runs when passed to StartCoroutine; calling it alone just creates the iterator. A
    /// full run lasts about ten seconds of scaled time.
    /// </summary>
    public IEnumerator Wait()
    {
        yield return new WaitForSeconds(1);
        Debug.Log("Time.time = " + Time.time);
        yield return new WaitForSeconds(1);
        Debug.Log("Time.time = " + Time.time);
        yield return new WaitForSeconds(1);
        Debug.Log("Time.time = " + Time.time);
        yield return new WaitForSeconds(1);
        Debug.Log("Time.time = " + Time.time);
        yield return new WaitForSeconds(1);
        Debug.Log("Time.time = " + Time.time);
        yield return new WaitForSeconds(1);
        Debug.Log("Time.time = " + Time.time);
        yield return new WaitForSeconds(1);
        Debug.Log("Time.time = " + Time.time);
        yield return new WaitForSeconds(1);
        Debug.Log("Time.time = " + Time.time);
        yield return new WaitForSeconds(1);
        Debug.Log("Time.time = " + Time.time);
        yield return new WaitForSeconds(1);
        Debug.Log("Time.time = " + Time.time);
    }
}
