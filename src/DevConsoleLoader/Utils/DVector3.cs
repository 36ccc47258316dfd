/*
 * Copies a Vector3's X, Y and Z into a serializable class, used by DTransform for position and
 * scale.
 */
using System;
using UnityEngine;

namespace DevConsoleLoader.Utils;

[Serializable]
public class DVector3
{
    public float X;

    public float Y;

    public float Z;

    public static DVector3 Copy(Vector3 vec)
    {
        return new DVector3
        {
            X = vec.x,
            Y = vec.y,
            Z = vec.z
        };
    }
}
