/*
 * Absorbable pickup that calls PlayerController.HitMagnet on contact or when a magnet pull reaches
 * it.
 */
using UnityEngine;

public class PropMagnet : PropItemBase, IPropAbsorbable
{
    public override void HitItem(Transform target)
    {
        PlayerController.instance.HitMagnet(this);
    }
}
