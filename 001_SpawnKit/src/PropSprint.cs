/*
 * Absorbable pickup that calls PlayerController.HitSprint on contact or when a magnet pull reaches
 * it.
 */
using UnityEngine;

public class PropSprint : PropItemBase, IPropAbsorbable
{
    public override void HitItem(Transform target)
    {
        PlayerController.instance.HitSprint(this);
    }
}
