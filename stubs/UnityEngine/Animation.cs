// Stand-in for the Unity engine's animation and particles: nothing moves or is drawn. Components keep their
// clips, states, speed and playing flags for the scripts to read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public class AnimationClip : Object
    {
        public WrapMode wrapMode;

        public float length
        {
            get { return 1f; }
        }
    }

    public class AnimationState : Object
    {
        public AnimationClip clip;
        public float speed = 1f;
        public float time;
        public WrapMode wrapMode;
        public bool enabled;
    }

    // Legacy Animation: its clips (clip and those added with AddClip) are reachable by name as states.
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        readonly List<AnimationClip> clips = new List<AnimationClip>();
        [NonSerialized]
        Dictionary<string, AnimationState> states;
        string playing;

        public void AddClip(AnimationClip clip, string newName)
        {
            clip.name = newName;
            clips.Add(clip);
            states = null;
        }

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (states == null)
                {
                    states = new Dictionary<string, AnimationState>();
                    foreach (AnimationClip c in clip == null ? clips : new List<AnimationClip>(clips) { clip })
                    {
                        if (!states.ContainsKey(c.name))
                            states[c.name] = new AnimationState { name = c.name, clip = c, wrapMode = c.wrapMode };
                    }
                }
                return states;
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                return States.TryGetValue(name, out s) ? s : null;
            }
        }

        public bool isPlaying
        {
            get { return playing != null; }
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null)
                return false;
            foreach (AnimationState other in States.Values)
                other.enabled = false;
            s.enabled = true;
            playing = animation;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in States.Values)
            {
                s.enabled = false;
                s.time = 0f;
            }
            playing = null;
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        int stateHash;
        float stateTime;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { fullPathHash = stateHash, normalizedTime = stateTime };
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            stateHash = stateNameHash;
            stateTime = normalizedTime;
        }
    }

    public class ParticleSystem : Component
    {
        public float time;
        bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    // Legacy particles.
    public class ParticleEmitter : Component
    {
        public bool enabled = true;
        public float maxSize = 1f;
        public float maxEmission = 10f;

        public void Emit()
        {
        }
    }

    public class EllipsoidParticleEmitter : ParticleEmitter
    {
    }
}
