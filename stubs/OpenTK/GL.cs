// Stand-in for OpenTK 4 (OpenTK.Graphics.OpenGL4), which can't be had here: only the calls the game makes,
// handed on to Silk.NET.OpenGL; the enums carry GL's own numbers.
using System;
using OpenTK.Mathematics;
using GLEnum = Silk.NET.OpenGL.GLEnum;

namespace OpenTK.Graphics.OpenGL4
{
    public enum TextureUnit { Texture0 = 0x84C0 }
    public enum TextureTarget { Texture2DArray = 0x8C1A }
    public enum PixelInternalFormat { Rgba = 0x1908 }
    public enum PixelFormat { Rgba = 0x1908 }
    public enum PixelType { UnsignedByte = 0x1401 }
    public enum TextureParameterName { TextureMagFilter = 0x2800, TextureMinFilter = 0x2801, TextureWrapS = 0x2802, TextureWrapT = 0x2803 }
    public enum TextureMinFilter { Nearest = 0x2600 }
    public enum TextureMagFilter { Nearest = 0x2600 }
    public enum TextureWrapMode { Repeat = 0x2901 }
    public enum EnableCap { DepthTest = 0x0B71, Blend = 0x0BE2 }
    public enum BlendingFactor { SrcAlpha = 0x0302, OneMinusSrcAlpha = 0x0303 }
    public enum BufferTarget { ArrayBuffer = 0x8892 }
    public enum BufferUsageHint { StaticDraw = 0x88E4 }
    public enum VertexAttribPointerType { Float = 0x1406 }
    [Flags] public enum ClearBufferMask { DepthBufferBit = 0x0100, ColorBufferBit = 0x4000 }
    public enum PrimitiveType { Triangles = 0x0004 }
    public enum ShaderType { FragmentShader = 0x8B30, VertexShader = 0x8B31 }
    public enum ShaderParameter { CompileStatus = 0x8B81 }
    public enum GetProgramParameterName { LinkStatus = 0x8B82 }

    public static unsafe class GL
    {
        // Funkcje GL bieżącego kontekstu, ładowane przez GameWindow (glfwGetProcAddress)
        internal static Silk.NET.OpenGL.GL Api;

        public static void ClearColor(float red, float green, float blue, float alpha) => Api.ClearColor(red, green, blue, alpha);
        public static void Clear(ClearBufferMask mask) => Api.Clear((uint)mask);
        public static void Enable(EnableCap cap) => Api.Enable((GLEnum)cap);
        public static void Disable(EnableCap cap) => Api.Disable((GLEnum)cap);
        public static void BlendFunc(BlendingFactor source, BlendingFactor destination) => Api.BlendFunc((GLEnum)source, (GLEnum)destination);
        public static void Viewport(int x, int y, int width, int height) => Api.Viewport(x, y, (uint)width, (uint)height);

        public static int GenTexture() => (int)Api.GenTexture();
        public static void ActiveTexture(TextureUnit unit) => Api.ActiveTexture((GLEnum)unit);
        public static void BindTexture(TextureTarget target, int texture) => Api.BindTexture((GLEnum)target, (uint)texture);
        public static void DeleteTexture(int texture) => Api.DeleteTexture((uint)texture);
        public static void TexParameter(TextureTarget target, TextureParameterName name, int value) => Api.TexParameter((GLEnum)target, (GLEnum)name, value);

        public static void TexImage3D(TextureTarget target, int level, PixelInternalFormat internalFormat, int width, int height, int depth,
                                      int border, PixelFormat format, PixelType type, IntPtr pixels) =>
            Api.TexImage3D((GLEnum)target, level, (int)internalFormat, (uint)width, (uint)height, (uint)depth, border, (GLEnum)format, (GLEnum)type, (void*)pixels);

        public static void TexSubImage3D(TextureTarget target, int level, int xOffset, int yOffset, int zOffset, int width, int height, int depth,
                                         PixelFormat format, PixelType type, byte[] pixels)
        {
            fixed (byte* data = pixels)
            {
                Api.TexSubImage3D((GLEnum)target, level, xOffset, yOffset, zOffset, (uint)width, (uint)height, (uint)depth, (GLEnum)format, (GLEnum)type, data);
            }
        }

        public static int GenVertexArray() => (int)Api.GenVertexArray();
        public static void BindVertexArray(int array) => Api.BindVertexArray((uint)array);
        public static void DeleteVertexArray(int array) => Api.DeleteVertexArray((uint)array);
        public static int GenBuffer() => (int)Api.GenBuffer();
        public static void BindBuffer(BufferTarget target, int buffer) => Api.BindBuffer((GLEnum)target, (uint)buffer);
        public static void DeleteBuffer(int buffer) => Api.DeleteBuffer((uint)buffer);

        public static void BufferData(BufferTarget target, int size, float[] data, BufferUsageHint usage)
        {
            fixed (float* pointer = data)
            {
                Api.BufferData((GLEnum)target, (nuint)size, pointer, (GLEnum)usage);
            }
        }

        public static void EnableVertexAttribArray(int index) => Api.EnableVertexAttribArray((uint)index);
        public static void VertexAttribPointer(int index, int size, VertexAttribPointerType type, bool normalized, int stride, int offset) =>
            Api.VertexAttribPointer((uint)index, size, (GLEnum)type, normalized, (uint)stride, (void*)offset);
        public static void DrawArrays(PrimitiveType mode, int first, int count) => Api.DrawArrays((GLEnum)mode, first, (uint)count);

        public static int CreateShader(ShaderType type) => (int)Api.CreateShader((GLEnum)type);
        public static void ShaderSource(int shader, string source) => Api.ShaderSource((uint)shader, source);
        public static void CompileShader(int shader) => Api.CompileShader((uint)shader);
        public static void GetShader(int shader, ShaderParameter name, out int value) => Api.GetShader((uint)shader, (GLEnum)name, out value);
        public static string GetShaderInfoLog(int shader) => Api.GetShaderInfoLog((uint)shader);
        public static void DeleteShader(int shader) => Api.DeleteShader((uint)shader);

        public static int CreateProgram() => (int)Api.CreateProgram();
        public static void AttachShader(int program, int shader) => Api.AttachShader((uint)program, (uint)shader);
        public static void LinkProgram(int program) => Api.LinkProgram((uint)program);
        public static void GetProgram(int program, GetProgramParameterName name, out int value) => Api.GetProgram((uint)program, (GLEnum)name, out value);
        public static string GetProgramInfoLog(int program) => Api.GetProgramInfoLog((uint)program);
        public static void UseProgram(int program) => Api.UseProgram((uint)program);
        public static void DeleteProgram(int program) => Api.DeleteProgram((uint)program);

        public static int GetUniformLocation(int program, string name) => Api.GetUniformLocation((uint)program, name);
        public static void Uniform1(int location, int value) => Api.Uniform1(location, value);
        public static void Uniform1(int location, float value) => Api.Uniform1(location, value);
        public static void Uniform4(int location, float x, float y, float z, float w) => Api.Uniform4(location, x, y, z, w);
        public static void Uniform4(int location, Vector4 value) => Api.Uniform4(location, value.X, value.Y, value.Z, value.W);

        public static void UniformMatrix4(int location, bool transpose, ref Matrix4 matrix)
        {
            fixed (Matrix4* pointer = &matrix)
            {
                Api.UniformMatrix4(location, 1, transpose, (float*)pointer);
            }
        }
    }
}
