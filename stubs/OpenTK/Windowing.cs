// Stand-in for OpenTK 4 (OpenTK.Windowing.*), which can't be had here: only the members the game calls.
// The window, its OpenGL context and the input go to Debian's GLFW (libglfw.so.3); enums carry GLFW's numbers.
using System;
using System.Runtime.InteropServices;
using OpenTK.Mathematics;
using OpenTK.Windowing.Common;
using OpenTK.Windowing.GraphicsLibraryFramework;

namespace OpenTK.Windowing.Common
{
    public enum CursorState { Grabbed = 0x34003 } // GLFW_CURSOR_DISABLED

    public struct FrameEventArgs
    {
        public FrameEventArgs(double elapsed) => Time = elapsed;
        public double Time { get; }
    }

    public struct MouseMoveEventArgs
    {
        public MouseMoveEventArgs(Vector2 position, Vector2 delta)
        {
            Position = position;
            Delta = delta;
        }

        public Vector2 Position { get; }
        public Vector2 Delta { get; }
        public float X => Position.X;
        public float Y => Position.Y;
    }

    public struct MouseWheelEventArgs
    {
        public MouseWheelEventArgs(float offsetX, float offsetY) => Offset = new Vector2(offsetX, offsetY);
        public Vector2 Offset { get; }
        public float OffsetY => Offset.Y;
    }

    public struct ResizeEventArgs
    {
        public ResizeEventArgs(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }
}

namespace OpenTK.Windowing.GraphicsLibraryFramework
{
    public enum Keys { Space = 32, D1 = 49, D2, D3, D4, D5, D6, D7, D8, D9, A = 65, D = 68, S = 83, W = 87, Escape = 256 }
    public enum MouseButton { Left = 0, Right = 1 }

    public class KeyboardState
    {
        private readonly bool[] _keys = new bool[349]; // GLFW_KEY_LAST + 1
        private readonly bool[] _previousKeys = new bool[349];

        public bool IsKeyDown(Keys key) => _keys[(int)key];
        public bool IsKeyReleased(Keys key) => _previousKeys[(int)key] && !_keys[(int)key];

        internal void SetKeyDown(Keys key, bool down) => _keys[(int)key] = down;
        internal void NewFrame() => _keys.CopyTo(_previousKeys, 0);
    }

    public class MouseState
    {
        private readonly bool[] _buttons = new bool[8]; // GLFW_MOUSE_BUTTON_LAST + 1
        private readonly bool[] _previousButtons = new bool[8];

        public bool IsButtonDown(MouseButton button) => _buttons[(int)button];
        public bool IsButtonPressed(MouseButton button) => !_previousButtons[(int)button] && _buttons[(int)button];
        public bool IsButtonReleased(MouseButton button) => _previousButtons[(int)button] && !_buttons[(int)button];

        internal void SetButtonDown(MouseButton button, bool down) => _buttons[(int)button] = down;
        internal void NewFrame() => _buttons.CopyTo(_previousButtons, 0);
    }

    internal static class Glfw
    {
        private const string Library = "libglfw.so.3";

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal delegate void KeyCallback(IntPtr window, int key, int scancode, int action, int mods);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal delegate void ButtonCallback(IntPtr window, int button, int action, int mods);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal delegate void PositionCallback(IntPtr window, double x, double y);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal delegate void SizeCallback(IntPtr window, int width, int height);

        [DllImport(Library)] internal static extern int glfwInit();
        [DllImport(Library)] internal static extern void glfwWindowHint(int hint, int value);
        [DllImport(Library)] internal static extern IntPtr glfwCreateWindow(int width, int height, string title, IntPtr monitor, IntPtr share);
        [DllImport(Library)] internal static extern void glfwDestroyWindow(IntPtr window);
        [DllImport(Library)] internal static extern void glfwMakeContextCurrent(IntPtr window);
        [DllImport(Library)] internal static extern IntPtr glfwGetProcAddress(string name);
        [DllImport(Library)] internal static extern void glfwSwapBuffers(IntPtr window);
        [DllImport(Library)] internal static extern void glfwPollEvents();
        [DllImport(Library)] internal static extern double glfwGetTime();
        [DllImport(Library)] internal static extern int glfwWindowShouldClose(IntPtr window);
        [DllImport(Library)] internal static extern void glfwSetWindowShouldClose(IntPtr window, int value);
        [DllImport(Library)] internal static extern void glfwSetInputMode(IntPtr window, int mode, int value);
        [DllImport(Library)] internal static extern IntPtr glfwSetKeyCallback(IntPtr window, KeyCallback callback);
        [DllImport(Library)] internal static extern IntPtr glfwSetMouseButtonCallback(IntPtr window, ButtonCallback callback);
        [DllImport(Library)] internal static extern IntPtr glfwSetCursorPosCallback(IntPtr window, PositionCallback callback);
        [DllImport(Library)] internal static extern IntPtr glfwSetScrollCallback(IntPtr window, PositionCallback callback);
        [DllImport(Library)] internal static extern IntPtr glfwSetWindowSizeCallback(IntPtr window, SizeCallback callback);
    }
}

namespace OpenTK.Windowing.Desktop
{
    public class GameWindowSettings
    {
        public static GameWindowSettings Default => new GameWindowSettings();
    }

