// Stand-in for Android.Graphics.Matrix: a 3x3 transform of points (scale and translation).
namespace Android.Graphics
{
    /// <summary>A 3x3 matrix that maps points.</summary>
    public partial class Matrix : Java.Lang.Object
    {
        private readonly float[] _v = new float[9];

        public Matrix() => Reset();

        public Matrix(Matrix src) => Set(src);

        public void Reset()
        {
            System.Array.Clear(_v, 0, 9);
            _v[0] = _v[4] = _v[8] = 1;
        }

        /// <summary>Copies src (identity when null).</summary>
        public void Set(Matrix src)
        {
            if (src == null) Reset();
            else System.Array.Copy(src._v, _v, 9);
        }

        /// <summary>
        /// An array shorter than nine makes Array.Copy throw ArgumentException here, where Android
        /// throws ArrayIndexOutOfBoundsException.
        /// </summary>
        public void GetValues(float[] values) => System.Array.Copy(_v, values, 9);

        public void SetValues(float[] values) => System.Array.Copy(values, _v, 9);

        public void SetScale(float sx, float sy)
        {
            Reset();
            _v[0] = sx;
            _v[4] = sy;
        }

        public void SetScale(float sx, float sy, float px, float py)
        {
            SetScale(sx, sy);
            _v[2] = px - sx * px;
            _v[5] = py - sy * py;
        }

        public bool PostTranslate(float dx, float dy) => PostConcat(new[] { 1, 0, dx, 0, 1, dy, 0, 0, 1f });

        public bool PostScale(float sx, float sy) => PostConcat(new[] { sx, 0, 0, 0, sy, 0, 0, 0, 1f });

        public bool PostScale(float sx, float sy, float px, float py) => PostConcat(new[] { sx, 0, px - sx * px, 0, sy, py - sy * py, 0, 0, 1f });

        /// <summary>Maps x,y pairs in place.</summary>
        public void MapPoints(float[] pts)
        {
            for (var i = 0; i + 1 < pts.Length; i += 2)
            {
                var x = pts[i];
                var y = pts[i + 1];
                var w = _v[6] * x + _v[7] * y + _v[8];
                pts[i] = (_v[0] * x + _v[1] * y + _v[2]) / w;
                pts[i + 1] = (_v[3] * x + _v[4] * y + _v[5]) / w;
            }
        }

        private bool PostConcat(float[] other)
        {
            var result = Multiply(other, _v);
            System.Array.Copy(result, _v, 9);
            return true;
        }

        private static float[] Multiply(float[] a, float[] b)
        {
            var r = new float[9];
            for (var i = 0; i < 3; i++)
                for (var j = 0; j < 3; j++)
                    r[i * 3 + j] = a[i * 3] * b[j] + a[i * 3 + 1] * b[3 + j] + a[i * 3 + 2] * b[6 + j];
            return r;
        }
    }
}
