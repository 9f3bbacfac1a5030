/// <summary>
/// A chicken's speech-bubble emote; the value indexes ChickenEmoteHandler.talkParticleMats.
/// </summary>
public enum EmoteType { Love, Happy, Exclaim, Annoyed, Swears }
