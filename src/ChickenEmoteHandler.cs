/*
 * Shows talk bubbles and plays speech sounds for a chicken. Start creates one particle instance
 * under spawnPos and hides it. InitializeTalk or PlayEmote arm a timer, and Update shows a bubble
 * each time the wait runs out. A talk repeats until StopTalk clears the flag, while an emote shows
 * once and then disarms itself. Both entry points return early if a talk or emote is already
 * armed.
 */
using UnityEngine;
using System;
using Sirenix.OdinInspector;

public class ChickenEmoteHandler : MonoBehaviour {

    public Material[] talkParticleMats;
    public ParticleSystem talkParticle;
    ParticleSystem talkParticleInstance;
    Renderer talkParticlesRenderer;
    public ChickenAnimatorController anim;
    public bool talkInitialized = false;
    float timeStart;
    public Transform spawnPos;
    /// <summary>
    /// Sent to the Animator's TalkNum float: 0 for followers, and 1 or 2 for leaders.
    /// </summary>
    float animTalkNum = -1;
    float timeToWait = 0.1f;
    /// <summary>
    /// A value of -1 means pick a random bubble material; any other value indexes talkParticleMats
    /// directly.
    /// </summary>
    int currentIndex = -1;
    bool playOnce = false;

	void Start () {
        talkParticleInstance = Instantiate(talkParticle, spawnPos.position, Quaternion.LookRotation(Vector3.up, transform.forward), spawnPos);
        talkParticleInstance.gameObject.SetActive(false);
        talkParticlesRenderer = talkParticleInstance.GetComponent<Renderer>();
	}

    void Update() {
        // Timed against TimeOfDay's game clock rather than frame time.
        if (talkInitialized && (TimeOfDay.TotalTimeInSeconds - timeStart > timeToWait)) {
            PlaySpeechBubble(currentIndex);
            // An emote shows only once, so the flag is cleared to let the next talk or emote
            // start.
            if (playOnce) {
                talkInitialized = false;
                playOnce = false;
                return;
            }
            timeStart = TimeOfDay.TotalTimeInSeconds;

        }
    }

    public void InitializeTalk(bool isLeader) {

        if (talkInitialized) {
            return;
        }
       
        animTalkNum = 0;
        if (isLeader) {
            // The int overload of Range excludes its upper bound, so leaders get 1 or 2.
            animTalkNum = UnityEngine.Random.Range(1, 3);
        }

        // The int overload again, giving a wait of 3 or 4 seconds between bubbles.
        timeToWait = UnityEngine.Random.Range(3, 5);
        timeStart = TimeOfDay.TotalTimeInSeconds;
        talkInitialized = true;
        PlayAnimation();
        currentIndex = -1;
        playOnce = false;
    }

    public void PlayAnimation() {
        anim.EnableAnimation("Talk");
        anim.SetAnimatorFloat("TalkNum", animTalkNum);
    }

    public void PlaySpeechBubble(int index) {
        if (index == -1) {
            talkParticlesRenderer.material = talkParticleMats[UnityEngine.Random.Range(0, talkParticleMats.Length)];
        }
        else {
            talkParticlesRenderer.material = talkParticleMats[index];
        }
        talkParticleInstance.gameObject.SetActive(true);
        talkParticleInstance.Play();

        AudioManager.instance.PlaySpeechSound(transform, false);
    }

    public void StopTalk()
    {
        anim.DisableAnimation("Talk");
        talkInitialized = false;
    }

    public void PlayEmote(EmoteType type, float delay)  {
        if (talkInitialized) {
            return;
        }
        talkInitialized = true;
        timeToWait = delay;
        timeStart = TimeOfDay.TotalTimeInSeconds;
        // The emote's integer value is used directly as the material index, so talkParticleMats
        // must follow the enum's order.
        currentIndex = (int)type;
        playOnce = true;
    }
}
