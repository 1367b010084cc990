using Microsoft.Xna.Framework;

namespace HeadBanger
{
    /// <summary>
    /// A smooth path through points in 3D, keyed by time: one XNA Curve for each of X, Y and Z.
    /// </summary>
    public class Curve3D
    {
        private readonly Curve _curveX = new Curve();
        private readonly Curve _curveY = new Curve();
        private readonly Curve _curveZ = new Curve();

        /// <summary>
        /// Adds a point that the path reaches at the given time.
        /// </summary>
        public void AddPoint(Vector3 point, float time)
        {
            _curveX.Keys.Add(new CurveKey(time, point.X));
            _curveY.Keys.Add(new CurveKey(time, point.Y));
            _curveZ.Keys.Add(new CurveKey(time, point.Z));
        }

        /// <summary>
        /// Works out smooth tangents from the points already added.
        /// </summary>
        public void SetTangents()
        {
            _curveX.ComputeTangents(CurveTangent.Smooth);
            _curveY.ComputeTangents(CurveTangent.Smooth);
            _curveZ.ComputeTangents(CurveTangent.Smooth);
        }

        /// <summary>
        /// The point on the path at the given time; before the first point or after the last, the
        /// path stays at that point.
        /// </summary>
        public Vector3 GetPointOnCurve(float time)
        {
            return new Vector3(_curveX.Evaluate(time), _curveY.Evaluate(time), _curveZ.Evaluate(time));
        }
    }
}
