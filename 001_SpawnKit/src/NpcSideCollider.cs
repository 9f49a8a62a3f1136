/*
 * Keeps live counts of props and NPC cars overlapping this side trigger: entering adds one and
 * leaving takes one away. Props are checked first, so an object carrying both components counts
 * only as a prop. The counts are not serialized and start at zero.
 */
using UnityEngine;

/// <summary>
/// Npc 车辆两侧碰撞体
/// 
///     逐帧记录Npc车辆两侧对应位置的道具和其他Npc车辆的数量
/// </summary>
public class NpcSideCollider : MonoBehaviour
{
    [System.NonSerialized, HideInInspector]
    public int cntProp = 0;
    [System.NonSerialized, HideInInspector]
    public int cntCar = 0;

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<PropItemBase>() != null)
        {
            cntProp++;
        }
        else
        {
            if (other.GetComponent<PropNpcCar>() != null)
            {
                cntCar++;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<PropItemBase>() != null)
        {
            cntProp--;
        }
        else
        {
            if (other.GetComponent<PropNpcCar>() != null)
            {
                cntCar--;
            }
        }
    }
}
