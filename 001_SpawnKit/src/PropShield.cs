/*
 * Absorbable pickup that calls PlayerController.HitShield on contact or when a magnet pull reaches
 * it.
 */
using UnityEngine;

public class PropShield : PropItemBase, IPropAbsorbable
{
    public override void HitItem(Transform target)
    {
        PlayerController.instance.HitShield(this);
    }
}
