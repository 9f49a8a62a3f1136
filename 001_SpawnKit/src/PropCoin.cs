/*
 * Absorbable pickup that calls PlayerController.HitCoin on contact or when a magnet pull reaches
 * it.
 */
using UnityEngine;

public class PropCoin : PropItemBase, IPropAbsorbable
{
    public override void HitItem(Transform target)
    {
        PlayerController.instance.HitCoin(this);
    }
}
