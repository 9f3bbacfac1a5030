// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener (Unity engine): no sound; an AudioSource keeps
// its settings and records the names of the clips it played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        [NonSerialized] public bool isPlaying;
        [NonSerialized] public List<string> Played = new List<string>();

        public void Play()
        {
            isPlaying = clip != null;
            if (isPlaying)
                Played.Add(clip.name);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
                Played.Add(clip.name);
        }
    }
}
