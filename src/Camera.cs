using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    /// <summary>
    /// Holds a fixed perspective projection and a view built from a position and a look-at point
    /// with Y as up.
    /// </summary>
    public class Camera
    {
        private Matrix _projection;
        private Matrix _view;

        private Vector3 _viewPosition;
        private Vector3 _lookAt = Vector3.Zero;

        /// <summary>
        /// Camera constructor
        /// </summary>
        /// <param name="fov"></param>
        /// <param name="aspectRatio"></param>
        /// <param name="nearPlane"></param>
        /// <param name="farPlane"></param>
        public Camera(float fov, float aspectRatio, float nearPlane, float farPlane)
        {
            _projection = Matrix.CreatePerspectiveFieldOfView(
                fov, aspectRatio,
                nearPlane, farPlane);
        }

        /// <summary>
        /// Projection matrix
        /// </summary>
        public Matrix Projection
        {
            get { return _projection; }
        }

        /// <summary>
        /// View matrix
        /// </summary>
        public Matrix View
        {
            get { return _view; }
        }

        /// <summary>
        /// Where the camera is looking
        /// </summary>
        public Vector3 LookAt
        {
            get { return _lookAt; }
            set
            {
                _lookAt = value;
                // The view is rebuilt from the current other value, so setting one after the other
                // briefly gives a view mixing new and old values.
                _view = Matrix.CreateLookAt(_viewPosition, _lookAt, Vector3.Up);
            }
        }

        /// <summary>
        /// Where the camera is viewing from
        /// </summary>
        public Vector3 ViewPosition
        {
            get { return _viewPosition; }
            set
            {
                _viewPosition = value;
                // Until either setter runs, _view keeps its default value.
                _view = Matrix.CreateLookAt(_viewPosition, _lookAt, Vector3.Up);
            }
        }
    }
}
