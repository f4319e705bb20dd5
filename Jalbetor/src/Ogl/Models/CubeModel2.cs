using OpenTK;

namespace Jalbetor.Ogl.Models
{
    /// <summary>
    /// Куб в локальной системе координат без нормалей
    /// </summary>
    public class CubeModel2 : CubeModel
    {
        /// <summary>
        /// Cube with one corner at the origin, extending to Size along +X, +Y and +Z.
        /// </summary>
        public CubeModel2() : base()
        {
        }

        /// <summary>
        /// Each vertex stores its position and then its unit-cube corner (0 or 1 per axis) as a 3D
        /// coordinate. The stride is 6 floats, which matches the 6-float stride BoundingBoxModel
        /// uses.
        /// </summary>
        public CubeModel2(float width, float height, float depth)
            : base(width, height, depth)
        {

        }

        public override Vector3 Min => Vector3.Zero;
        public override Vector3 Max => Size;

        /// <returns>
        /// [x, y, z, s, t, r, ...]			// vertices + corner of unit cube
        /// </returns>
        protected override float[] Vertices => new float[]
        {
            0, 0, 0, 0, 0, 0, // front lower left
	        Size.X, 0, 0, 1, 0, 0, // front lower right
	        Size.X, Size.Y, 0, 1, 1, 0, // front top right
	        0, Size.Y, 0, 0, 1, 0, // front top left
	        0, 0, Size.Z, 0, 0, 1, // back lower left
	        Size.X, 0, Size.Z, 1, 0, 1, // back lower right
	        Size.X, Size.Y, Size.Z, 1, 1, 1, // back top right
	        0, Size.Y, Size.Z, 0, 1, 1, // back top left
        };
    }
}