    public class NativeWindowSettings
    {
        public Vector2i ClientSize { get; set; } = new Vector2i(640, 360);
        public string Title { get; set; } = "OpenTK Window";
        public Version APIVersion { get; set; } = new Version(3, 3);
    }

    public class GameWindow : IDisposable
    {
        private readonly IntPtr _window;
        private CursorState _cursorState;
        private Vector2 _mousePosition;

        // Delegaty trzymane w polach, żeby GC ich nie zebrał, póki GLFW je wywołuje
        private readonly Glfw.KeyCallback _keyCallback;
        private readonly Glfw.ButtonCallback _buttonCallback;
        private readonly Glfw.PositionCallback _cursorCallback;
        private readonly Glfw.PositionCallback _scrollCallback;
        private readonly Glfw.SizeCallback _sizeCallback;

        public KeyboardState KeyboardState { get; } = new KeyboardState();
        public MouseState MouseState { get; } = new MouseState();

        public GameWindow(GameWindowSettings gameWindowSettings, NativeWindowSettings nativeWindowSettings)
        {
            if (Glfw.glfwInit() == 0)
            {
                throw new InvalidOperationException("GLFW could not start: no display?");
            }
            Glfw.glfwWindowHint(0x22002, nativeWindowSettings.APIVersion.Major); // GLFW_CONTEXT_VERSION_MAJOR
            Glfw.glfwWindowHint(0x22003, nativeWindowSettings.APIVersion.Minor); // GLFW_CONTEXT_VERSION_MINOR
            Glfw.glfwWindowHint(0x22008, 0x32001); // GLFW_OPENGL_PROFILE = GLFW_OPENGL_CORE_PROFILE
            Glfw.glfwWindowHint(0x22006, 1);       // GLFW_OPENGL_FORWARD_COMPAT
            _window = Glfw.glfwCreateWindow(nativeWindowSettings.ClientSize.X, nativeWindowSettings.ClientSize.Y,
                                            nativeWindowSettings.Title, IntPtr.Zero, IntPtr.Zero);
            if (_window == IntPtr.Zero)
            {
                throw new InvalidOperationException("GLFW could not open the window with an OpenGL " + nativeWindowSettings.APIVersion + " core context");
            }
            Glfw.glfwMakeContextCurrent(_window);
            OpenTK.Graphics.OpenGL4.GL.Api = Silk.NET.OpenGL.GL.GetApi(Glfw.glfwGetProcAddress);

            _keyCallback = (window, key, scancode, action, mods) =>
            {
                if (key >= 0) KeyboardState.SetKeyDown((Keys)key, action != 0); // 0 = GLFW_RELEASE
            };
            _buttonCallback = (window, button, action, mods) => MouseState.SetButtonDown((MouseButton)button, action != 0);
            _cursorCallback = (window, x, y) =>
            {
                var position = new Vector2((float)x, (float)y);
                OnMouseMove(new MouseMoveEventArgs(position, position - _mousePosition));
                _mousePosition = position;
            };
            _scrollCallback = (window, x, y) => OnMouseWheel(new MouseWheelEventArgs((float)x, (float)y));
            _sizeCallback = (window, width, height) => OnResize(new ResizeEventArgs(width, height));
            Glfw.glfwSetKeyCallback(_window, _keyCallback);
            Glfw.glfwSetMouseButtonCallback(_window, _buttonCallback);
            Glfw.glfwSetCursorPosCallback(_window, _cursorCallback);
            Glfw.glfwSetScrollCallback(_window, _scrollCallback);
            Glfw.glfwSetWindowSizeCallback(_window, _sizeCallback);
        }

        public CursorState CursorState
        {
            // Until the setter runs, this returns (CursorState)0, which matches no member, whereas
            // OpenTK reports CursorState.Normal for a new window.
            get => _cursorState;
            set
            {
                _cursorState = value;
                Glfw.glfwSetInputMode(_window, 0x33001, (int)value); // GLFW_CURSOR
            }
        }

        public void Run()
        {
            OnLoad();
            double lastTime = Glfw.glfwGetTime();
            while (Glfw.glfwWindowShouldClose(_window) == 0)
            {
                KeyboardState.NewFrame();
                MouseState.NewFrame();
                Glfw.glfwPollEvents();

                double now = Glfw.glfwGetTime();
                var args = new FrameEventArgs(now - lastTime);
                lastTime = now;
                OnUpdateFrame(args);
                OnRenderFrame(args);
            }
            OnUnload();
        }

        public void Close() => Glfw.glfwSetWindowShouldClose(_window, 1);
        public void SwapBuffers() => Glfw.glfwSwapBuffers(_window);
        public void Dispose() => Glfw.glfwDestroyWindow(_window);

        protected virtual void OnLoad() { }
        protected virtual void OnUnload() { }
        protected virtual void OnUpdateFrame(FrameEventArgs args) { }
        protected virtual void OnRenderFrame(FrameEventArgs args) { }
        protected virtual void OnMouseMove(MouseMoveEventArgs e) { }
        protected virtual void OnMouseWheel(MouseWheelEventArgs e) { }
        protected virtual void OnResize(ResizeEventArgs e) { }
    }
}
