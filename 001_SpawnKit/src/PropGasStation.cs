/*
 * Reports itself to PlayerController.HitGasStation when the player's trigger touches it.
 */
using UnityEngine;

public class PropGasStation : PropItemBase
{
    public override void HitItem(Transform target)
    {
        PlayerController.instance.HitGasStation(this);
    }
}
