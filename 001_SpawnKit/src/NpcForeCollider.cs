/*
 * Passes anything entering the NPC car's front trigger to PoolMove.Sight, with false.
 */
using UnityEngine;

/// <summary>
/// Npc 车辆车头碰撞体
/// 
///     当角色车辆即将碰撞Npc车辆时，Npc随机快速偏移当前车道
/// </summary>
public class NpcForeCollider : MonoBehaviour
{
    public SpawnKit.PoolMove poolCar;

    void OnTriggerEnter(Collider other)
    {
        poolCar.Sight(other, false);
    }
}
