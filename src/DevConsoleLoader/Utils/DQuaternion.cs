/*
 * Holds a rotation's four quaternion components as public serializable floats, taken unchanged
 * from a UnityEngine Quaternion.
 */
using System;
using UnityEngine;

namespace DevConsoleLoader.Utils;

[Serializable]
public class DQuaternion
{
    public float X;

    public float Y;

    public float Z;

    public float W;

    public static DQuaternion Copy(Quaternion quad)
    {
        return new DQuaternion
        {
            X = quad.x,
            Y = quad.y,
            Z = quad.z,
            W = quad.w
        };
    }
}
