/*
 * Pooled positional voice that AudioManager hands sounds to. Perform moves it onto a target, plays
 * the clip as a one-shot and marks it InUse. Update follows the target and frees the performer
 * once the sound's ClipTime has passed. The stored VolumeAffector lets the volume be rescaled
 * later.
 */
using UnityEngine;

public class AudioPerformer : MonoBehaviour
{
    public AudioManager audioManager;
    public AudioSource source;
    public bool InUse;
    public bool TrackTarget;
    public Transform currentTarget;
    /// <summary>
    /// Time.time at which the performer becomes free again. It is based on AudioClass.ClipTime, not
    /// on the clip's real length.
    /// </summary>
    private float WaitTimer;

    /// <summary>
    /// Kept so AudioManager.ChangeVolumeSoundEffect and UpdateVolume can rescale by the current
    /// sound's multiplier.
    /// </summary>
    public float currentSoundAffector = 1f;

    private void Update()
    {
        if(InUse)
        {
            if(TrackTarget && currentTarget != null)
            {
                transform.position = currentTarget.position;
            }
            if (Time.time > WaitTimer)
            {
                InUse = false;
            }
        }
    }

    public void Perform(AudioClass sound, Transform audioPosition, float minDistance, float baseVolume)
    {
        Debug.Log("In the Perform Method");
        // A minDistance of exactly 0 skips playback and leaves every field as it was. Otherwise
        // the value is not used.
        if (minDistance == 0)
            return;

        currentTarget = audioPosition;

        // A null target frees the performer and leaves currentTarget null.
        if(currentTarget == null)
        {
            Debug.Log("Tried to perform, but target was null");
            InUse = false;
            return;
        }

        Debug.Log("SHould be performing");
        TrackTarget = true;

        currentTarget = audioPosition;
        transform.position = currentTarget.position;

        source.pitch = Random.Range(sound.PitchRange.x, sound.PitchRange.y);
        source.volume = baseVolume * sound.VolumeAffector;

        currentSoundAffector = sound.VolumeAffector;

        // PlayOneShot is scaled by the source volume set just above, so later changes to
        // source.volume also affect the sound while it is still playing.
        source.PlayOneShot(sound.Clip);
        WaitTimer = Time.time + sound.ClipTime;

        InUse = true;
    }

    public void Perform(AudioClass sound, Transform audioPosition, float minDistance, float baseVolume, bool trackTarget)
    {
        if (minDistance == 0)
            return;

        currentTarget = audioPosition;

        if (currentTarget == null)
        {
            InUse = false;
            return;
        }


        // Same as the four-argument Perform, except that the caller decides whether the performer
        // follows its target while it plays.
        TrackTarget = trackTarget;
        transform.position = currentTarget.position;

        source.pitch = Random.Range(sound.PitchRange.x, sound.PitchRange.y);
        source.volume = baseVolume * sound.VolumeAffector;

        currentSoundAffector = sound.VolumeAffector;

        source.PlayOneShot(sound.Clip);
        WaitTimer = Time.time + sound.ClipTime;

        InUse = true;
    }

    /// <summary>
    /// toVol is the base volume, for example the sound-effect setting; the current sound's affector
    /// is applied on top.
    /// </summary>
    public void UpdateVolume(float toVol)
    {
        source.volume = toVol * currentSoundAffector;
    }

}
