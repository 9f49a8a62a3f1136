/*
 * Defines SpawnPair, a serializable record of a prefab, its pool key and placement sizes, and
 * three pooled item types. On activation their SetActiveCore restarts visuals from the first
 * frame, and on deactivation it freezes or stops them. PoolAnimation replays the Animation's
 * default clip, and PoolAnimator replays the Animator state captured in Awake. PoolEffect does the
 * same for arrays of particle systems, Animators and Animations. All three clear hidePosFlag in
 * Awake, which overrides the inspector value, so deactivated items stay where they are instead of
 * being moved away.
 */
using UnityEngine;

namespace SpawnKit
{
    // 32.自定义可序列化的SpawnPair对象
    [System.Serializable]
    public class SpawnPair
    {
        public GameObject rawPref;  // 携带激活池的预置物
        public string poolKey;      // 存储池标识
        public float center;        // 1（3车道）、2（5车道）
        public float length;        // 长度、
        public float width;         // 宽度、
    }

#region PoolItemBase

    /// <summary>
    /// 类型1：对象缩放和显隐效果
    /// 
    ///       一般使用：Item - Animation
    /// </summary>
    public class PoolAnimation : PoolItemBase
    {
        /// <summary>
        /// Looked up in the children during Awake when not assigned in the inspector.
        /// </summary>
        public Animation anim;
        /// <summary>
        /// Default clip captured in Awake. If it or anim is missing, SetActiveCore does nothing.
        /// </summary>
        private AnimationClip clip;

        private void Awake()
        {
            // 是否需要右边坐标重置
            hidePosFlag = false;

            // 必挂载Animation组件
            if (anim == null) anim = GetComponentInChildren<Animation>();

            if (anim != null)
                clip = anim.clip;
        }

        /// <summary>
        /// 3> 该类型 Item 实现该方法
        /// </summary>
        /// <param name="value"></param>
        public override void SetActiveCore(bool value)
        {
            // 最后实施激活或禁用操作
            if (anim == null || clip == null) return;

            // Rewinds the clip to time 0 before Play, so a reused item starts from the beginning
            // rather than from where it stopped.
            if (activeFlag)
            {
                // Item - Animation
                anim[clip.name].time = 0f;
                anim.Play(clip.name);// 动画类型
            }
            else
            {
                // 销毁动画
                anim.Stop();
            }
        }
    }

    /// <summary>
    /// 类型2：动画类型使用
    /// 
    ///       一般使用：Item - Animator
    /// </summary>
    public class PoolAnimator : PoolItemBase
    {
        public Animator anim;
        /// <summary>
        /// State of layer 0, captured in Awake before any replay and used as the target of every
        /// restart.
        /// </summary>
        private AnimatorStateInfo animState;

        private void Awake()
        {
            // 是否需要右边坐标重置
            hidePosFlag = false;

            // 必挂载Animator组件
            if (anim == null) anim = GetComponentInChildren<Animator>();

            // Captured only when an Animator was found. Otherwise SetActiveCore returns early, and
            // this value is never read.
            if (anim != null)
                animState = anim.GetCurrentAnimatorStateInfo(0);
        }

        /// <summary>
        /// 3> 该类型 Item 实现该方法
        /// </summary>
        /// <param name="value"></param>
        public override void SetActiveCore(bool value)
        {
            // 最后实施激活或禁用操作
            if (anim == null) return;

            // Speed 1 together with Play at normalized time 0 restarts the captured state.
            // Deactivation only sets speed to 0, which freezes the current pose without resetting
            // it. The next activation then rewinds it.
            if (activeFlag)
            {
                // Item - Animator
                anim.speed = 1f;
                anim.Play(animState.fullPathHash, 0, 0f);
            }
            else
            {
                // 销毁动画
                anim.speed = 0f;
            }
        }
    }

    /// <summary>
    /// 类型3：特效类型使用
    /// 
    ///       一般使用：Item - (Animator || Animation || ParticleSystem)
    /// </summary>
    public class PoolEffect : PoolItemBase
    {
        public ParticleSystem[] parts;
        public Animator[] animators;
        public Animation[] animations;

        private AnimatorStateInfo[] animStates;
        private AnimationClip[] animClips;
        /// <summary>
        /// Lengths of the three arrays, taken in Awake. A null array counts as 0, so the loops
        /// below never touch it.
        /// </summary>
        private int cntParts, cntAnimators, cntAnimations;

        private void Awake()
        {
            // 不需要重置
            this.hidePosFlag = false;

            cntParts = cntAnimators = cntAnimations = 0;

            // 1> 计数特效动画
            if (parts != null)
                cntParts = parts.Length;

            if (animators != null)
                cntAnimators = animators.Length;

            if (animations != null)
                cntAnimations = animations.Length;

            // 2> 记录默认动态
            if (cntAnimators > 0)
            {
                // One captured state per Animator, in the same order as animators, so index i
                // pairs an Animator with its own restart state.
                animStates = new AnimatorStateInfo[cntAnimators];
                for (int i = 0; i < cntAnimators; i++)
                {
                    animStates[i] = animators[i].GetCurrentAnimatorStateInfo(0);
                }
            }

            // 3> 记录动画切片
            if (cntAnimations > 0)
            {
                // One default clip per Animation, in the same order as animations, used to rewind
                // each one by name.
                animClips = new AnimationClip[cntAnimations];
                for (int i = 0; i < cntAnimations; i++)
                {
                    animClips[i] = animations[i].clip;
                }
            }
        }

        /// <summary>
        /// 3> 该类型 Item 实现该方法
        /// </summary>
        /// <param name="value"></param>
        public override void SetActiveCore(bool value)
        {
            // 易错点a 特效对象必须整体赋值
            if (cntParts == 0 && cntAnimators == 0 && cntAnimations == 0) return;

            // Last> 实施动画是否激活
            if (activeFlag)
            {
                // Effect 类型特效
                if (cntParts > 0)
                {
                    // Each particle system is rewound to time 0 and then played, so every
                    // activation shows the effect from its start.
                    for (int i = 0; i < cntParts; i++)
                    {
                        parts[i].time = 0f;
                        parts[i].Play();// 特效类型			
                    }
                }

                if (cntAnimators > 0)
                {
                    for (int i = 0; i < cntAnimators; i++)
                    {
                        // Speed is restored first, because deactivation left it at 0.
                        animators[i].speed = 1f;
                        animators[i].Play(animStates[i].fullPathHash, 0, 0f);
                    }
                }

                if (cntAnimations > 0)
                {
                    for (int i = 0; i < cntAnimations; i++)
                    {
                        // Rewinds each Animation's own clip before playing it, as PoolAnimation
                        // does for its single clip.
                        animations[i][animClips[i].name].time = 0f;
                        animations[i].Play(animClips[i].name);
                    }
                }
            }
            else
            {
                // 销毁特效
                if (cntParts > 0)
                {
                    for (int i = 0; i < cntParts; i++)
                    {
                        // Stopped and rewound, so nothing keeps emitting while the item waits in
                        // the pool.
                        parts[i].Stop();
                        parts[i].time = 0f;
                    }
                }

                if (cntAnimators > 0)
                {
                    for (int i = 0; i < cntAnimators; i++)
                    {
                        // Animators are only frozen here. The rewind happens on the next
                        // activation.
                        animators[i].speed = 0f;
                    }
                }

                if (cntAnimations > 0)
                {
                    for (int i = 0; i < cntAnimations; i++)
                    {
                        // Animations are stopped and rewound by name when the item is next
                        // activated.
                        animations[i].Stop();
                    }
                }
            }
        }
    }
#endregion
}
