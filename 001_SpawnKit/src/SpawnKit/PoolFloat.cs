/*
 * Pooled item that bobs up and down between heights 0.02 and 0.7 at 1.4 units per second while
 * activeFlag is set. SetActiveCore starts or stops the Float coroutine by its string name, which
 * has to match the method name for StopCoroutine to find it. SetActiveCore also shows or hides the
 * trail effect. Float moves the height toward posTo and flips posTo whenever a bound is reached.
 */
using UnityEngine;
using System.Collections;

namespace SpawnKit
{
    /// <summary>
    /// 上下浮动的物件（例如：漂浮在空中的金币）
    /// </summary>
    public class PoolFloat : PoolItemBase
    {
        private Transform tf;                       //Transform 寻址？提升效率
        private const float minY = 0.02f;           //最低高度
        private const float maxY = 0.7f;            //最大高度
        private float posY;                         //当前高度
        private float posTo;                        //目标高度
        private const float floatSpeed = 1.4f;      //浮动速度

        private void Awake()
        {
            tf = transform;
            // Starting aim is the floor, so an item placed between the bounds first drifts down,
            // then turns upward at 0.02.
            posTo = minY;
        }

        //激活或禁用
        public override void SetActiveCore(bool value)
        {
            // activeFlag has already been set to value by PoolItemBase.SetActive before this call.
            if (this.activeFlag)
            {
                StartCoroutine("Float");
            }
            else
            {
                StopCoroutine("Float");
            }
            // The effect is respawned on every activation and recycled on deactivation. The later
            // SetEffectInactive call from SetActive then finds goEffect null and returns.
            ShowEffect(value, true);
        }

        private IEnumerator Float()
        {
            while (this.activeFlag)
            {
                posY = tf.position.y;
                
                if (posY <= minY||posY>=maxY)
                {
                    // posTo flips between the two bounds: (0.02 + 0.7) - 0.02 = 0.7, and (0.02 +
                    // 0.7) - 0.7 = 0.02. At or below the floor it aims up, and at or above the
                    // ceiling it aims down.
                    posTo = (minY + maxY) - posTo;    //moTo交替进行
                }
                
                if (posY < posTo)           //posY现在的高度
                {
                    posY += floatSpeed * Time.deltaTime;//向上浮动
                    
                    // Clamped so an overshoot in one frame never leaves the range. The clamped
                    // height then equals a bound and triggers the flip on the next frame.
                    if (posY > maxY)
                    {
                        posY = maxY;
                    }
                }
                else
                {
                    posY -= floatSpeed * Time.deltaTime;//向下浮动
                    if (posY < minY)
                    {
                        posY = minY;
                    }
                }

                tf.position = new Vector3(tf.position.x, posY, tf.position.z);//最后获得高度
                yield return 0;
            }
        }
    }
}
