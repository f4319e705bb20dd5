/*
 * Perspective camera built from a field of view, an aspect ratio and clip planes as an off-centre
 * frustum, with ZoomFactor narrowing the view. The projection is computed only by
 * RefreshProjectionMatrix, once by the full constructor and again whenever a caller refreshes.
 */
using System;

using OpenTK;

using Jalbetor.Utils;

namespace Jalbetor.Ogl.Cameras
{
    public class PerspectiveCamera : Camera
    {
        #region Properties

        public float Fov { get; set; }

        public float Aspect { get; set; }

        #endregion

        #region Constructors

        public PerspectiveCamera(): base()
        {
            Near = 0.1f;
            Far = 1000.0f;
        }

        public PerspectiveCamera(float fov, float aspect, float near, float far): this()
        {
            Fov = fov;
            Aspect = aspect;
            Near = near;
            Far = far;

            RefreshProjectionMatrix();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fov goes straight to Math.Tan, so it is in radians. The near-plane half-height is
        /// Near·tan(Fov/2)/ZoomFactor and the frustum is symmetric; e.g. Fov π/2, Near 0.1 and zoom
        /// 1 give top 0.1 and bottom -0.1.
        /// </summary>
        public Matrix4 RefreshProjectionMatrix()
        {
            var recH = (float)(Near * Math.Tan(0.5 * Fov) / ZoomFactor);
            var height = 2.0f * recH;
            var width = Aspect * height;
            var left = -0.5f * width;

            Projection = Matrix4.CreatePerspectiveOffCenter(left, left + width, (recH - height), recH, Near, Far);

            return Projection;
        }

        #endregion
    }
}
