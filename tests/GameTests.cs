using System;
using System.IO;
using System.Reflection;
using OpenTK.Graphics.OpenGL4;
using OpenTK.Mathematics;
using OpenTK.Windowing.GraphicsLibraryFramework;
using Xunit;
using GLEnum = Silk.NET.OpenGL.GLEnum;

// GLFW i GL działają na jednym wątku: testy z oknem po kolei
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private static readonly (byte, byte, byte) Sky = (135, 207, 235);
    private static readonly (byte, byte, byte) GrassTop = (0x6a, 0xb0, 0x4c);
    private static readonly (byte, byte, byte) Dirt = (0x8b, 0x5a, 0x2b);
    private static readonly (byte, byte, byte) Yellow = (255, 230, 0);

    [Fact]
    public void StartDrawsSkyGroundAndHotbarAtTheBottom()
    {
        using var game = new TestGame();
        string output = TestGame.CaptureConsole(() =>
        {
            game.Load();
            game.Render();
        });

        Assert.Equal("", output); // Tekstury i shadery bez błędów
        Assert.Equal(Sky, game.ReadPixel(640, 700));
        Assert.Equal(GrassTop, game.ReadPixel(640, 200));
        Assert.Equal(Dirt, game.ReadPixel(640, 54)); // Ikona ziemi w środkowym slocie hotbara
        Assert.Equal(Yellow, game.ReadPixel(358, 71)); // Obwódka wybranego pierwszego slotu
    }

    [Fact]
    public void MissingTextureIsReportedAndTheGameGoesOn()
    {
        using var game = new TestGame();
        string directory = Environment.CurrentDirectory;
        string small = Path.Combine(AppContext.BaseDirectory, "small_texture.png"); // 40x40, czerwona
        Environment.CurrentDirectory = Directory.CreateTempSubdirectory().FullName;
        File.Copy(small, "grass_block_top.png");
        string output;
        try
        {
            output = TestGame.CaptureConsole(game.Load);
        }
        finally
        {
            Environment.CurrentDirectory = directory;
        }

        Assert.Contains("OSTRZEŻENIE: Plik grass_block_top.png ma rozmiar 40x40", output);
        Assert.Contains("Błąd ładowania tekstury grass_block_side.png", output);
        Assert.Contains("Błąd ładowania tekstury stone.png", output);

        // Za mały obraz nie trafia do warstwy 0 (wgranie 80x80 czytałoby poza buforem)
        FieldInfo textureArray = typeof(Game).GetField("_textureArray", BindingFlags.NonPublic | BindingFlags.Instance);
        GL.Api.BindTexture(GLEnum.Texture2DArray, (uint)(int)textureArray.GetValue(game));
        uint[] texels = new uint[80 * 80 * 4];
        GL.Api.GetTexImage<uint>(GLEnum.Texture2DArray, 0, GLEnum.Rgba, GLEnum.UnsignedByte, out texels[0]);
        Assert.DoesNotContain(0xFF0000FFu, texels);
        game.Render();
        Assert.Equal(Sky, game.ReadPixel(640, 700));
    }

    [Fact]
    public void BrokenShaderIsReported()
    {
        using var game = new TestGame();
        string output = TestGame.CaptureConsole(() => ShaderUtils.CreateProgram(
            "#version 330 core\nvoid main() { gl_Position = undefinedValue; }",
            "#version 330 core\nout vec4 FragColor;\nvoid main() { FragColor = vec4(1.0); }"));

        Assert.Contains("Błąd kompilacji shadera (VertexShader)", output);
        Assert.Contains("Błąd linkowania", output);
    }

    [Fact]
    public void MouseTurnsTheViewAndPitchStopsShortOfVertical()
    {
        using var game = new TestGame();
        game.Load();
        game.MoveMouse(100, 100);
        game.MoveMouse(200, 100); // 100 pikseli w prawo = 15°

        Vector3 front = game.Camera.Front;
        Assert.Equal(MathF.Cos(MathHelper.DegreesToRadians(-75)), front.X, 4);
        Assert.Equal(0, front.Y, 4);
        Assert.Equal(MathF.Sin(MathHelper.DegreesToRadians(-75)), front.Z, 4);

        game.MoveMouse(200, -10000); // Daleko w górę
        Assert.InRange(game.Camera.Front.Y, 0.999f, 0.99999f);
        Assert.Equal(0, game.Camera.Right.Y, 4);
    }

    [Fact]
    public void WalkingFollowsTheViewUntilABlockStopsIt()
    {
        using var game = new TestGame();
        game.Load();
        game.KeyboardState.SetKeyDown(Keys.W, true);
        for (int i = 0; i < 10; i++) game.Update(0.05);

        Assert.Equal(0.5f, game.Camera.Position.Z, 3); // 5 bloków na sekundę wzdłuż -Z
        Assert.Equal(0.0f, game.Camera.Position.X, 3);

        game.World.SetBlockWorld(0, 64, -3, World.BLOCK_STONE); // Ściana na wysokości nóg
        for (int i = 0; i < 20; i++) game.Update(0.05);
        Assert.InRange(game.Camera.Position.Z, -1.7f, -1.45f);
    }

    [Fact]
    public void GravityLandsThePlayerAndSpaceJumpsOnlyWhenStanding()
    {
        using var game = new TestGame();
        game.Load();
        game.Camera.Position = new Vector3(0.5f, 70.0f, 3.5f);
        game.KeyboardState.SetKeyDown(Keys.Space, true);
        game.Update(0.05);
        Assert.True(game.Camera.Position.Y < 70.0f); // W powietrzu skok nie działa

        game.KeyboardState.SetKeyDown(Keys.Space, false);
        for (int i = 0; i < 40; i++) game.Update(0.05);
        float standing = game.Camera.Position.Y;
        Assert.Equal(65.62f, standing, 3); // Stopy na ziemi (y = 64)

        game.Camera.Position = new Vector3(0.5f, 65.82f, 3.5f); // Stopy 0.2 nad ziemią
        game.Update(0.1);
        game.Update(0.1); // Krok spadania sięga w głąb ziemi: stopy lądują na niej
        Assert.Equal(65.62f, game.Camera.Position.Y, 3);

        game.KeyboardState.SetKeyDown(Keys.Space, true);
        game.Update(0.05);
        Assert.True(game.Camera.Position.Y > standing + 0.3f);
    }

    [Fact]
    public void LeftButtonBreaksTheBlockUnderTheCrosshairWithinReach()
    {
        using var game = new TestGame();
        game.Load();
        game.Camera.Position = new Vector3(2.5f, 80.0f, 3.5f);
        game.LookDown(90);
        game.Click(MouseButton.Left);
        Assert.Equal(World.BLOCK_GRASS, game.World.GetBlockWorld(2, 63, 3)); // Ponad 8 bloków: za daleko

        game.Camera.Position = new Vector3(0.5f, 65.62f, 3.5f);
        game.Render();
        Assert.Equal(GrassTop, game.ReadPixel(640, 330));
        game.MouseState.SetButtonDown(MouseButton.Left, true);
        for (int i = 0; i < 3; i++) game.Update(0.01); // Przytrzymany przycisk: jeden blok na kliknięcie
        game.MouseState.SetButtonDown(MouseButton.Left, false);
        game.Update(0.01);
        game.Render();

        Assert.Equal(World.BLOCK_AIR, game.World.GetBlockWorld(0, 63, 3));
        Assert.Equal(World.BLOCK_DIRT, game.World.GetBlockWorld(0, 62, 3));
        Assert.Equal(Dirt, game.ReadPixel(640, 330)); // Obraz pokazuje dziurę
    }

    [Fact]
    public void RightButtonPlacesOncePerPressNeverWhereThePlayerStands()
    {
        using var game = new TestGame();
        game.Load();
        game.Camera.Position = new Vector3(0.5f, 65.62f, 3.5f);
        game.LookDown(45);
        game.Tap(Keys.D3); // Kamień

        game.MouseState.SetButtonDown(MouseButton.Right, true);
        game.Update(0.01);
        Assert.Equal(World.BLOCK_STONE, game.World.GetBlockWorld(0, 64, 1)); // Przed trafioną trawą (0, 63, 1)
        game.Update(0.05);
        Assert.Equal(World.BLOCK_AIR, game.World.GetBlockWorld(0, 64, 2)); // Trzymany przycisk: przed upływem 0.2 s nic więcej

        game.MouseState.SetButtonDown(MouseButton.Right, false);
        game.Update(0.01);
        game.Click(MouseButton.Right);
        Assert.Equal(World.BLOCK_STONE, game.World.GetBlockWorld(0, 64, 2));

        game.LookDown(45); // Prosto w dół: wolne pole to miejsce gracza
        game.Click(MouseButton.Right);
        Assert.Equal(World.BLOCK_AIR, game.World.GetBlockWorld(0, 64, 3));
    }

    [Fact]
    public void KeysAndWheelPickTheBlockToPlace()
    {
        using var game = new TestGame();
        game.Load();
        game.Camera.Position = new Vector3(0.5f, 65.62f, 3.5f);
        game.LookDown(45);

        game.Tap(Keys.D2);
        game.Click(MouseButton.Right);
        Assert.Equal(World.BLOCK_DIRT, game.World.GetBlockWorld(0, 64, 1));

        game.Wheel(1);
        game.Wheel(1); // Ze slotu 0 w górę: ostatni slot
        game.Click(MouseButton.Right);
        Assert.Equal(World.BLOCK_STONE, game.World.GetBlockWorld(0, 64, 2));

        game.Wheel(-1); // Z ostatniego w dół: pierwszy slot
        game.Click(MouseButton.Right);
        Assert.Equal(World.BLOCK_GRASS, game.World.GetBlockWorld(0, 65, 2));
    }

    [Fact]
    public void ResizeSetsViewportAndCameraAspect()
    {
        using var game = new TestGame();
        game.Load();
        game.Resize(640, 480);

        int[] viewport = new int[4];
        GL.Api.GetInteger(GLEnum.Viewport, out viewport[0]);
        Assert.Equal(new[] { 0, 0, 640, 480 }, viewport);
        Assert.Equal(640.0f / 480.0f, game.Camera.AspectRatio);
    }

    [Fact]
    public void EscapeClosesTheWindowAndUnloadFreesEveryChunk()
    {
        using var game = new TestGame();
        game.KeyboardState.SetKeyDown(Keys.Escape, true);
        game.Run(); // Wraca dopiero po zamknięciu okna i OnUnload

        FieldInfo vao = typeof(Chunk).GetField("_vao", BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (Chunk chunk in game.World.Chunks)
        {
            Assert.False(GL.Api.IsVertexArray((uint)(int)vao.GetValue(chunk)));
        }
    }

    [Fact]
    public void WorldIsFlatGroundAndAirOutsideAndKeepsWhatIsSet()
    {
        using var game = new TestGame();
        game.Load();
        World world = game.World;

        Assert.Equal(World.BLOCK_GRASS, world.GetBlockWorld(-64, 63, 63));
        Assert.Equal(World.BLOCK_DIRT, world.GetBlockWorld(-64, 60, 63));
        Assert.Equal(World.BLOCK_STONE, world.GetBlockWorld(-64, 0, 63));
        Assert.Equal(World.BLOCK_AIR, world.GetBlockWorld(-64, 64, 63));
        Assert.Equal(World.BLOCK_AIR, world.GetBlockWorld(-65, 10, 0));
        Assert.Equal(World.BLOCK_AIR, world.GetBlockWorld(0, 10, 64));
        Assert.Equal(World.BLOCK_AIR, world.GetBlockWorld(0, -1, 0));

        world.SetBlockWorld(5, 127, 5, World.BLOCK_DIRT);
        Assert.Equal(World.BLOCK_DIRT, world.GetBlockWorld(5, 127, 5));
        world.SetBlockWorld(5, 128, 5, World.BLOCK_DIRT); // Poza światem: bez zmian
        Assert.Equal(World.BLOCK_AIR, world.GetBlockWorld(5, 128, 5));

        // Blok z krawędzi chunka: sąsiad odsłania swoją ścianę
        FieldInfo vertexCount = typeof(Chunk).GetField("_vertexCount", BindingFlags.NonPublic | BindingFlags.Instance);
        Chunk neighbour = world.Chunks[4, 4]; // x i z od 0 do 15
        int before = (int)vertexCount.GetValue(neighbour);
        world.SetBlockWorld(-1, 63, 3, World.BLOCK_AIR);
        Assert.Equal(before + 6, (int)vertexCount.GetValue(neighbour));
    }
}
