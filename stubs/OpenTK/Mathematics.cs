// Stand-in for OpenTK 4 (OpenTK.Mathematics), which can't be had here: only the members the game calls.
// As in OpenTK: row vectors (v * M), a translation lies in the fourth row, A * B applies A first.
using System;

namespace OpenTK.Mathematics
{
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
    }

    public struct Vector2i
    {
        public int X;
        public int Y;

        public Vector2i(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static implicit operator Vector2i((int X, int Y) size) => new Vector2i(size.X, size.Y);
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static readonly Vector3 Zero = new Vector3(0, 0, 0);
        public static readonly Vector3 UnitY = new Vector3(0, 1, 0);

        public float LengthSquared => X * X + Y * Y + Z * Z;

        public Vector3 Normalized() => this * (1.0f / MathF.Sqrt(LengthSquared));

        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        public static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator *(Vector3 v, float s) => new Vector3(v.X * s, v.Y * s, v.Z * s);
    }

    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }

    public struct Matrix4
    {
        // Wiersze macierzy, w pamięci jeden po drugim (tak je wysyła GL.UniformMatrix4)
        public Vector4 Row0;
        public Vector4 Row1;
        public Vector4 Row2;
        public Vector4 Row3;

        public Matrix4(Vector4 row0, Vector4 row1, Vector4 row2, Vector4 row3)
        {
            Row0 = row0;
            Row1 = row1;
            Row2 = row2;
            Row3 = row3;
        }

        public static readonly Matrix4 Identity = CreateScale(1, 1, 1);

        public static Matrix4 CreateScale(float x, float y, float z) =>
            new Matrix4(new Vector4(x, 0, 0, 0), new Vector4(0, y, 0, 0), new Vector4(0, 0, z, 0), new Vector4(0, 0, 0, 1));

        public static Matrix4 CreateTranslation(float x, float y, float z) =>
            new Matrix4(new Vector4(1, 0, 0, 0), new Vector4(0, 1, 0, 0), new Vector4(0, 0, 1, 0), new Vector4(x, y, z, 1));

        public static Matrix4 LookAt(Vector3 eye, Vector3 target, Vector3 up)
        {
            // Osie kamery: z do tyłu, x w prawo, y w górę
            Vector3 z = (eye - target).Normalized();
            Vector3 x = Vector3.Cross(up, z).Normalized();
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix4(new Vector4(x.X, y.X, z.X, 0), new Vector4(x.Y, y.Y, z.Y, 0), new Vector4(x.Z, y.Z, z.Z, 0),
                               new Vector4(-Vector3.Dot(x, eye), -Vector3.Dot(y, eye), -Vector3.Dot(z, eye), 1));
        }

        /// <summary>
        /// There are no argument checks here, so a field of view outside (0, π] or a near or far
        /// plane that is not positive still yields a matrix, whereas OpenTK throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static Matrix4 CreatePerspectiveFieldOfView(float fovy, float aspect, float depthNear, float depthFar)
        {
            float f = 1.0f / MathF.Tan(fovy / 2.0f);
            float range = depthNear - depthFar;
            return new Matrix4(new Vector4(f / aspect, 0, 0, 0), new Vector4(0, f, 0, 0),
                               new Vector4(0, 0, (depthFar + depthNear) / range, -1),
                               new Vector4(0, 0, 2 * depthFar * depthNear / range, 0));
        }

        public static Matrix4 operator *(Matrix4 a, Matrix4 b) =>
            new Matrix4(Transform(a.Row0, b), Transform(a.Row1, b), Transform(a.Row2, b), Transform(a.Row3, b));

        // Wektor wierszowy razy macierz
        private static Vector4 Transform(Vector4 v, Matrix4 m) => new Vector4(
            v.X * m.Row0.X + v.Y * m.Row1.X + v.Z * m.Row2.X + v.W * m.Row3.X,
            v.X * m.Row0.Y + v.Y * m.Row1.Y + v.Z * m.Row2.Y + v.W * m.Row3.Y,
            v.X * m.Row0.Z + v.Y * m.Row1.Z + v.Z * m.Row2.Z + v.W * m.Row3.Z,
            v.X * m.Row0.W + v.Y * m.Row1.W + v.Z * m.Row2.W + v.W * m.Row3.W);
    }

    public static class MathHelper
    {
        public static float DegreesToRadians(float degrees) => degrees * MathF.PI / 180.0f;
    }
}
