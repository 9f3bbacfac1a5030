/*
 * Central audio hub: it plays UI, music, ambient and positional sounds through fixed AudioSources,
 * keeps three volume settings in PlayerPrefs, and drives pools of AudioPerformer objects for
 * chook, speech and building sounds. Start loads the saved volumes before starting music track 0
 * on a loop. Update runs the ambient fade, moves the listener and recomputes the performer
 * distance from the camera's orthographic zoom, and at random intervals plays a chook sound on a
 * transform from ChookTransforms, which AudioTargetCollector fills. Performer requests take the
 * first pooled performer whose InUse flag is clear. The slider handlers rescale sources that are
 * already playing by each clip's VolumeAffector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class AudioManager : MonoBehaviour
{
    public Transform AudioListener;
    /// <summary>
    /// When true, Update leaves the listener position and PerformerMinDistance untouched, so both
    /// keep their last values.
    /// </summary>
    public bool Use2DSound;
    /// <summary>
    /// Listener local position at the closest zoom; Update lerps from the origin towards it as the
    /// camera zooms in.
    /// </summary>
    public Vector3 CameraLocalPosition;
    public AudioSource UIAudioSource;
    public AudioSource MusicAudioSource;
    public AudioSource AmbientAudioSource;
    public Slider UISlider;
    public Slider SoundEffectSlider;
    public Slider MusicSlider;
    public GameController gameController;

    [Range(0f, 1f)]
    public float UISoundVolume;
    public AudioClass[] UISounds;
    public AudioClass[] SpecificUISounds;
    [Range(0f, 1f)]
    public float SpacialSoundVolume;
    /// <summary>
    /// Pitch bounds shared by every PlaySpacialSound call; the per-clip PitchRange of SpacialSounds
    /// is not used there.
    /// </summary>
    public Vector2 SpacialSoundPitchRange = new Vector2();
    public AudioClass[] SpacialSounds;
    /// <summary>
    /// Zoom factor: Start sets it to 1/(1+t) and Update to 1 - t', where t is the zoom position
    /// within ZoomBounds.
    /// </summary>
    private float AmbientDistance;
    public AudioClass[] AmbientSounds;

    
    [Range(0f, 1f)]
    public float MusicVolume;
    public AudioClass[] MusicSounds;


    /// <summary>
    /// Recomputed each frame from the zoom and handed to every Perform call, which plays nothing
    /// when the value is exactly 0.
    /// </summary>
    [FoldoutGroup("Audio Performers")]
    [ReadOnly]
    public float PerformerMinDistance;

    /// <summary>
    /// Minimum and maximum seconds between random chook sounds; x must not exceed y.
    /// </summary>
    [FoldoutGroup("Performer Targets")]
    public Vector2 ChookPerformerTimes;
    /// <summary>
    /// Time.time at which the next random chook sound is due.
    /// </summary>
    private float CurrentChookTimer;
    /// <summary>
    /// Filled and emptied by AudioTargetCollector trigger events; Update picks one entry at random.
    /// </summary>
    [FoldoutGroup("Performer Targets")]
    [ReadOnly]
    public List<Transform> ChookTransforms = new List<Transform>();
    /// <summary>
    /// Pool of chook voices; each performer plays one sound at a time and is skipped while InUse.
    /// </summary>
    [FoldoutGroup("Audio Performers")]
    public AudioPerformer[] ChookPerformers;


    [FoldoutGroup("Audio Performers")]
    public AudioPerformer[] SpeechPerformers;

    [FoldoutGroup("Audio Performers")]
    public AudioPerformer[] BuildingPerformers;



    [FoldoutGroup("Performer Sounds")]
    public AudioClass[] ChookSounds;

    [FoldoutGroup("Performer Sounds")]
    public AudioClass[] SpeechSounds;

    [FoldoutGroup("Performer Sounds")]
    public AudioClass[] BuildingSounds;

    private int selectedChookTransform;
    public bool DebugPerformers;
    [ShowIf("DebugPerformers", true)]
    public Transform debugPos;
    private float debugTime;

    /// <summary>
    /// Set by StopAmbient, and cleared either when Update finishes the fade or when PlayAmbient or
    /// a hard stop overrides it.
    /// </summary>
    private bool fadeOutAmbient;
    private float fadeTime;
    /// <summary>
    /// Ambient volume when the fade started; it is restored after the clip stops so the source is
    /// not left silent.
    /// </summary>
    private float fadeFromVol;

    /// <summary>
    /// Static handle used by other classes such as BuildingInScene.
    /// </summary>
    public static AudioManager instance;

    public enum AudioPerformerType {Chook, Speech, Building}
    public enum UISound {Click}
    public enum UIPanelSoundType {Submit}

    // Start is called before the first frame update
    void Start()
    {
        // Only the first AudioManager to run Start becomes the instance; later ones do not replace
        // it.
        if (!instance)
            instance = this;

        // The serialized MusicAudioSource is replaced by whatever FindHelper returns for the Music
        // tag.
        MusicAudioSource = (AudioSource)FindHelper.FindComponentOfTypeAndTag<AudioSource>("Music");
        if (MusicAudioSource)
            MusicAudioSource.enabled = true;
       

        // Loading the saved volumes has to come before PlayMusic, because PlayMusic multiplies by
        // MusicVolume.
        SetSliders();
        // Example with ZoomBounds (5,25) and orthographic size 15: t = 10/20 = 0.5, so
        // AmbientDistance = 1/1.5 ≈ 0.667.
        if (gameController)
            AmbientDistance = 1 * (1f / (1 + (gameController.MainVirtualCamera.m_Lens.OrthographicSize - gameController.ZoomBounds.x) / (gameController.ZoomBounds.y - gameController.ZoomBounds.x)));

        
        PlayMusic(0, true);
        // The first random chook sound is scheduled ChookPerformerTimes.x to .y seconds after
        // start.
        CurrentChookTimer = Time.time + Random.Range(ChookPerformerTimes.x, ChookPerformerTimes.y);
    }

    // Update is called once per frame
    void Update()
    {
        if(fadeOutAmbient)
        {
            // fadeTime rises by deltaTime/2, so the lerp runs from fadeFromVol to 0 over about two
            // seconds; for example, from 0.8 the volume is 0.4 after one second, and the clip
            // stops once it drops to 0.01 or below.
            if (AmbientAudioSource.volume > .01f)
            {
                fadeTime += Time.deltaTime / 2;
                AmbientAudioSource.volume = Mathf.Lerp(fadeFromVol, 0, fadeTime);
            }
            else
            {
                // After the stop the volume is put back to fadeFromVol and the fade state is
                // reset, ready for the next PlayAmbient.
                AmbientAudioSource.Stop();
                AmbientAudioSource.volume = fadeFromVol;
                fadeTime = 0;
                fadeOutAmbient = false;
            }

        }
        if (!Use2DSound)
        {
            // The divisor uses ZoomBounds.y - 2, so the value reaches 0 two units before the
            // maximum zoom. Example with bounds (5,25) and size 15: 1 - 10/18 ≈ 0.444. At size 5
            // it is 1, and above 23 it goes negative.
            AmbientDistance = 1 - (gameController.MainVirtualCamera.m_Lens.OrthographicSize - gameController.ZoomBounds.x) / (gameController.ZoomBounds.y - 2 - gameController.ZoomBounds.x);
            // Vector3.Lerp clamps its factor to 0..1, so the listener stays at the origin once
            // zoomed out past y - 2 and sits at CameraLocalPosition at the closest zoom.
            AudioListener.localPosition = Vector3.Lerp(Vector3.zero, CameraLocalPosition, AmbientDistance);
            UpdatePerformerRadii();
        }

        // The check is skipped while no chook targets are inside the collector trigger; after each
        // play the next time is drawn again.
        if(ChookTransforms.Count > 0 && Time.time > CurrentChookTimer)
        {
            selectedChookTransform = Random.Range(0, ChookTransforms.Count);
            PlayAudioPerformer(ChookTransforms[selectedChookTransform], AudioPerformerType.Chook, true);
            CurrentChookTimer = Time.time + Random.Range(ChookPerformerTimes.x, ChookPerformerTimes.y);
        }
    }

    private void UpdatePerformerRadii()
    {
        // Same formula as AmbientDistance in Update, so it is 0, and performers stay silent,
        // exactly when the orthographic size equals ZoomBounds.y - 2.
        PerformerMinDistance = 1 - (gameController.MainVirtualCamera.m_Lens.OrthographicSize - gameController.ZoomBounds.x) / (gameController.ZoomBounds.y - 2 - gameController.ZoomBounds.x);
    }

    /// <summary>
    /// Plays a random sound from the matching pool on one free performer. Chook and speech requests
    /// are dropped when any performer of that pool already targets the same transform, so one
    /// object never stacks voices. Building requests skip that check. If every performer is InUse,
    /// nothing plays.
    /// </summary>
    public void PlayAudioPerformer(Transform audioTransform, AudioPerformerType performerType, bool trackTransform = true)
    {
        switch (performerType)
        {
            case AudioPerformerType.Chook:
                for (int j = 0; j < ChookPerformers.Length; j++)
                {
                    if (ChookPerformers[j].currentTarget == audioTransform)
                        return;
                }
                for (int i = 0; i < ChookPerformers.Length; i++)
                {
                    if (ChookPerformers[i].InUse)
                        continue;

                    // Random.Range with int arguments excludes the upper bound, so any index into
                    // ChookSounds can be picked.
                    ChookPerformers[i].Perform(ChookSounds[Random.Range(0, ChookSounds.Length)], audioTransform, PerformerMinDistance, SpacialSoundVolume, trackTransform);
                    break;
                }
                break;
            case AudioPerformerType.Speech:


                for (int j = 0; j < SpeechPerformers.Length; j++)
                {
                    if (SpeechPerformers[j].currentTarget == audioTransform)
                        return;
                }
                for (int i = 0; i < SpeechPerformers.Length; i++)
                {
                    if (SpeechPerformers[i].InUse)
                        continue;
                    SpeechPerformers[i].Perform(SpeechSounds[Random.Range(0, SpeechSounds.Length)], audioTransform, PerformerMinDistance, SpacialSoundVolume, trackTransform);
                    break;
                }
                break;

            case AudioPerformerType.Building:

                for (int i = 0; i < BuildingPerformers.Length; i++)
                {
                    if (BuildingPerformers[i].InUse)
                        continue;

                    BuildingPerformers[i].Perform(BuildingSounds[Random.Range(0, BuildingSounds.Length)], audioTransform, PerformerMinDistance, SpacialSoundVolume, trackTransform);
                    break;
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Plays the given sound rather than a random one. With no break in the loops, every free
    /// performer of the pool gets the sound, the duplicate-target check is not done, and the
    /// performers track their target through the four-argument Perform.
    /// </summary>
    public void PlayAudioPerformer(Transform audioTransform, AudioPerformerType performerType, AudioClass sound)
    {
        switch (performerType)
        {
            case AudioPerformerType.Chook:
                for (int i = 0; i < ChookPerformers.Length; i++)
                {
                    if (ChookPerformers[i].InUse)
                        continue;

                    ChookPerformers[i].Perform(sound, audioTransform, PerformerMinDistance, SpacialSoundVolume);
                }
                break;
            case AudioPerformerType.Speech:
                for (int i = 0; i < SpeechPerformers.Length; i++)
                {
                    if (SpeechPerformers[i].InUse)
                        continue;

                    SpeechPerformers[i].Perform(sound, audioTransform, PerformerMinDistance, SpacialSoundVolume);
                }
                break;

            case AudioPerformerType.Building:

                for (int i = 0; i < BuildingPerformers.Length; i++)
                {
                    if (BuildingPerformers[i].InUse)
                        continue;

                    BuildingPerformers[i].Perform(sound, audioTransform, PerformerMinDistance, SpacialSoundVolume);
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Speech path that ignores targets more than 15 world units from the listener. Otherwise it
    /// follows the Speech case of PlayAudioPerformer: it skips a transform that is already voiced
    /// and uses the first free performer.
    /// </summary>
    public void PlaySpeechSound(Transform audioTransform, bool trackTransform)
    {
        if(Vector3.Distance(audioTransform.position, AudioListener.position) > 15)
        {
            return;
        }
        for (int j = 0; j < SpeechPerformers.Length; j++)
        {
            if (SpeechPerformers[j].currentTarget == audioTransform)
                return;
        }
        for (int i = 0; i < SpeechPerformers.Length; i++)
        {
            if (SpeechPerformers[i].InUse)
                continue;

            SpeechPerformers[i].Perform(SpeechSounds[Random.Range(0, SpeechSounds.Length)], audioTransform, PerformerMinDistance, SpacialSoundVolume, trackTransform);
            break;
        }

    }

    /// <summary>
    /// Always plays UISounds[0], scaled by the UI volume and with a pitch drawn from that entry's
    /// PitchRange.
    /// </summary>
    public void PlayUISound()
    {
        UIAudioSource.clip = UISounds[0].Clip;
        UIAudioSource.volume = UISoundVolume * UISounds[0].VolumeAffector;
        UIAudioSource.pitch = Random.Range(UISounds[0].PitchRange.x, UISounds[0].PitchRange.y);
        UIAudioSource.Play();
    }
    /// <summary>
    /// soundID indexes UISounds directly; BuildingInScene passes UISound.Click, which is 0.
    /// </summary>
    public void PlayUISound(int soundID)
    {
        UIAudioSource.clip = UISounds[soundID].Clip;
        UIAudioSource.volume = UISoundVolume * UISounds[soundID].VolumeAffector;
        UIAudioSource.pitch = Random.Range(UISounds[soundID].PitchRange.x, UISounds[soundID].PitchRange.y);
        UIAudioSource.Play();
    }

    /// <summary>
    /// The pitch is not set here, so it keeps whatever the previous UI sound left on UIAudioSource.
    /// </summary>
    public void PlayUISoundRandom()
    {
        int i = Random.Range(0, UISounds.Length);
        UIAudioSource.clip = UISounds[i].Clip;
        UIAudioSource.volume = UISoundVolume * UISounds[i].VolumeAffector;
        UIAudioSource.Play();
    }

    /// <summary>
    /// Same as PlayUISound(int), but it reads the SpecificUISounds array.
    /// </summary>
    public void PlaySpecificUISound(int soundID)
    {
        UIAudioSource.clip = SpecificUISounds[soundID].Clip;
        UIAudioSource.volume = UISoundVolume * SpecificUISounds[soundID].VolumeAffector;
        UIAudioSource.pitch = Random.Range(SpecificUISounds[soundID].PitchRange.x, SpecificUISounds[soundID].PitchRange.y);
        UIAudioSource.Play();
    }

    /// <summary>
    /// Plays SpacialSounds[0] on a caller-owned source using the sound-effect volume.
    /// </summary>
    public void PlaySpacialSound(AudioSource spacialSource)
    {
        spacialSource.clip = SpacialSounds[0].Clip;
        spacialSource.volume = SpacialSoundVolume * SpacialSounds[0].VolumeAffector;
        spacialSource.pitch = Random.Range(SpacialSoundPitchRange.x, SpacialSoundPitchRange.y);
        spacialSource.Play();
    }

    public void PlaySpacialSound(AudioSource spacialSource, int soundID)
    {
        spacialSource.clip = SpacialSounds[soundID].Clip;
        spacialSource.volume = SpacialSoundVolume * SpacialSounds[soundID].VolumeAffector;

        // dist is 0 at ZoomBounds.x and 1 at ZoomBounds.y. The rolloff range then shrinks as the
        // camera zooms out: min/max are 10/35 at the closest zoom and 5/17.5 at the farthest.
        float dist = (gameController.MainVirtualCamera.m_Lens.OrthographicSize - gameController.ZoomBounds.x) / (gameController.ZoomBounds.y - gameController.ZoomBounds.x);
        spacialSource.minDistance = 1 * (10f / (1 + dist));
        spacialSource.maxDistance = 1 * (35f / (1 + dist));

        spacialSource.pitch = Random.Range(SpacialSoundPitchRange.x, SpacialSoundPitchRange.y);
        spacialSource.Play();
    }

    /// <summary>
    /// The loop flag is left as set by an earlier PlayMusic(int, bool).
    /// </summary>
    public void PlayMusic()
    {
        MusicAudioSource.clip = MusicSounds[0].Clip;
        MusicAudioSource.volume = MusicVolume * MusicSounds[0].VolumeAffector;
        MusicAudioSource.Play();
    }

    public void PlayMusic(int soundID, bool looping)
    {
        MusicAudioSource.clip = MusicSounds[soundID].Clip;
        MusicAudioSource.volume = MusicVolume * MusicSounds[soundID].VolumeAffector;
        MusicAudioSource.loop = looping;
        MusicAudioSource.Play();
    }

    /// <summary>
    /// Ambient loops are scaled by the sound-effect volume, not by a separate setting.
    /// </summary>
    public void PlayAmbient(int SoundID, bool looping)
    {
        AmbientAudioSource.clip = AmbientSounds[SoundID].Clip;
        AmbientAudioSource.volume = SpacialSoundVolume * AmbientSounds[SoundID].VolumeAffector;
        AmbientAudioSource.loop = looping;
        AmbientAudioSource.Play();
        // A fade-out still running for the previous clip no longer applies.
        fadeOutAmbient = false;
    }

    /// <summary>
    /// Acts only if the requested entry's clip is the one currently loaded, so stopping a different
    /// ambient does nothing. A fade request made while a fade is already running is ignored.
    /// </summary>
    public void StopAmbient(int SoundID, bool fadeOut)
    {
        if (AmbientAudioSource.clip != AmbientSounds[SoundID].Clip)
            return;

        if(fadeOut)
        {
            if(fadeOutAmbient)
            {
                return;
            }

            // Starting from fadeTime 0 and the current volume lets Update lerp down from where the
            // volume is now.
            fadeTime = 0;
            fadeOutAmbient = true;
            fadeFromVol = AmbientAudioSource.volume;
        }
        else
        {
            // A hard stop also cancels any fade in progress.
            AmbientAudioSource.Stop();
            fadeOutAmbient = false;
        }
    }

    /// <summary>
    /// On first run the defaults are written first: UI 1, sound effects 1, music 0.5. The loaded
    /// values are then pushed into the three sliders.
    /// </summary>
    public void SetSliders()
    {
        if (!PlayerPrefs.HasKey("UIVol"))
        {
            PlayerPrefs.SetFloat("UIVol", 1);
        }
        UISoundVolume = PlayerPrefs.GetFloat("UIVol");

        if (!PlayerPrefs.HasKey("SEVol"))
        {
            PlayerPrefs.SetFloat("SEVol", 1);
        }
        SpacialSoundVolume = PlayerPrefs.GetFloat("SEVol");

        if (!PlayerPrefs.HasKey("MusicVol"))
        {
            PlayerPrefs.SetFloat("MusicVol", .5f);
        }
        MusicVolume = PlayerPrefs.GetFloat("MusicVol");


        UISlider.value = UISoundVolume;
        SoundEffectSlider.value = SpacialSoundVolume;
        MusicSlider.value = MusicVolume;
    }

    /// <summary>
    /// Saves the UI slider value; later UI sounds pick it up because each Play call reads
    /// UISoundVolume.
    /// </summary>
    public void ChangeVolumeUI()
    {
        UISoundVolume = UISlider.value;
        PlayerPrefs.SetFloat("UIVol", UISoundVolume);
    }

    /// <summary>
    /// Saves the sound-effect slider and rescales ambient and every performer source, idle ones
    /// included, by their stored affectors.
    /// </summary>
    public void ChangeVolumeSoundEffect()
    {
        SpacialSoundVolume = SoundEffectSlider.value;
        PlayerPrefs.SetFloat("SEVol", SpacialSoundVolume);
        // Ambient is rescaled with the affector of the ambient clip that is loaded.
        for (int i = 0; i < AmbientSounds.Length; i++)
            if (AmbientSounds[i].Clip == AmbientAudioSource.clip)
                AmbientAudioSource.volume = SpacialSoundVolume * AmbientSounds[i].VolumeAffector;

        for (int i = 0; i < ChookPerformers.Length; i++)
            ChookPerformers[i].source.volume = SpacialSoundVolume * ChookPerformers[i].currentSoundAffector;

        for (int i = 0; i < SpeechPerformers.Length; i++)
            SpeechPerformers[i].source.volume = SpacialSoundVolume * SpeechPerformers[i].currentSoundAffector;

        for (int i = 0; i < BuildingPerformers.Length; i++)
            BuildingPerformers[i].source.volume = SpacialSoundVolume * BuildingPerformers[i].currentSoundAffector;
    }

    public void ChangeVolumeMusic()
    {
        // The raw slider value is written first, so it remains the volume if the loaded clip
        // matches no MusicSounds entry.
        MusicVolume = MusicSlider.value;
        PlayerPrefs.SetFloat("MusicVol", MusicVolume);
        MusicAudioSource.volume = MusicVolume;
        // The playing track's affector applies, as in PlayMusic.
        for (int i = 0; i < MusicSounds.Length; i++)
            if (MusicSounds[i].Clip == MusicAudioSource.clip)
                MusicAudioSource.volume = MusicVolume * MusicSounds[i].VolumeAffector;
    }

    /// <summary>
    /// Inspector button that plays one UI sound the same way as PlaySpecificUISound or
    /// PlayUISound(int).
    /// </summary>
    [Button(ButtonSizes.Medium, ButtonStyle.FoldoutButton)]
    public void TestUISounds(bool specificSounds, int soundID)
    {
        if(specificSounds)
        {
            UIAudioSource.clip = SpecificUISounds[soundID].Clip;
            UIAudioSource.volume = UISoundVolume * SpecificUISounds[soundID].VolumeAffector;
            UIAudioSource.pitch = Random.Range(SpecificUISounds[soundID].PitchRange.x, SpecificUISounds[soundID].PitchRange.y);
            UIAudioSource.Play();
        }
        else
        {
            UIAudioSource.clip = UISounds[soundID].Clip;
            UIAudioSource.volume = UISoundVolume * UISounds[soundID].VolumeAffector;
            UIAudioSource.pitch = Random.Range(UISounds[soundID].PitchRange.x, UISounds[soundID].PitchRange.y);
            UIAudioSource.Play();
        }
    }
}
