/*
 * Serializable sound entry holding a clip, its category, play length in seconds, a volume
 * multiplier and random pitch bounds.
 */
using UnityEngine;

[System.Serializable]
public class AudioClass
{
    public enum audioType {UISound, SpacialSound, Music, Ambient }

    public audioType AudioType;
    public AudioClip Clip;
    public float ClipTime;
    [Range(0f,1f)]
    public float VolumeAffector = 1f;
    public Vector2 PitchRange;

}
