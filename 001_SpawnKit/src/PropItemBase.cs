/*
 * Base class for props the player can hit. Each subclass decides what a hit does. Absorb starts a
 * per-frame pull that eases the prop toward a target and calls HitItem once the prop is close
 * enough. absorbFlag marks a pull in progress, and clearing it, as PoolItemBase.SetActive does,
 * ends the loop.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Prop 基类
/// 
///     基础道具类型，实现吸附效果
/// </summary>
public abstract class PropItemBase : MonoBehaviour
{
    [System.NonSerialized, HideInInspector]
    public bool absorbFlag = false;     // 是否已缩小状态

    public abstract void HitItem(Transform target);

    public virtual void Absorb(Transform target, float foreSpeed, float rearSpeed, float min)
    {
        StartCoroutine(UpdateAbsorb(target, foreSpeed, rearSpeed, min));
    }

    public virtual void Hide()
    {
        this.transform.parent = null;
        this.transform.localPosition = new Vector3(-100f, -100f, -100f);
    }

    protected IEnumerator UpdateAbsorb(Transform target, float foreSpeed, float rearSpeed, float min)
    {
        absorbFlag = true;
        while (absorbFlag)
        {
            if (transform.position.z < target.position.z)
            {
                // Once the prop is behind the target in z, the pull rate switches to rearSpeed for
                // the rest of the pull, so the prop can catch a target moving ahead of it.
                foreSpeed = rearSpeed;
            }
            transform.position = Vector3.Lerp(transform.position, target.position, foreSpeed * Time.smoothDeltaTime);
            // Uses squared distance to avoid a square root. With min 0.5, the prop counts as
            // reached once the squared gap is under 0.25.
            if (Vector3.SqrMagnitude(target.position - transform.position) < min * min)
            {
                absorbFlag = false;
                HitItem(target);
            }
            yield return 0;
        }
        yield return 0;
    }
}
