/*
 * Sits on a hero model; Play starts the model's animation (HeroTile plays it when the hero is set on).
 */
using UnityEngine;

public class DmxAvatar : MonoBehaviour
{
	public void Play()
	{
		Animation anim = GetComponentInChildren<Animation>();
		if (anim != null)
			anim.Play();
	}
}
