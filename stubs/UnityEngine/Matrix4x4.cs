// Stand-in for UnityEngine.Matrix4x4 (row-major fields mRC, column vectors).
namespace UnityEngine
{
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 ax = q * new Vector3(s.x, 0f, 0f);
            Vector3 ay = q * new Vector3(0f, s.y, 0f);
            Vector3 az = q * new Vector3(0f, 0f, s.z);
            Matrix4x4 m = new Matrix4x4();
            m.m00 = ax.x; m.m01 = ay.x; m.m02 = az.x; m.m03 = pos.x;
            m.m10 = ax.y; m.m11 = ay.y; m.m12 = az.y; m.m13 = pos.y;
            m.m20 = ax.z; m.m21 = ay.z; m.m22 = az.z; m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        // Products and the inverse hand on to System.Numerics, whose matrices are the transpose (row vectors).
        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            return From(b.ToNumerics() * a.ToNumerics());
        }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            float x = m00 * p.x + m01 * p.y + m02 * p.z + m03;
            float y = m10 * p.x + m11 * p.y + m12 * p.z + m13;
            float z = m20 * p.x + m21 * p.y + m22 * p.z + m23;
            float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            // A w of 0 leaves x, y, z undivided in this stub, unlike Unity, which divides by w
            // anyway and so gives infinite or NaN components.
            if (w != 0f && w != 1f)
            {
                return new Vector3(x / w, y / w, z / w);
            }
            return new Vector3(x, y, z);
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        public Matrix4x4 inverse
        {
            get
            {
                System.Numerics.Matrix4x4 n;
                return System.Numerics.Matrix4x4.Invert(ToNumerics(), out n) ? From(n) : new Matrix4x4();
            }
        }

        private System.Numerics.Matrix4x4 ToNumerics()
        {
            return new System.Numerics.Matrix4x4(m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33);
        }

        private static Matrix4x4 From(System.Numerics.Matrix4x4 n)
        {
            return new Matrix4x4
            {
                m00 = n.M11, m10 = n.M12, m20 = n.M13, m30 = n.M14,
                m01 = n.M21, m11 = n.M22, m21 = n.M23, m31 = n.M24,
                m02 = n.M31, m12 = n.M32, m22 = n.M33, m32 = n.M34,
                m03 = n.M41, m13 = n.M42, m23 = n.M43, m33 = n.M44,
            };
        }
    }
}
