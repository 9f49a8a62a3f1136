/*
 * Ramp prop that calls HitRamp on contact. When the player's collider leaves the ramp, a car
 * within 0.2 of the ramp's x jumps, and otherwise EnsureRampBuff is called.
 */
using UnityEngine;

public class PropRamp : PropItemBase
{
    public override void HitItem(Transform target)
    {
        PlayerController.instance.HitRamp(this);
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<PlayerCollider>() != null)
        {
            if (Mathf.Abs(this.transform.position.x - PlayerController.instance.playerTf.position.x) < 0.2f)
            {
                PlayerInput.instace.Jump();
            }
            else
            {
                PlayerController.instance.EnsureRampBuff();
            }
        }
    }
}
