/*
 * Turns any NPC car entering this trigger into a coin. A pooled "coin" object is placed at the
 * car's PropNpcCar position, the car's pool entry is deactivated and the coin is activated.
 * Nothing happens if the pool gives no coin.
 */
using UnityEngine;

public class CheatingCollider : MonoBehaviour
{
    private void OnTriggerEnter(Collider col)
    {
        PropNpcCar prop = col.GetComponent<PropNpcCar>();
        if (prop == null) return;

        GameObject go = SpawnKit.SpawnManager.instance.Pool.LoadObject("coin");
        if (go == null) return;

        SpawnKit.PoolItemBase poolItem = go.GetComponent<SpawnKit.PoolItemBase>();
        if (poolItem != null)
        {
            go.transform.parent = null;
            go.transform.position = prop.transform.position;
            prop.poolCar.SetActive(false);
            poolItem.SetActive(true);
        }
    }
}
