/*
 * Pulls pickups that enter this trigger toward this object through PropItemBase.Absorb, but only
 * while they are still ahead in z. With enableProp off only PropCoin is pulled. With it on, any
 * prop that implements IPropAbsorbable is pulled.
 */
using UnityEngine;

public class MagnetCollider : MonoBehaviour
{
    private Transform tf;

    [System.NonSerialized]
    public bool enableProp;

    private void Start()
    {
        tf = transform;
    }

    private void OnTriggerEnter(Collider col)
    {
        PropItemBase prop = col.GetComponent<PropItemBase>();
        if (prop == null) return;

        if (enableProp && col.GetComponent<IPropAbsorbable>() == null)
            return;

        if (!enableProp && prop as PropCoin == null)
            return;

        if (prop.gameObject.transform.position.z > gameObject.transform.position.z)
        {
            prop.Absorb(tf, 5f, PlayerController.instance.maxSpeed + 2f, 0.5f);
        }
    }
}
