// Stand-in for the Curvy splines asset: a spline through control points that the scene lays out
// (straight pieces between them), and a controller that places its transform on a spline.
using System.Collections.Generic;
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public class CurvySpline : MonoBehaviour
    {
        /// <summary>Control points in the spline's local space.</summary>
        public List<Vector3> ControlPoints;
        public bool Closed;

        List<Vector3> Points
        {
            get
            {
                var p = new List<Vector3>(ControlPoints);
                if (Closed && p.Count > 1) p.Add(p[0]);
                return p;
            }
        }

        public float Length
        {
            get
            {
                List<Vector3> p = Points;
                float l = 0;
                for (int i = 1; i < p.Count; i++) l += (p[i] - p[i - 1]).magnitude;
                return l;
            }
        }

        /// <summary>The local point and direction at distance metres along the spline.</summary>
        public Vector3 InterpolateByDistance(float distance, out Vector3 tangent)
        {
            List<Vector3> p = Points;
            tangent = Vector3.forward;
            for (int i = 1; i < p.Count; i++)
            {
                float piece = (p[i] - p[i - 1]).magnitude;
                tangent = (p[i] - p[i - 1]).normalized;
                if (distance <= piece || i == p.Count - 1)
                    return p[i - 1] + tangent * Mathf.Min(distance, piece);
                distance -= piece;
            }
            return p.Count > 0 ? p[0] : Vector3.zero;
        }

        /// <summary>The fraction of Length (0 to 1) at which the spline comes nearest to a local point.</summary>
        public float GetNearestPointTF(Vector3 localPoint)
        {
            List<Vector3> p = Points;
            float best = float.MaxValue, bestDistance = 0, walked = 0;
            for (int i = 1; i < p.Count; i++)
            {
                Vector3 piece = p[i] - p[i - 1];
                float len = piece.magnitude;
                float t = len > 0 ? Mathf.Clamp01(Vector3.Dot(localPoint - p[i - 1], piece) / (len * len)) : 0;
                float d = (p[i - 1] + piece * t - localPoint).magnitude;
                if (d < best) { best = d; bestDistance = walked + t * len; }
                walked += len;
            }
            return walked > 0 ? bestDistance / walked : 0;
        }
    }
}

namespace FluffyUnderware.Curvy.Controllers
{
    public class SplineController : MonoBehaviour
    {
        CurvySpline spline;
        float position;
        /// <summary>Where the controller starts, as a fraction of the spline, when it first has a spline.</summary>
        public float InitialPosition;
        public bool IsInitialized { get; private set; }

        public CurvySpline Spline
        {
            get => spline;
            set { spline = value; Prepare(); }
        }

        /// <summary>Metres along the spline: wrapped on a closed spline, clamped on an open one.</summary>
        public float AbsolutePosition
        {
            get => position;
            set
            {
                position = value;
                if (spline != null)
                    position = spline.Closed ? Mathf.Repeat(value, spline.Length) : Mathf.Clamp(value, 0, spline.Length);
                Place();
            }
        }

        public float Position { get => AbsolutePosition; set => AbsolutePosition = value; }

        public void Prepare()
        {
            if (IsInitialized || spline == null) return;
            IsInitialized = true;
            AbsolutePosition = InitialPosition * spline.Length;
        }

        void Update() => Place();

        void Place()
        {
            if (spline == null) return;
            Vector3 local = spline.InterpolateByDistance(position, out Vector3 tangent);
            transform.position = spline.transform.TransformPoint(local);
            transform.rotation = Quaternion.LookRotation(spline.transform.rotation * tangent, Vector3.up);
        }
    }
}

namespace FluffyUnderware.Curvy.Generator
{
    public class CGData { }
    public class CGModuleInputSlot { }
    public class CGModuleOutputSlot { }
    public class CGDataRequestParameter { }
}
