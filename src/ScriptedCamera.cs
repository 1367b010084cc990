using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    /// <summary>
    /// Class that creates movement for Camera
    /// </summary>
    public class ScriptedCamera : Camera
    {
        double _time;
        Curve3D _cameraCurvePosition = new Curve3D();
        Curve3D _cameraCurveLookAt = new Curve3D();

        /// <summary>
        /// Scripted camera constructor
        /// </summary>
        /// <param name="fov"></param>
        /// <param name="aspectRatio"></param>
        /// <param name="nearPlane"></param>
        /// <param name="farPlane"></param>
        public ScriptedCamera(float fov, float aspectRatio, float nearPlane, float farPlane)
            : base(fov, aspectRatio, nearPlane, farPlane)
        { }

        /// <summary>
        /// Updates ScriptedCamera
        /// </summary>
        public void Update()
        {
            this.ViewPosition = _cameraCurvePosition.GetPointOnCurve(0);
            this.LookAt = _cameraCurveLookAt.GetPointOnCurve(0);
        }

        /// <summary>
        /// Update ScriptedCamera to swivel around
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // The time builds up in real milliseconds, in the same units as the curve keys.
            _time += gameTime.ElapsedGameTime.TotalMilliseconds;
            this.ViewPosition = _cameraCurvePosition.GetPointOnCurve((float)_time);
            this.LookAt = _cameraCurveLookAt.GetPointOnCurve((float)_time);
        }

        /// <summary>
        /// Replacing a curve drops any points already added to it.
        /// </summary>
        public Curve3D CurvePosition
        {
            get { return _cameraCurvePosition; }
            set { _cameraCurvePosition = value; }
        }

        public Curve3D CurveLookAt
        {
            get { return _cameraCurveLookAt; }
            set { _cameraCurveLookAt = value; }
        }
    }
}
