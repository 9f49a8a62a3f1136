/*
 * Absorbable pickup that calls PlayerController.HitFury on contact or when a magnet pull reaches
 * it.
 */
using UnityEngine;

public class PropFury : PropItemBase, IPropAbsorbable
{
    public override void HitItem(Transform target)
    {
        PlayerController.instance.HitFury(this);
    }
}
