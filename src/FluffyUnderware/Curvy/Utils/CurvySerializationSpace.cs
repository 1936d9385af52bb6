/*
 * Declares the three serialization space choices as an enum.
 */
using UnityEngine;

namespace FluffyUnderware.Curvy.Utils
{
    /// <summary>
    /// Serialization space
    /// </summary>
    public enum CurvySerializationSpace
    {
        World,
        Self,
        WorldSpline,
    }
}
