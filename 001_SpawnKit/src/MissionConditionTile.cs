/*
 * Renders one mission goal's live progress into an NGUI label and shows or hides a completion
 * flag. The tile remembers which goal type it stands for through SetEvalType and GetEvalType. A
 * caller pushes current and target values into UpdateValue, which picks a text format by goal type
 * and colours the text by whether the target is met.
 */
using UnityEngine;

public class MissionConditionTile : MonoBehaviour {
    public UILabel progressTF;
    public GameObject flag;
    int evalType;
    /// <summary>
    /// The flag starts hidden, and only UpdateValue on a non-time goal can show it.
    /// </summary>
    void Start(){
        if (flag) {
            flag.SetActive(false);
        }
    }
    public int GetEvalType(){
        return evalType;
    }
    public void SetEvalType(int type){
        evalType = type;
    }
    /// <summary>
    /// Time goals count down: curValue is seconds left, so 3725 gives 01:02:05, and anything at or
    /// below zero gets the [ff0000] tag. The flag is never touched for time goals.
    /// </summary>
    public void UpdateValue(int EvalType, float curValue, float maxValue){
        string value = string.Empty;
        if (EvalType == (int)EnumMissionCond.Time) {
            int hour = (int)(curValue / 3600);
            int min = (int)(curValue % 3600 / 60);
            int sec = (int)(curValue % 60);
            value = "剩余时间："+string.Format("{0:D2}:{1:D2}:{2:D2}", hour, min, sec);
            if (curValue <= 0) {
                value = "[ff0000]"+value+"[-]";
            }else{
                value = "[44e23c]"+value+"[-]";
            }
        }else{
            if(EvalType == (int)EnumMissionCond.Distance){
                // Distance values are metres shown as kilometres, so 1500 of 5000 becomes
                // 1.50km/5km.
                value = (curValue/1000f).ToString("0.00")+"km/"+(maxValue/1000f)+"km";
            }else if (EvalType == (int)EnumMissionCond.Rank) {
                value = "表现分达到："+(int)curValue + "/" + maxValue;
            }else{
                value = ((int)curValue).ToString() + "/" + maxValue;
            }
            // For every non-time goal, reaching or passing maxValue switches to the [44e23c] tag
            // and shows the flag; falling below hides it again.
            if(curValue >= maxValue){
                value = "[44e23c]"+value+"[-]";
                
                if (flag) {
                    flag.SetActive(true);
                }
            }else{
                value = "[ff0000]"+value+"[-]";
                if (flag) {
                    flag.SetActive(false);
                }
            }
        }
        value = "[b]"+value+"[-]";
        progressTF.text = value;
    }

    void Update () {
    }
}
