// Stand-in for iTween (the Unity asset iTween): tweens added to a GameObject as a component that
// steps in Update with Time.deltaTime, sends its messages and removes itself when done.
// Arguments come as a Hashtable of name/value pairs (names in any case), as iTween takes them.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInOutCubic,
        easeInOutBack,
    }

    bool isMove;
    float from;
    float to;
    Vector3 fromPosition;
    Vector3 toPosition;
    bool isLocal;
    float time;
    float elapsed;
    object easeType;
    Hashtable args;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    // Tweens the number "from" to "to" over "time" seconds, sending "onupdate" with the current
    // value every frame (to "onupdatetarget" or target), then "oncomplete".
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, false);
        tween.from = Convert.ToSingle(tween.args["from"]);
        tween.to = Convert.ToSingle(tween.args["to"]);
    }

    // Moves target to "position" (its local position when "islocal" is true) over "time" seconds,
    // then sends "oncomplete".
    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, true);
        tween.isLocal = tween.args.ContainsKey("islocal") && (bool)tween.args["islocal"];
        tween.fromPosition = tween.isLocal ? target.transform.localPosition : target.transform.position;
        tween.toPosition = (Vector3)tween.args["position"];
    }

    // A new tween replaces a running one of the same kind on the same object.
    static iTween Launch(GameObject target, Hashtable args, bool isMove)
    {
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (running.isMove == isMove)
            {
                running.enabled = false;
                Destroy(running);
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.isMove = isMove;
        tween.args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
        tween.time = tween.args.ContainsKey("time") ? Convert.ToSingle(tween.args["time"]) : 1f;
        tween.easeType = tween.args["easetype"];
        return tween;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        float eased = Ease(t);
        if (isMove)
        {
            Vector3 pos = t >= 1f ? toPosition : fromPosition + (toPosition - fromPosition) * eased;
            if (isLocal)
                transform.localPosition = pos;
            else
                transform.position = pos;
        }
        else
        {
            float value = t >= 1f ? to : from + (to - from) * eased;
            Send("onupdate", "onupdatetarget", value);
        }
        if (t < 1f)
            return;
        if (args.ContainsKey("oncompleteparams"))
            Send("oncomplete", "oncompletetarget", args["oncompleteparams"]);
        else
            Send("oncomplete", "oncompletetarget", null);
        Destroy(this);
    }

    void Send(string methodKey, string targetKey, object value)
    {
        string method = args[methodKey] as string;
        if (method == null)
            return;
        GameObject target = args[targetKey] as GameObject;
        if (target == null)
            target = gameObject;
        if (value == null)
            target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
        else
            target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
    }

    float Ease(float t)
    {
        if (easeType == null)
            return t;
        switch ((EaseType)easeType)
        {
            case EaseType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
            case EaseType.easeInOutBack:
                const float c = 1.70158f * 1.525f;
                return t < 0.5f
                    ? (2f * t) * (2f * t) * ((c + 1f) * 2f * t - c) / 2f
                    : ((2f * t - 2f) * (2f * t - 2f) * ((c + 1f) * (t * 2f - 2f) + c) + 2f) / 2f;
        }
        return t;
    }
}
