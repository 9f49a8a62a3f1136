/*
 * Plays named clips through AudioSource components spread over scene objects. Awake builds a
 * preconfigured source for each serialized pair that has a target and indexes it by lowercased
 * key. Play, Mute and Stop look sources up in that index, and GetSource(key, target) creates or
 * moves one when needed. One-shots bypass the index and play on whatever source sits on the target
 * or root object. Keys match case-insensitively, and the static instance is whichever component
 * ran Awake last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioCore : MonoBehaviour {
  [Serializable]
  public class SoundPair {
    public string key;
    public AudioClip clip;
    public Transform target;

    public bool autoPlay;
    public bool loop;

    public float volume = 1f;
  }

  public List<SoundPair> rawPairs;
  public Transform rootTarget;

  IDictionary<string, AudioSource> dicSrc;

  public static AudioCore instance;
  void Awake() {
    instance = this;

    if (!rootTarget) {
      rootTarget = transform;
    }
    
    dicSrc = new Dictionary<string, AudioSource>();
    SoundPair tempPair = null;
    for (int i = 0; i < rawPairs.Count; i++) {
      tempPair = rawPairs[i];
      // Pairs without a target get no source here; the first keyed Play creates one on the root
      // target instead.
      if(!tempPair.target) { continue; }
      var src = tempPair.target.gameObject.AddComponent<AudioSource>();
      src.playOnAwake = false;
      src.clip = tempPair.clip;
      src.volume = tempPair.volume;
      src.loop = tempPair.loop;

      if (tempPair.autoPlay) {
        src.Play();
      }
      dicSrc[EnsureKey(tempPair.key)] = src;
    }
  }

  public void Play(string key, bool oneShot, Transform target = null, bool loop = false, float volume = -1) {
    if (oneShot && !loop) {
      PlayOneShot(key, target, volume);
    }
    else {
      Play(key, target, loop, volume);
    }
  }

  /// <summary>
  /// loop is applied on every call, so the default false overrides the pair's loop setting. A
  /// negative volume keeps the source's current volume.
  /// </summary>
  public void Play(string key, Transform target = null, bool loop = false, float volume = -1) {
    var src = GetSource(key, target);
    if (null == src) {
      return;
    }
    src.loop = loop;
    if (volume >= 0) {
      src.volume = volume;
    }
    src.Play();
  }

  public void PlayOneShot(string key, Transform target = null, float volume = -1) {
    var pair = GetPair(key);
    if (pair == null) { return; }
    // Uses the first AudioSource on the target or root, so a one-shot may share a keyed source's
    // component and is otherwise unseen by StopAll and MuteAll.
    var src = GetSource(target);
    if (volume < 0) {
      volume = pair.volume;
    }
    src.PlayOneShot(pair.clip, volume);
  }

  public void Mute(string key, bool muteFlag) {
    var src = GetSource(key);
    if (null == src) {
      return;
    }

    src.mute = muteFlag;
  }

  public void Stop(string key) {
    var src = GetSource(key);
    if (null == src) {
      return;
    }
    src.Stop();
  }

  public void MuteAll(bool muteFlag) {
    foreach (var src in dicSrc.Values) {
      src.mute = muteFlag;
    }
  }

  public void StopAll() {
    foreach (var src in dicSrc.Values) {
      src.Stop();
    }
  }

  #region Utils
  AudioSource GetSource(string key) {
    AudioSource src;
    dicSrc.TryGetValue(EnsureKey(key), out src);
    return src;
  }

  AudioSource GetSource(Transform target) {
    if (!target) {
      target = rootTarget;
    }
    var src = target.gameObject.GetComponent<AudioSource>();
    if (!src) {
      src = target.gameObject.AddComponent<AudioSource>();
    }
    return src;
  }

  /// <summary>
  /// For a pair with no target, Play("jump") builds the source on the root; a later Play("jump",
  /// hand) destroys that indexed source and rebuilds it from the pair on hand.
  /// </summary>
  AudioSource GetSource(string key, Transform target) {
    if (!target) {
      SoundPair own = GetPair(key);
      target = (own != null && own.target) ? own.target : rootTarget;
    }

    key = EnsureKey(key);
    AudioSource src;
    if (dicSrc.TryGetValue(key, out src)) {
      if (src.gameObject == target.gameObject) {
        return src;
      }
      Destroy(src);
    }

    var pair = GetPair(key);
    if (pair == null) { return null; }
    src = target.gameObject.AddComponent<AudioSource>();
    src.playOnAwake = false;
    src.clip = pair.clip;
    src.volume = pair.volume;
    src.loop = pair.loop;
    dicSrc[key] = src;

    return src;
  }

  SoundPair GetPair(string key) {
    for (int i = 0; i < rawPairs.Count; i++) {
      if (string.Compare(rawPairs[i].key, key, true) == 0) {
        return rawPairs[i];
      }
    }
    return null;
  }

  string EnsureKey(string key) {
    return key.ToLower();
  }
  #endregion
}
