using System;
using System.IO;
using System.Reflection;
using OpenTK.Graphics.OpenGL4;
using OpenTK.Mathematics;
using GLEnum = Silk.NET.OpenGL.GLEnum;
using OpenTK.Windowing.Common;
using OpenTK.Windowing.Desktop;
using OpenTK.Windowing.GraphicsLibraryFramework;

// Gra otwarta tak jak w Program.Main; testy wołają jej handlery i podają stan klawiszy i myszy
public class TestGame : Game
{
    public TestGame() : base(GameWindowSettings.Default, new NativeWindowSettings()
    {
        ClientSize = (1280, 720),
        Title = "MC V 0.0.17 - Fixed Shaders",
        APIVersion = new Version(3, 3)
    })
    {
    }

    public Camera Camera => (Camera)typeof(Game).GetField("_camera", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
    public World World => (World)typeof(Game).GetField("_world", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);

    public void Load() => OnLoad();
    // Klatka jak w Run: OnUpdateFrame, potem bieżący stan wejścia staje się poprzednim
    public void Update(double seconds)
    {
        OnUpdateFrame(new FrameEventArgs(seconds));
        KeyboardState.NewFrame();
        MouseState.NewFrame();
    }

    public void Render() => OnRenderFrame(new FrameEventArgs(0.0));
    public void MoveMouse(float x, float y) => OnMouseMove(new MouseMoveEventArgs(new Vector2(x, y), new Vector2(0, 0)));
    public void Wheel(float offsetY) => OnMouseWheel(new MouseWheelEventArgs(0.0f, offsetY));
    public void Resize(int width, int height) => OnResize(new ResizeEventArgs(width, height));

    // Klatka z wciśniętym klawiszem, potem klatka po jego puszczeniu
    public void Tap(Keys key)
    {
        KeyboardState.SetKeyDown(key, true);
        Update(0.01);
        KeyboardState.SetKeyDown(key, false);
        Update(0.01);
    }

    public void Click(MouseButton button)
    {
        MouseState.SetButtonDown(button, true);
        Update(0.01);
        MouseState.SetButtonDown(button, false);
        Update(0.01);
    }

    // Obrót widoku w dół o podaną liczbę stopni (ruch myszy, 0.15° na piksel)
    public void LookDown(float degrees)
    {
        MoveMouse(0, _mouseY);
        _mouseY += degrees / 0.15f;
        MoveMouse(0, _mouseY);
    }

    private float _mouseY;

    // Kolor piksela (x, y od lewego dolnego rogu) ostatniej klatki: Mesa zachowuje tylny bufor po SwapBuffers
    public (byte R, byte G, byte B) ReadPixel(int x, int y)
    {
        GL.Api.ReadBuffer(GLEnum.Back);
        GL.Api.ReadPixels(x, y, 1, 1, GLEnum.Rgba, GLEnum.UnsignedByte, out uint rgba);
        return ((byte)rgba, (byte)(rgba >> 8), (byte)(rgba >> 16));
    }

    public static string CaptureConsole(Action action)
    {
        TextWriter original = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(original);
        }
        return output.ToString();
    }
}
