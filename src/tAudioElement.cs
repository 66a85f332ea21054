/*
 * Holds one inspector-editable sound entry: a clip, whether it loops, and its playback volume.
 */
using System;
using UnityEngine;

[Serializable]
public class tAudioElement
{
	public AudioClip m_clip;
	public bool m_loop;

	public float m_volume = 1.0f;
}
