/*
 * Hands any prop touching the player's trigger to its HitItem, with this transform as target. The
 * prop's coroutines are stopped first, so a magnet pull already under way cannot call HitItem a
 * second time.
 */
using UnityEngine;

public class PlayerCollider : MonoBehaviour
{
    private Transform tf;

    private void Start()
    {
        tf = transform;
    }

    private void OnTriggerEnter(Collider col)
    {
        // 道具类碰撞体
        PropItemBase prop = col.GetComponent<PropItemBase>();
        if (prop != null)
        {
            // 处理拾取或撞击
            prop.StopAllCoroutines();
            prop.HitItem(tf);
            return;
        }
    }
}
