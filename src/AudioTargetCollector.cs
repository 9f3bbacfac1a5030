/*
 * Trigger that adds the transform of each collider entering it to AudioManager.ChookTransforms and
 * removes it again on exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioTargetCollector : MonoBehaviour
{
    public AudioManager audioManager;

    public void OnTriggerEnter(Collider other)
    {
        audioManager.ChookTransforms.Add(other.transform);
    }

    public void OnTriggerExit(Collider other)
    {
        audioManager.ChookTransforms.Remove(other.transform);
    }
}
