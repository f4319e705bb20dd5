/*
 * Orthographic camera whose visible box is Left, Right, Top and Bottom, shrunk about its centre by
 * ZoomFactor. The box takes effect only when RefreshProjectionMatrix runs, which the bound-taking
 * constructors do once; later changes to bounds or zoom need another call.
 */
using OpenTK;

using Jalbetor.Utils;

namespace Jalbetor.Ogl.Cameras
{
    public class OrthographicCamera : Camera
    {
        #region Properties

        public float Left { get; set; }

        public float Right { get; set; }

        public float Top { get; set; }

        public float Bottom { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Sets only a 0.1..1 depth range; Projection keeps its default until
        /// RefreshProjectionMatrix is called.
        /// </summary>
        public OrthographicCamera() : base()
        {
            Near = 0.1f;
            Far = 1.0f;
        }

        /// <summary>
        /// A flat 2D camera: its callers draw quads at z = 0 with an identity view, so the depth
        /// range is -1..1 around them.
        /// </summary>
        public OrthographicCamera(float left, float right, float top, float bottom) : this(left, right, top, bottom, -1f, 1f) { }

        public OrthographicCamera(float left, float right, float top, float bottom, float near, float far) : this()
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
            Near = near;
            Far = far;

            RefreshProjectionMatrix();
        }

        #endregion

        #region Methods

        /// <summary>
        /// ZoomFactor 2 halves the box about its centre: Left 0 and Right 100 give half-width 25
        /// around 50, so 25..75.
        /// </summary>
        public Matrix4 RefreshProjectionMatrix()
        {
            float scaleX = (Right - Left) / (2.0f * ZoomFactor);
            float scaleY = (Top - Bottom) / (2.0f * ZoomFactor);
            float centerX = (Right + Left) / 2.0f;
            float centerY = (Top + Bottom) / 2.0f;

            Projection = Matrix4.CreateOrthographicOffCenter(centerX - scaleX, centerX + scaleX, centerY - scaleY, centerY + scaleY, Near, Far);

            return Projection;
        }

        #endregion
    }
}
