/*
 * Reports itself to PlayerController.HitCarCoin when the player's trigger touches it.
 */
using UnityEngine;

public class PropCarCash : PropItemBase
{
    public override void HitItem(Transform target)
    {
        PlayerController.instance.HitCarCoin(this);
    }
}
