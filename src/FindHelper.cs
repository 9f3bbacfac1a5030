/*
 * Returns the first active T whose tag matches, or null when none does; with several matches, the
 * winner depends on FindObjectsOfType's order.
 */
using UnityEngine;
using System;

public class FindHelper {

    public static UnityEngine.Object FindComponentOfTypeAndTag<T>(string tag) where T : Behaviour
    {
        UnityEngine.Object[] found = UnityEngine.Object.FindObjectsOfType(typeof(T));

        foreach (Behaviour behaviour in found) {
            if (behaviour.tag == tag)
            {
                return behaviour;
            }
        }

        return null;

    }

}
