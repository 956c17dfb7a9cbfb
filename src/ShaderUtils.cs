/*
 * Builds a GL program from vertex and fragment source: CompileShader compiles each stage, both are
 * attached and linked, and the program handle is returned even when compiling or linking failed,
 * with GL's info log printed to the console.
 */
using System;
using OpenTK.Graphics.OpenGL4;

public static class ShaderUtils
{
    public static int CreateProgram(string vertexSource, string fragmentSource)
    {
        int vertexShader = CompileShader(ShaderType.VertexShader, vertexSource);
        int fragmentShader = CompileShader(ShaderType.FragmentShader, fragmentSource);

        int program = GL.CreateProgram();
        GL.AttachShader(program, vertexShader);
        GL.AttachShader(program, fragmentShader);
        GL.LinkProgram(program);

        GL.GetProgram(program, GetProgramParameterName.LinkStatus, out int linked);
        if (linked == 0)
        {
            Console.WriteLine($"Błąd linkowania programu shaderów: {GL.GetProgramInfoLog(program)}");
        }

        // Po zlinkowaniu shadery nie są już potrzebne
        GL.DeleteShader(vertexShader);
        GL.DeleteShader(fragmentShader);
        return program;
    }

    private static int CompileShader(ShaderType type, string source)
    {
        int shader = GL.CreateShader(type);
        GL.ShaderSource(shader, source);
        GL.CompileShader(shader);

        GL.GetShader(shader, ShaderParameter.CompileStatus, out int compiled);
        // A status of 0 is only logged, and the handle is still returned and attached, so the
        // later link fails as well.
        if (compiled == 0)
        {
            Console.WriteLine($"Błąd kompilacji shadera ({type}): {GL.GetShaderInfoLog(shader)}");
        }
        return shader;
    }
}
