/*
 * Base class of every pooled object. SetActive switches activeFlag and the GameObject, and lets
 * the subclass start or stop its own behaviour through SetActiveCore. On deactivation it also
 * removes the trail effect and, when hidePosFlag is set, parks the object at (-100,-100,-100). The
 * effect comes from the pool named by poolEffect or, failing that, from a fresh copy of
 * prefEffect, and it is parented to this object. The delayed variants go through Invoke on the
 * SetSelf and SetEffect helper methods, so those method names must not change. Deactivating also
 * clears absorbFlag on any PropItemBase on the same object, ending its pull.
 */
using UnityEngine;

namespace SpawnKit
{
    //所有PoolItem的基类
    public class PoolItemBase : MonoBehaviour, IPoolItem
    {
        public GameObject prefEffect;
        /// <summary>
        /// The effect currently attached, or null when there is none.
        /// </summary>
        protected GameObject goEffect;
        [HideInInspector]
        public byte poolIdx;

        /// <summary>
        /// The active flag.
        /// </summary>
        [System.NonSerialized]
        public bool activeFlag;		                // 当前在池子里的状态

        public string poolEffect = string.Empty;    //拖尾
        /// <summary>
        /// When true, the effect is spawned on show and recycled on hide. When false, it is spawned
        /// once and afterwards only toggled active.
        /// </summary>
        protected bool effectNewFlag = true;
        /// <summary>
        /// When true, deactivation moves the object to posInit. The SpawnObject item types clear it
        /// in Awake so they stay in place.
        /// </summary>
        public bool hidePosFlag = true;             //隐藏标签

        private static readonly Vector3 posInit = new Vector3(-100f, -100f, -100f);//初始化坐标

        //是否有拖尾特效
        public bool HasEffect()
        {
            return prefEffect != null || !string.IsNullOrEmpty(poolEffect);
        }

        //判断状态
        public bool GetActive()
        {
            return activeFlag;
        }

        //设置状态
        public void SetActive(bool value)
        {
            // The GameObject is turned on before SetActiveCore, so coroutines and animations
            // started there can run. On deactivation it is turned off only after SetActiveCore and
            // the effect removal have finished.
            activeFlag = value;
            if (value)
                gameObject.SetActive(value);

            SetActiveCore(value);

            if (!value)
            {
                if (HasEffect())
                    SetEffectInactive();

                // 移除显示界面
                gameObject.SetActive(value);
                // 激活状态取消时，将物件迁移到视野外
                if (hidePosFlag)
                    transform.position = posInit;
            }

            // Runs on every call, so activation and deactivation both leave absorbFlag false.
            PropItemBase prop = GetComponent<PropItemBase>();
            if (prop != null)
            {
                // 已缩小重置
                prop.absorbFlag = false;
            }
        }

        //设置状态，带延时
        public void SetActive(bool value, float seconds)
        {
            // A delay of zero or less applies at once. Otherwise any pending delayed activate or
            // deactivate is cancelled first, so only the latest request runs. For example,
            // SetActive(true, 2) followed by SetActive(false, 1) only deactivates, after 1 second.
            if (seconds <= 0f)
            {
                SetActive(value);
            }
            else
            {
                CancelInvoke("SetSelfActive");
                CancelInvoke("SetSelfInactive");

                if (value) Invoke("SetSelfActive", seconds) ;
                else Invoke("SetSelfInactive", seconds);
            }
        }

        //激活/禁用（子类去实现）
        public virtual void SetActiveCore(bool value)
        {
        }

        protected void ShowEffectDelay(bool activeFlag, bool newFlag, float seconds = 0)
        {
            // Stored so the delayed SetEffectActive and SetEffectInactive calls use the same mode.
            effectNewFlag = newFlag;
            if (seconds <= 0f)
            {
                ShowEffect(activeFlag, newFlag);
            }
            else
            {
                if (activeFlag)
                    Invoke("SetEffectActive", seconds);
                else
                    Invoke("SetEffectInactive", seconds);
            }
        }

        protected void ShowEffect(bool activeFlag, bool newFlag)
        {
            if (!HasEffect()) return;// 无拖尾
            // A hide with nothing attached does nothing, which keeps repeated hides harmless.
            if (!activeFlag && goEffect == null) return;// 已被清空

            // 刷新对象
            effectNewFlag = newFlag;
            // In new mode a show is skipped when an effect already exists. The hide gives the
            // effect back through Recycle and forgets it.
            if (effectNewFlag)
            {
                // 销毁或生成对象
                if (activeFlag)
                {
                    if (goEffect)
                        return;// 已被激活
                    goEffect = Spawn();
                    // Pooled effects are activated through their own PoolItemBase. A plain
                    // instantiated copy is left as it was created.
                    Reload(goEffect);
                }
                else
                {
                    Recycle(goEffect);
                    goEffect = null;
                }
            }
            else
            {
                //new! 只会执行一次
                if (!goEffect)
                {
                    // In reuse mode the effect is spawned once. Later calls only switch its
                    // GameObject on or off, without going through the effect's own
                    // PoolItemBase.SetActive.
                    goEffect = Spawn();
                }
                goEffect.SetActive(activeFlag);
            }
        }

        protected virtual void SetEffectActive()
        {
            ShowEffect(true, effectNewFlag);
        }

        protected virtual void SetEffectInactive()
        {
            // Cancels a pending delayed show so it cannot bring the effect back after this hide.
            CancelInvoke("SetEffectActive");
            ShowEffect(false, effectNewFlag);
        }

        protected void SetSelfActive()
        {
            SetActive(true);
        }

        protected void SetSelfInactive()
        {
            // Cancels a pending delayed activation so it cannot undo this deactivation.
            CancelInvoke("SetSelfActive");
            SetActive(false);
        }

        protected void Recycle(GameObject go)
        {
            // A pooled effect goes back to its pool inactive. An object without PoolItemBase is
            // destroyed instead.
            PoolItemBase item = go.GetComponent<PoolItemBase>();
            // 1> new a gameObject
            if (item == null)
            {
                Destroy(go);
                return;
            }

            // 2> circle using
            item.SetActive(false);
        }

        protected GameObject Spawn()
        {
            // 1> pool item
            GameObject go = null;
            // Pool lookup comes first. If poolEffect is empty or the pool returns nothing,
            // prefEffect is instantiated.
            if (!string.IsNullOrEmpty(poolEffect))
            {
                go = PoolManager.instance.LoadObject(poolEffect);
            }

            // 2> new gameObject item
            if (go == null)
            {
                go = GameObject.Instantiate(prefEffect) as GameObject;
            }

            // Attached at this object's origin, so the effect follows the item as it moves.
            go.transform.parent = this.transform;
            go.transform.localPosition = Vector3.zero;
            return go;
        }

        protected bool Reload(GameObject go)
        {
            // Returns false, and activates nothing, when the object has no PoolItemBase.
            PoolItemBase item = go.GetComponent<PoolItemBase>();
            if (item == null)
                return false;

            item.SetActive(true);

            return true;
        }
    }
}
