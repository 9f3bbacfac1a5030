using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Slides UI panels on and off screen. A panel's on-screen place is where it stands when first
/// seen; off screen is that place moved by OffScreenOffset. Panels that slide out are switched off.
/// </summary>
public class TransitionManager : MonoBehaviour
{
    public enum TransType { Parallel }
    public enum InOut { In, Out }

    public float LerpSpeed = 3f;
    public Vector3 OffScreenOffset = new Vector3(-2000f, 0f, 0f);

    class Lerp
    {
        public Transform Panel;
        public Vector3 From, To;
        public float Progress, Speed;
        public bool Out;
    }

    List<Lerp> lerps = new List<Lerp>();
    // Main panels on screen now; the next main panel that comes in sends them out beside it.
    List<Transform> prevLerps = new List<Transform>();
    Dictionary<Transform, Vector3> onScreenPositions = new Dictionary<Transform, Vector3>();

    /// <summary>
    /// sendOutPrevious slides the earlier main panels out as this one comes in (in parallel);
    /// keepAsPrevious marks this panel as a main panel for the next transition.
    /// </summary>
    public void BeginTransition(Transform panel, TransType type, InOut direction, bool sendOutPrevious, bool keepAsPrevious, float speed)
    {
        if (direction == InOut.In)
        {
            panel.gameObject.SetActive(true);

            if (sendOutPrevious)
            {
                for (int i = 0; i < prevLerps.Count; i++)
                {
                    if (prevLerps[i] != panel)
                        StartLerp(prevLerps[i], true, speed);
                }
                prevLerps.Clear();
            }

            if (keepAsPrevious && !prevLerps.Contains(panel))
                prevLerps.Add(panel);
        }
        else
        {
            prevLerps.Remove(panel);
        }

        StartLerp(panel, direction == InOut.Out, speed);
    }

    /// <summary>
    /// Queues a panel to go out with the main panels when the next main panel comes in.
    /// </summary>
    public void AddItemToPrevLerps(Transform panel)
    {
        if (!prevLerps.Contains(panel))
            prevLerps.Add(panel);
    }

    void StartLerp(Transform panel, bool slideOut, float speed)
    {
        if (!onScreenPositions.ContainsKey(panel))
            onScreenPositions[panel] = panel.localPosition;

        lerps.RemoveAll(l => l.Panel == panel);

        Lerp lerp = new Lerp();
        lerp.Panel = panel;
        lerp.From = panel.localPosition;
        lerp.To = slideOut ? onScreenPositions[panel] + OffScreenOffset : onScreenPositions[panel];
        lerp.Speed = speed;
        lerp.Out = slideOut;
        lerps.Add(lerp);
    }

    void Update()
    {
        for (int i = lerps.Count - 1; i >= 0; i--)
        {
            Lerp lerp = lerps[i];
            lerp.Progress += Time.deltaTime * lerp.Speed;
            lerp.Panel.localPosition = Vector3.Lerp(lerp.From, lerp.To, lerp.Progress);

            if (lerp.Progress >= 1f)
            {
                lerps.RemoveAt(i);
                if (lerp.Out)
                    lerp.Panel.gameObject.SetActive(false);
            }
        }
    }
}
