/*
 * Plays music and sound effects through two pools of AudioSources that Awake adds to this object.
 * Each play takes the first idle source, sets clip, loop, volume and mute from the DataHolder
 * flags, and plays it; if every source is busy, the request is dropped. Music play first stops
 * every music source, so only one track runs. Muting sets the DataHolder flag and the mute of
 * every source in that pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// 声音播放管理器
/// 使用方式：在场景创建一个空的GameObject，然后将该脚本拖动到GameObject上，设定背景音乐和特效音乐
/// </summary>
public class SoundManager2 : MonoBehaviour
{
	public static SoundManager2 instance = null;
	
	public IList<AudioSource> _channels;//音效音量管理器
	public IList<AudioSource> _channels_bgm;
	public AudioClip[] clipsBgm;
	public AudioClip[] clipsSnd;
	public int channelCount = 10;
	public float mVolBGM = 1.0f;
	public float mVolSND = 1.0f;

	void Awake ()
	{
		instance = this;
		// Awake resets this to 10, replacing any Inspector value; both pools and both find loops
		// use it.
		channelCount = 10;
		_channels = new List<AudioSource>();
		_channels_bgm = new List<AudioSource>();
		for(int i = 0; i < channelCount; i++)
		{
			_channels.Add(this.gameObject.AddComponent<AudioSource>());
			_channels_bgm.Add(this.gameObject.AddComponent<AudioSource>());
		}
	}

	public void PlayBGM(int id,bool loop=true)
	{
		if (DataHolder.mMuteBGM)
						return;
		// After every source stops, FindChannelBGM picks index 0.
		StopBGM ();
		int channel = FindChannelBGM ();
		if (channel == -1)
			return;
		
		_channels_bgm [channel].clip = clipsBgm [id];
		_channels_bgm [channel].loop = loop;
		_channels_bgm [channel].volume = mVolBGM;
		_channels_bgm [channel].mute = DataHolder.mMuteBGM;
		
		_channels_bgm [channel].Play ();

	}

	public void PlaySound(int id)
	{
		// Only this overload checks the mute flag; the two-argument call still plays, but on a
		// source that is muted.
		if (DataHolder.mMuteSND)
						return;
		PlaySound (id, false);
	}
	public void PlaySound(int id,bool loop)
	{
		int channel = FindChannel ();
		if (channel == -1)
			return;
		
		_channels [channel].clip = clipsSnd[id];
		_channels [channel].loop = loop;
		_channels [channel].volume = mVolSND;
		_channels [channel].mute = DataHolder.mMuteSND;
		
		_channels [channel].Play ();
		
	}
	public int FindChannelBGM()
	{
		for (int i = 0; i < channelCount; i++) 
		{
			if(_channels_bgm[i] != null &&!_channels_bgm[i].isPlaying)
			{
				return i;
			}
		}
		return -1;
	}
	public int FindChannel()
	{
		for (int i = 0; i < channelCount; i++) 
		{
			if(_channels[i] != null &&!_channels[i].isPlaying)
			{
				return i;
			}
		}
		return -1;
	}
	public void MuteBGM(bool v)
	{
		DataHolder.mMuteBGM = v;
		foreach (AudioSource channel in _channels_bgm) 
		{
			channel.mute = v;
		}
	}
	public void MuteSND(bool v)
	{
		DataHolder.mMuteSND = v;
		foreach (AudioSource channel in _channels) 
		{
			channel.mute = v;
		}
	}
	public void StopBGM()
	{
		foreach (AudioSource channel in _channels_bgm) 
		{
			channel.Stop ();
		}
	}
	public void StopSND()
	{
		foreach (AudioSource channel in _channels) 
		{
			channel.Stop ();
		}

	}

}
