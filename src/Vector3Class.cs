/*
 * Serializable float triple that mirrors a Vector3. SetVector copies the components in, and Value
 * builds a new Vector3 from them.
 */
using System;
using System.Diagnostics.Contracts;
using System.Xml.Serialization;
using UnityEngine;
[System.Serializable]
public class Vector3Class
{
    public float x;
    public float y;
    public float z;

    public Vector3Class()
    {

    }

    public Vector3 Value()
    {
        return new Vector3(x,y,z);
    }

    public void SetVector(Vector3 toVector)
    {
        x = toVector.x;
        y = toVector.y;
        z = toVector.z;
    }
}
