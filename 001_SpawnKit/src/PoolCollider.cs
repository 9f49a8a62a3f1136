/*
 * Recycles pooled objects and NPC cars as they leave this trigger. Rotating pool items, and cars
 * below y 0.5, that leave at or beyond this trigger's z are kept, so only those passing behind it
 * are recycled. Higher cars are recycled wherever they exit, and an object with both components
 * goes through both branches.
 */
using UnityEngine;

/// <summary>
/// 对象池销毁碰撞体
/// </summary>
public class PoolCollider : MonoBehaviour
{
    private void OnTriggerExit(Collider other)
    {
        SpawnKit.PoolItemBase prop = other.GetComponent<SpawnKit.PoolItemBase>();
        PropNpcCar car = other.GetComponent<PropNpcCar>();
        if (prop == null && car == null)
            return;

        if (prop != null)
        {
            if (prop is SpawnKit.PoolRotate && prop.transform.position.z >= transform.position.z)
            {
                return;
            }

            // dec this prop item, and recycle it.
            prop.SetActive(false);
        }

        if (car != null)
        {
            if (car.transform.position.z >= transform.position.z && car.transform.position.y < 0.5f)
            {
                return;
            }

            // npc car item, and recycle it.
            car.poolCar.SetActive(false);
        }
    }
}
