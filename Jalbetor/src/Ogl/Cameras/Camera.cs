/*
 * Abstract camera that keeps an eye position, a target and an up vector and turns them into a
 * look-at view matrix and its inverse. The setters and the Translate, Rotate and Zoom operations
 * change only those vectors; View and ViewInverted keep their old values until RefreshViewMatrix
 * runs, so callers must refresh after moving the camera. Subclasses supply Projection, which
 * WorldToScreenCoordinates combines with View. OpenTK's row-vector matrices are multiplied model,
 * view, projection in that order, and Row3 holds the translation.
 */
using System;
using System.Linq;

using OpenTK;

namespace Jalbetor.Ogl.Cameras
{
    public abstract class Camera
    {
        #region Fields

        private Matrix4 _view = Matrix4.Identity;
        private Matrix4 _viewInverted = Matrix4.Identity;

        private Vector3 _position = Vector3.One;
        private Vector3 _lookAt = Vector3.Zero;
        private Vector3 _up = Vector3.UnitZ;

        #endregion

        #region Properties

        public float ZoomFactor { get; set; } = 1.0f;

        public float Near { get; set; }

        public float Far { get; set; }

        public Vector3 Position => _position;

        public Vector3 LookAt => _lookAt;

        public Vector3 Up => _up;

        public Matrix4 View => _view;

        public Matrix4 ViewInverted => _viewInverted;

        public Matrix4 Projection { get; protected set; }

        #endregion

        #region Methods

        public Matrix4 RefreshViewMatrix()
        {
            _view = Matrix4.LookAt(_position, _lookAt, _up);
            _viewInverted = Matrix4.Invert(_view);

            return _view;
        }

        public void SetViewParameters(Vector3 position, Vector3 lookAt, Vector3 up)
        {
            _position = new Vector3(position);
            _lookAt = new Vector3(lookAt);
            _up = new Vector3(up);
        }

        /// <summary>
        /// Derives an up vector perpendicular to the view direction by two cross products, b = dir
        /// × (up × dir). Coincident eye and target are first separated by (1,1,1) so the direction
        /// can be normalized.
        /// </summary>
        public void SetViewParameters(Vector3 position, Vector3 lookAt)
        {
            if (position == lookAt)
                position += Vector3.One;

            // The direction comes from the new eye position passed in.
            Vector3 dir = Vector3.Normalize(lookAt - position);
            Vector3 up = Vector3.UnitZ;

            // Looking exactly along ±Z would make Z parallel to the direction and the cross
            // product zero, so ±Y is used instead; only exact equality triggers this.
            if (dir == Vector3.UnitZ)
                up = Vector3.UnitY;
            else if (dir == -Vector3.UnitZ)
                up = -Vector3.UnitY;

            Vector3 a = Vector3.Cross(up, dir);
            Vector3 b = Vector3.Cross(dir, a);

            SetViewParameters(position, lookAt, b);
        }

        public void SetViewDirection(Vector3 direction)
        {
            // The new eye is an absolute position, the normalized direction times the current
            // eye-to-target distance; e.g. direction (0,0,2) at distance 5 puts the eye at
            // (0,0,5).
            SetViewParameters(Vector3.Normalize(direction) * (_lookAt - _position).Length, _lookAt);
        }

        public Vector3 WorldToEyeCoordinates(Matrix4 mMatrix)
        {
            // The translation row of model × view is the model's origin in eye space.
            Matrix4 r = mMatrix * View;
            return new Vector3(r.Row3);
        }

        /// <summary>
        /// Divides by W to get normalized device coordinates and maps -1..1 to 0..1 on X and Y,
        /// dropping Z; e.g. NDC x = 0 gives 0.5.
        /// </summary>
        public Vector3 WorldToScreenCoordinates(Matrix4 mMatrix)
        {
            var v = (mMatrix * View * Projection).Row3;
            v = v / v.W;
            return new Vector3((v.X + 1.0f) * 1.0f * 0.5f, (v.Y + 1.0f) * 1.0f * 0.5f, 0.0f);
        }

        #endregion

        #region Operations

        /// <summary>
        /// Pans eye and target together so the view direction is kept; the step scales with a
        /// thousandth of their distance, so at distance 500 a delta of 1 moves 0.5 units.
        /// </summary>
        public void Translate(float xDelta, float yDelta)
        {
            //compute vector from position to target
            Vector3 p = _position - _lookAt;
            //compute direction vector along horizontal translation
            Vector3 h = Vector3.Normalize(Vector3.Cross(_up, p)) * xDelta;
            //compute direction vector along vertical translation
            Vector3 v = _up * yDelta;
            //compute and scale translation vector
            float scale = (p * 0.001f).Length;
            Vector3 t = h * scale + v * scale;
            // update camera position
            _position += t;
            // update lookat position
            _lookAt += t;
        }

        /// <summary>
        /// Each step is a Rodrigues rotation; X and Y move the eye about the target, and Z rolls the
        /// up vector. Y turns about the current
        /// up, X about the camera's side axis, and Z about the view axis. Up is re-orthogonalized
        /// after the X and Z steps, so the order matters.
        /// </summary>
        public void Rotate(double xAngle, double yAngle, double zAngle)
        {
            double thetaXrad = MathHelper.DegreesToRadians(xAngle);
            double thetaYrad = MathHelper.DegreesToRadians(yAngle);
            double thetaZrad = MathHelper.DegreesToRadians(zAngle);

            Vector3 p = _position - _lookAt;
            Vector3 up = Vector3.Normalize(_up);

            _position = p * (float)Math.Cos(thetaYrad) + Vector3.Cross(up, p) * (float)Math.Sin(thetaYrad) + up * (Vector3.Dot(up, p)) * (float)(1.0 - Math.Cos(thetaYrad)) + _lookAt;

            p = _position - _lookAt;
            up = Vector3.Normalize(Vector3.Cross(Vector3.Normalize(_up), Vector3.Normalize(_lookAt - _position)));

            _position = p * (float)Math.Cos(thetaXrad) + Vector3.Cross(up, p) * (float)Math.Sin(thetaXrad) + up * Vector3.Dot(up, p) * (float)(1.0 - Math.Cos(thetaXrad)) + _lookAt;

            // Up is rebuilt perpendicular to the new view direction and the side axis before the
            // roll.
            _up = Vector3.Normalize(Vector3.Cross(_lookAt - _position, up));

            up = Vector3.Normalize(_lookAt - _position);

            _up = _up * (float)Math.Cos(thetaZrad) + Vector3.Cross(up, _up) * (float)Math.Sin(thetaZrad) + up * (Vector3.Dot(up, _up)) * (float)(1.0 - Math.Cos(thetaZrad));

            // A final orthogonalization makes up exactly perpendicular to the view direction and
            // unit length, so rounding does not build up over repeated rotations.
            Vector3 vd = _lookAt - _position;
            Vector3 tr = Vector3.Cross(_up, vd);
            _up = Vector3.Normalize(Vector3.Cross(vd, tr));
        }

        /// <summary>
        /// Eye and target move together by offset / 100 units along the target-to-eye axis, so
        /// their distance stays the same; a positive offset moves both back.
        /// </summary>
        public void Zoom(float offset)
        {
            Vector3 dist = Vector3.Normalize(_position - _lookAt) * offset * 0.01f;
            _position += dist;
            _lookAt += dist;
        }

        #endregion
    }
}
