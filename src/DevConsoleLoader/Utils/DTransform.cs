/*
 * Records a transform as position, scale and rotation, each converted to a serializable class.
 */
using System;
using UnityEngine;

namespace DevConsoleLoader.Utils;

[Serializable]
public class DTransform
{
    public DVector3 Position;

    public DVector3 Scale;

    public DQuaternion Rotation;

    public static DTransform Copy(Transform t)
    {
        // Position and rotation are world-space values, while scale is localScale and so relative
        // to the parent.
        return new DTransform
        {
            Position = DVector3.Copy(t.position),
            Scale = DVector3.Copy(t.localScale),
            Rotation = DQuaternion.Copy(t.rotation)
        };
    }
}
