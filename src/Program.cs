/*
 * Entry point that stops image loading from flipping rows, then opens a 1280x720 Game window
 * requesting OpenGL 3.3 and runs it.
 */
using System;
using StbImageSharp;
using OpenTK.Graphics.OpenGL4;
using OpenTK.Windowing.Common;
using OpenTK.Windowing.Desktop;
using OpenTK.Mathematics;

public static class Program
{
    public static void Main()
    {
        // Passing 0 keeps images with their top row first.
        StbImage.stbi_set_flip_vertically_on_load(0);
        var gameWindowSettings = GameWindowSettings.Default;
        var nativeWindowSettings = new NativeWindowSettings()
        {
            ClientSize = (1280, 720),
            Title = "MC V 0.0.17 - Fixed Shaders",
            APIVersion = new Version(3, 3)
        };

        // The using block disposes the window once Run returns.
        using (var game = new Game(gameWindowSettings, nativeWindowSettings))
        {
            game.Run();
        }
    }
}
