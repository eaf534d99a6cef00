// Stand-in for UnityEngine.Matrix4x4 (Unity engine, not available here): 4x4 transform matrices (column vectors, mRC = row R, column C).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		float[] Rows()
		{
			return new float[] { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 };
		}

		static Matrix4x4 FromRows(float[] a)
		{
			Matrix4x4 m;
			m.m00 = a[0]; m.m01 = a[1]; m.m02 = a[2]; m.m03 = a[3];
			m.m10 = a[4]; m.m11 = a[5]; m.m12 = a[6]; m.m13 = a[7];
			m.m20 = a[8]; m.m21 = a[9]; m.m22 = a[10]; m.m23 = a[11];
			m.m30 = a[12]; m.m31 = a[13]; m.m32 = a[14]; m.m33 = a[15];
			return m;
		}

		public static Matrix4x4 identity
		{
			get { return FromRows(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); }
		}

		public static Matrix4x4 Scale(Vector3 v)
		{
			return FromRows(new float[] { v.x, 0, 0, 0, 0, v.y, 0, 0, 0, 0, v.z, 0, 0, 0, 0, 1 });
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 c0 = q * new Vector3(s.x, 0f, 0f), c1 = q * new Vector3(0f, s.y, 0f), c2 = q * new Vector3(0f, 0f, s.z);
			return FromRows(new float[] { c0.x, c1.x, c2.x, pos.x, c0.y, c1.y, c2.y, pos.y, c0.z, c1.z, c2.z, pos.z, 0, 0, 0, 1 });
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			float[] a = lhs.Rows(), b = rhs.Rows(), c = new float[16];
			for (int r = 0; r < 4; r++)
				for (int k = 0; k < 4; k++)
					c[r * 4 + k] = a[r * 4] * b[k] + a[r * 4 + 1] * b[4 + k] + a[r * 4 + 2] * b[8 + k] + a[r * 4 + 3] * b[12 + k];
			return FromRows(c);
		}

		public Matrix4x4 inverse
		{
			get
			{
				double[,] a = new double[4, 8];
				float[] m = Rows();
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++)
						a[r, c] = m[r * 4 + c];
					a[r, 4 + r] = 1;
				}
				for (int c = 0; c < 4; c++)
				{
					int p = c;
					for (int r = c + 1; r < 4; r++)
						if (Math.Abs(a[r, c]) > Math.Abs(a[p, c]))
							p = r;
					if (Math.Abs(a[p, c]) < 1e-12)
						return new Matrix4x4();
					for (int k = 0; k < 8; k++)
					{
						double t = a[c, k];
						a[c, k] = a[p, k];
						a[p, k] = t;
					}
					double d = a[c, c];
					for (int k = 0; k < 8; k++)
						a[c, k] /= d;
					for (int r = 0; r < 4; r++)
						if (r != c && a[r, c] != 0)
						{
							double f = a[r, c];
							for (int k = 0; k < 8; k++)
								a[r, k] -= f * a[c, k];
						}
				}
				float[] o = new float[16];
				for (int r = 0; r < 4; r++)
					for (int c = 0; c < 4; c++)
						o[r * 4 + c] = (float)a[r, 4 + c];
				return FromRows(o);
			}
		}

		public Vector3 MultiplyPoint(Vector3 p)
		{
			Vector3 v = new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
			float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			return w == 1f || w == 0f ? v : v / w;
		}
	}
}
