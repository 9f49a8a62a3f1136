/*
 * Reports itself to PlayerController.HitCarTanker when the player's trigger touches it.
 */
using UnityEngine;

public class PropCarTanker : PropItemBase
{
    public override void HitItem(Transform target)
    {
        PlayerController.instance.HitCarTanker(this);
    }
}
