/*
 * Forwards both the enter event and every stay frame of this trigger to PoolMove.Crush with true,
 * so contact keeps being reported for as long as the overlap lasts.
 */
using UnityEngine;

/// <summary>
/// Npc 相关碰撞体
/// </summary>
public class PropNpcCar : MonoBehaviour
{
    public SpawnKit.PoolMove poolCar;

    protected virtual void OnTriggerEnter(Collider other)
    {
        poolCar.Crush(other, true);
    }

    protected virtual void OnTriggerStay(Collider other)
    {
        poolCar.Crush(other, true);
    }
}
