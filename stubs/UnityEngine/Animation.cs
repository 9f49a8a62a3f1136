// Stand-in for the Unity engine's animation and particles: nothing moves or is drawn. Components keep their
// clips and states (speed, time, wrap mode) for the scripts to set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Loop = 2
    }

    public class AnimationClip : Object
    {
    }

    public class AnimationState : Object
    {
        public float speed = 1f;
        public float time;
        public WrapMode wrapMode;
    }

    // Legacy Animation: its clips (clip and those added with AddClip) are reachable by name as states.
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        readonly List<AnimationClip> clips = new List<AnimationClip>();
        [NonSerialized]
        Dictionary<string, AnimationState> states;

        public void AddClip(AnimationClip clip, string newName)
        {
            clip.name = newName;
            clips.Add(clip);
            states = null;
        }

        public AnimationState this[string name]
        {
            get
            {
                if (states == null)
                {
                    states = new Dictionary<string, AnimationState>();
                    foreach (AnimationClip c in clip == null ? clips : new List<AnimationClip>(clips) { clip })
                    {
                        if (!states.ContainsKey(c.name))
                            states[c.name] = new AnimationState { name = c.name };
                    }
                }
                AnimationState s;
                return states.TryGetValue(name, out s) ? s : null;
            }
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        /// <summary>
        /// Nothing plays in this stub: Play only reports whether a state of that name exists,
        /// whereas Unity also starts the clip.
        /// </summary>
        public bool Play(string animation)
        {
            return this[animation] != null;
        }

        public void Stop()
        {
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        int stateHash;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { fullPathHash = stateHash };
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            stateHash = stateNameHash;
        }
    }

    public class ParticleSystem : Component
    {
        public float time;

        /// <summary>
        /// Empty in this stub, so no particles are emitted; in Unity, Play starts the system.
        /// </summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    // Legacy particles.
    public class ParticleEmitter : Component
    {
        public bool enabled = true;
        public float maxSize = 1f;
        public float maxEmission = 10f;

        /// <summary>
        /// Empty here, so no particles are emitted.
        /// </summary>
        public void Emit()
        {
        }
    }

    public class EllipsoidParticleEmitter : ParticleEmitter
    {
    }
}
