using System;
using System.IO;
using OpenTK.Graphics.OpenGL4;
using OpenTK.Windowing.Common;
using OpenTK.Windowing.Desktop;
using OpenTK.Windowing.GraphicsLibraryFramework;
using OpenTK.Mathematics;
using StbImageSharp;

public class Game : GameWindow
{
    private World _world;
    private Camera _camera;
    private int _shaderProgram;
    private int _hotbarShader;

    const float Gravity = -30.0f; // Siła grawitacji
    const float JumpSpeed = 10.0f; // Siła skoku
    const float MovementSpeed = 5.0f; // Prędkość poruszania się do przodu/tyłu/prawo/lewo

    const float PlayerHeight = 1.8f;    // Wysokość gracza
    const float PlayerEyeHeight = 1.62f;  // Wysokość oczu gracza od podłogi
    const float PlayerWidth = 0.6f;      // Szerokość gracza (do obliczeń AABB)
    const float PlayerHalfWidth = PlayerWidth / 2.0f; // Połowa szerokości gracza
    private Vector2 _lastPos;

    private int _textureArray;
    private const int TEXTURE_SIZE = 80;
    public const int TEXTURE_GRASS_TOP = 0;
    public const int TEXTURE_GRASS_SIDE = 1;
    public const int TEXTURE_DIRT = 2;
    public const int TEXTURE_STONE = 3;
    /// <summary>
    /// Nine entries, matched one-to-one by keys D1-D9 and by the nine slots drawn in OnRenderFrame.
    /// </summary>
    private byte[] _hotbarBlocks = new byte[]
    {
        World.BLOCK_GRASS, World.BLOCK_DIRT, World.BLOCK_STONE,
        World.BLOCK_GRASS, World.BLOCK_DIRT, World.BLOCK_STONE,
        World.BLOCK_GRASS, World.BLOCK_DIRT, World.BLOCK_STONE
    };
    private int _selectedHotbarSlot = 0;
    private int _hotbarVao = 0;
    private int _hotbarVbo = 0;
    private int _iconVao = 0;

    private bool _canPlaceBlock = true;
    private float _placeCooldown = 0.2f;
    private float _placeTimer = 0f;

    private Vector3 _velocity = Vector3.Zero; // Obecna prędkość gracza
    private bool _isGrounded = false;         // Czy gracz stoi na ziemi?

    private bool _firstMove = true; // Flaga do inicjalizacji lastPos przy pierwszym ruchu myszy

    // Nazwy plików dla naszej tablicy tekstur, w odpowiedniej kolejności (Z-index 0, 1, 2...)
    private readonly string[] _textureFileNames = new string[]
    {
        "grass_block_top.png",      // Z-index 0 -> TEXTURE_GRASS_TOP
        "grass_block_side.png",     // Z-index 1 -> TEXTURE_GRASS_SIDE
        "dirt.png",                 // Z-index 2 -> TEXTURE_DIRT
        "stone.png"                 // Z-index 3 -> TEXTURE_STONE
    };

    // --- Funkcja ładująca Array Texture ---
    private void LoadBlockTextureArray()
    {
        int textureCount = _textureFileNames.Length;

        _textureArray = GL.GenTexture();
        GL.ActiveTexture(TextureUnit.Texture0); // Ustawienie jednostki tekstury
        GL.BindTexture(TextureTarget.Texture2DArray, _textureArray);

        // Alokacja pamięci dla całej tablicy warstw (TexImage3D)
        GL.TexImage3D(TextureTarget.Texture2DArray, 0, PixelInternalFormat.Rgba,
                      TEXTURE_SIZE, TEXTURE_SIZE, textureCount, 0,
                      PixelFormat.Rgba, PixelType.UnsignedByte, IntPtr.Zero);

        // Pętla ładowania każdej tekstury do swojej warstwy Z
        for (int i = 0; i < textureCount; i++)
        {
            try
            {
                using (var stream = File.OpenRead(_textureFileNames[i]))
                {
                    var image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);

                    // Dodatkowe sprawdzenie rozmiaru dla bezpieczeństwa
                    if (image.Width != TEXTURE_SIZE || image.Height != TEXTURE_SIZE)
                    {
                        Console.WriteLine($"OSTRZEŻENIE: Plik {_textureFileNames[i]} ma rozmiar {image.Width}x{image.Height}. Oczekiwano {TEXTURE_SIZE}x{TEXTURE_SIZE}px.");
                        continue; // Zły rozmiar: warstwa zostaje pusta
                    }

                    // Wstawienie danych do konkretnej warstwy 'i'
                    GL.TexSubImage3D(TextureTarget.Texture2DArray, 0,
                                     0, 0, i, // Offset X, Y, Z (Z to indeks warstwy)
                                     TEXTURE_SIZE, TEXTURE_SIZE, 1, // Rozmiar aktualizacji: 1 warstwa
                                     PixelFormat.Rgba, PixelType.UnsignedByte, image.Data);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Błąd ładowania tekstury {_textureFileNames[i]}: Could not find file '{_textureFileNames[i]}'. {ex.Message}");
            }
        }

        // Parametry filtracji tekstury
        GL.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
        // MinFilter must be a non-mipmap mode because no mipmaps are generated. The GL default min
        // filter samples mipmaps, which would leave the texture incomplete.
        GL.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
        GL.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureWrapS, (int)TextureWrapMode.Repeat);
        GL.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureWrapT, (int)TextureWrapMode.Repeat);
    }

    public Game(GameWindowSettings gws, NativeWindowSettings nws) : base(gws, nws)
    {
        // 65.62 is 64 plus PlayerEyeHeight, so the feet start exactly on Y = 64.
        _camera = new Camera(new Vector3(0, 65.62f, 3), (float)nws.ClientSize.X / nws.ClientSize.Y);
        CursorState = CursorState.Grabbed;

        // Rows are kept in file order with the top row first. The icon UVs therefore use V = 0 for
        // the top edge.
        StbImage.stbi_set_flip_vertically_on_load(0);
    }

    protected override void OnLoad()
    {
        base.OnLoad();

        _world = new World();
        GL.ClearColor(0.53f, 0.81f, 0.92f, 1.0f);
        GL.Enable(EnableCap.DepthTest);

        // Blending lets the 0.7-alpha slot backgrounds show the world behind them.
        GL.Enable(EnableCap.Blend);
        GL.BlendFunc(BlendingFactor.SrcAlpha, BlendingFactor.OneMinusSrcAlpha);

        LoadBlockTextureArray();

        // --- Tworzenie shaderów 3D ---
        string vShaderSrc = @"#version 330 core
layout(location = 0) in vec3 aPosition;
layout(location = 1) in vec2 aTexCoord; 
layout(location = 2) in float aTexID;   
layout(location = 3) in vec3 aColor;    

uniform mat4 uView;
uniform mat4 uProjection;

out vec2 vTexCoord;
out float vTexID;
out vec3 vColor;

void main() {
    gl_Position = uProjection * uView * vec4(aPosition, 1.0);
    vTexCoord = aTexCoord;
    vTexID = aTexID;
    vColor = aColor;
}";

        string fShaderSrc = @"#version 330 core
in vec2 vTexCoord;
in float vTexID;
in vec3 vColor;

uniform sampler2DArray uTextureSampler; 

out vec4 FragColor;

void main() {
    vec4 texColor = texture(uTextureSampler, vec3(vTexCoord, vTexID));
    
    FragColor = texColor * vec4(vColor, 1.0); 
}";
        _shaderProgram = ShaderUtils.CreateProgram(vShaderSrc, fShaderSrc);

        // Konfiguracja samplera
        GL.UseProgram(_shaderProgram);
        int samplerLoc = GL.GetUniformLocation(_shaderProgram, "uTextureSampler");
        // Unit 0 matches the GL.ActiveTexture(Texture0) calls made before every draw that samples
        // the array.
        GL.Uniform1(samplerLoc, 0); // Ustawiamy sampler na Texture Unit 0
        GL.UseProgram(0); // Zwolnienie programu

        // --- Tworzenie shaderów dla UI (Hotbaru) ---
        string hVertexShader = @"#version 330 core
layout(location = 0) in vec2 aPosition;
layout(location = 1) in vec2 aTexCoord; 
uniform mat4 uScaleTranslate; 

out vec2 vTexCoord; 

void main() {
    gl_Position = uScaleTranslate * vec4(aPosition, 0.0, 1.0);
    vTexCoord = aTexCoord;
}";

        // Fragment Shader dla UI:
        string hFragmentShader = @"#version 330 core
uniform vec4 uColor;
uniform float uTexID; 
uniform sampler2DArray uTextureSampler; 

in vec2 vTexCoord; 
out vec4 FragColor;

void main() {
    if (uTexID >= 0.0) {
        vec4 texColor = texture(uTextureSampler, vec3(vTexCoord, uTexID));
        FragColor = texColor;
    } else {
        FragColor = uColor;
    }
}";
        _hotbarShader = ShaderUtils.CreateProgram(hVertexShader, hFragmentShader);

        // Prostokąt dla UI
        float[] quadVertices = new float[]
        {
    // Pozycja (X, Y)
    -1.0f, -1.0f, // Lewy Dolny
     1.0f, -1.0f, // Prawy Dolny
     1.0f,  1.0f, // Prawy Górny

    -1.0f, -1.0f, // Lewy Dolny
     1.0f,  1.0f, // Prawy Górny
    -1.0f,  1.0f  // Lewy Górny
        };

        // Tworzenie VAO/VBO i wgrywanie danych dla hotbaru

        _hotbarVao = GL.GenVertexArray();
        _hotbarVbo = GL.GenBuffer();

        GL.BindVertexArray(_hotbarVao);
        GL.BindBuffer(BufferTarget.ArrayBuffer, _hotbarVbo);
        GL.BufferData(BufferTarget.ArrayBuffer, quadVertices.Length * sizeof(float), quadVertices, BufferUsageHint.StaticDraw);

        // Atrybut 0: Pozycja (X, Y) - TYLKO POZYCJA, stride 8 bajtów
        GL.EnableVertexAttribArray(0);
        // Hotbar vertices hold only X, Y, so the stride is 8 bytes.
        GL.VertexAttribPointer(0, 2, VertexAttribPointerType.Float, false, 2 * sizeof(float), 0);

        GL.BindVertexArray(0);

        // --- Setup VAO/VBO dla ikon hotbaru ---

        // 1. Generowanie VAO/VBO dla Ikon
        _iconVao = GL.GenVertexArray();
        int iconVbo = GL.GenBuffer();

        // 2. Wgrywanie danych
        GL.BindVertexArray(_iconVao);
        GL.BindBuffer(BufferTarget.ArrayBuffer, iconVbo);
        // Używamy statycznej tablicy vertex-Positions-UVs zdefiniowanej w klasie Game
        GL.BufferData(BufferTarget.ArrayBuffer, HotbarIconVertices.Length * sizeof(float), HotbarIconVertices, BufferUsageHint.StaticDraw);

        // 3. Układanie atrybutów
        int stride = 4 * sizeof(float); // Stride: X, Y, U, V (4 floaty na wierzchołek)

        // Atrybut 0: Pozycja (X, Y)
        GL.EnableVertexAttribArray(0);
        GL.VertexAttribPointer(0, 2, VertexAttribPointerType.Float, false, stride, 0);

        // Atrybut 1: Współrzędne UV (Tekstura Koordynaty)
        GL.EnableVertexAttribArray(1);
        GL.VertexAttribPointer(1, 2, VertexAttribPointerType.Float, false, stride, 2 * sizeof(float));

        GL.BindVertexArray(0);

        GL.UseProgram(_hotbarShader);
        int hotbarSamplerLoc = GL.GetUniformLocation(_hotbarShader, "uTextureSampler");
        GL.Uniform1(hotbarSamplerLoc, 0);
        GL.UseProgram(0);
        // --- KONIEC BLOKU SETUPU IKON ---
    }

    float GetIconTexID(byte blockType)
    {
        switch (blockType)
        {
            case World.BLOCK_GRASS:
                return TEXTURE_GRASS_TOP; // Używamy góry jako ikony trawy
            case World.BLOCK_DIRT:
                return TEXTURE_DIRT;
            case World.BLOCK_STONE:
                return TEXTURE_STONE;
            default:
                // A negative ID makes the UI shader draw the flat uColor that is currently set
                // instead of a texture layer.
                return -1.0f; // Brak tekstury (lub specjalna flaga)
        }
    }

    protected override void OnRenderFrame(FrameEventArgs args)
    {
        base.OnRenderFrame(args);
        GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

        GL.UseProgram(_shaderProgram);

        // --- MACIERZE 3D ---
        Matrix4 view = _camera.GetViewMatrix();
        Matrix4 projection = _camera.GetProjectionMatrix();

        int viewLoc = GL.GetUniformLocation(_shaderProgram, "uView");
        int projectionLoc = GL.GetUniformLocation(_shaderProgram, "uProjection");

        GL.UniformMatrix4(viewLoc, false, ref view);
        GL.UniformMatrix4(projectionLoc, false, ref projection);
        // Bindowanie całej tablicy tekstur przed renderowaniem 3D
        GL.ActiveTexture(TextureUnit.Texture0);
        GL.BindTexture(TextureTarget.Texture2DArray, _textureArray);

        // --- RENDER ŚWIATA ---
        _world.Render();

        // --- DRAWING CELOWNIKA I HOTBARA (UI) ---
        GL.Disable(EnableCap.DepthTest);

        GL.UseProgram(_hotbarShader);

        // Obliczenia pozycji startowej
        float hotbarSlotSize = 0.1f; // Rozmiar slotu (w znormalizowanych jednostkach)
        float hotbarPadding = 0.01f;
        int slots = _hotbarBlocks.Length;
        // With 9 slots: 9 * 0.1 + 8 * 0.01 = 0.98 wide. startX = -0.49 + 0.05 = -0.44 is the
        // center of slot 0. Slot i is centered at -0.44 + 0.11 * i, so the last one sits at 0.44.
        float totalWidth = slots * hotbarSlotSize + (slots - 1) * hotbarPadding;
        float startX = -totalWidth / 2.0f + hotbarSlotSize / 2.0f;
        float selectedScale = hotbarSlotSize * 1.1f;

        int scaleTranslateLoc = GL.GetUniformLocation(_hotbarShader, "uScaleTranslate");
        int colorLoc = GL.GetUniformLocation(_hotbarShader, "uColor");

        int texIDLoc = GL.GetUniformLocation(_hotbarShader, "uTexID");

        // Bindujemy teksturę przed pętlą rysowania
        GL.ActiveTexture(TextureUnit.Texture0);
        GL.BindTexture(TextureTarget.Texture2DArray, _textureArray);

        // --- HOTBAR DRAWING LOOP ---
        for (int i = 0; i < slots; i++)
        {
            float xOffset = startX + i * (hotbarSlotSize + hotbarPadding);

            Matrix4 baseScaleTranslate = Matrix4.Identity;
            // The quad spans -1..1, so scaling by half the slot size gives a slot exactly 0.1
            // wide. In OpenTK's row-vector order, scale on the left of translate means scale
            // first, then move.
            baseScaleTranslate = Matrix4.CreateScale(hotbarSlotSize / 2.0f, hotbarSlotSize / 2.0f, 1.0f) * baseScaleTranslate;
            baseScaleTranslate = baseScaleTranslate * Matrix4.CreateTranslation(xOffset, -0.85f, 0.0f);

            // The hotbar VAO feeds only position. It must be drawn with uTexID below zero, since
            // the texture coordinate is not supplied.
            GL.BindVertexArray(_hotbarVao);
            GL.UniformMatrix4(scaleTranslateLoc, false, ref baseScaleTranslate);
            GL.Uniform4(colorLoc, new Vector4(0.3f, 0.3f, 0.3f, 0.7f));
            // A negative uTexID selects the flat uColor branch of the UI shader.
            GL.Uniform1(texIDLoc, -1.0f);
            GL.DrawArrays(PrimitiveType.Triangles, 0, 6);

            // The outline is 10% larger and drawn after the gray slot. Only its rim shows once the
            // icon covers the middle.
            if (i == _selectedHotbarSlot)
            {
                Matrix4 outlineScaleTranslate = Matrix4.Identity;
                outlineScaleTranslate = Matrix4.CreateScale(selectedScale / 2.0f, selectedScale / 2.0f, 1.0f) * outlineScaleTranslate;
                outlineScaleTranslate = outlineScaleTranslate * Matrix4.CreateTranslation(xOffset, -0.85f, 0.0f);
                GL.UniformMatrix4(scaleTranslateLoc, false, ref outlineScaleTranslate);
                GL.Uniform4(colorLoc, new Vector4(1.0f, 0.9f, 0.0f, 1.0f));
                GL.Uniform1(texIDLoc, -1.0f);
                GL.DrawArrays(PrimitiveType.Triangles, 0, 6);
            }

            // --- RYSOWANIE IKONY W HOTBARZE ---
            byte blockType = _hotbarBlocks[i];
            float iconTexID = GetIconTexID(blockType);

            if (blockType != World.BLOCK_AIR)
            {
                // Używamy VAO, które ma atrybuty pozycji i UV
                GL.BindVertexArray(_iconVao);

                Matrix4 iconScaleTranslate = Matrix4.Identity;
                // 0.1 * 0.4 = 0.04 half-size gives a 0.08-wide icon inside a 0.1 slot.
                iconScaleTranslate = Matrix4.CreateScale(hotbarSlotSize * 0.4f, hotbarSlotSize * 0.4f, 1.0f) * iconScaleTranslate;
                iconScaleTranslate = iconScaleTranslate * Matrix4.CreateTranslation(xOffset, -0.85f, 0.0f);

                GL.UniformMatrix4(scaleTranslateLoc, false, ref iconScaleTranslate);
                GL.Uniform1(texIDLoc, iconTexID);

                // Rysowanie: Ikona rysowana jest (6 wierzchołków)
                GL.DrawArrays(PrimitiveType.Triangles, 0, 6);
            }
        }

        // --- DRAWING CELOWNIKA (CROSSHAIR) ---
        GL.BindVertexArray(_hotbarVao); // Dla UI (Krzyżyka)

        GL.Uniform1(texIDLoc, -1.0f);

        float crosshairSize = 0.003f;

        Matrix4 hScale = Matrix4.Identity;
        // No translation, so both bars are centered on screen. The horizontal bar is 0.06 by 0.006
        // in clip units, and the vertical one is the same rotated.
        hScale = Matrix4.CreateScale(crosshairSize * 10, crosshairSize, 1.0f) * hScale;

        GL.UniformMatrix4(scaleTranslateLoc, false, ref hScale);
        GL.Uniform4(colorLoc, 1f, 1f, 1f, 1f);
        GL.DrawArrays(PrimitiveType.Triangles, 0, 6);

        Matrix4 vScale = Matrix4.Identity;
        vScale = Matrix4.CreateScale(crosshairSize, crosshairSize * 10, 1.0f) * vScale;

        GL.UniformMatrix4(scaleTranslateLoc, false, ref vScale);
        GL.DrawArrays(PrimitiveType.Triangles, 0, 6);

        GL.BindVertexArray(0);

        // Przywracamy Depth Test
        GL.Enable(EnableCap.DepthTest);

        SwapBuffers();
    }

    protected override void OnUpdateFrame(FrameEventArgs args)
    {
        base.OnUpdateFrame(args);
        var keyboard = KeyboardState;
        if (keyboard.IsKeyDown(Keys.Escape)) Close();


        // --- Zapamiętujemy czas ---
        float deltaTime = (float)args.Time;

        // --- Odliczanie cooldownu ---
        if (!_canPlaceBlock)
        {
            _placeTimer += deltaTime;
            if (_placeTimer >= _placeCooldown)
            {
                _canPlaceBlock = true;
                _placeTimer = 0;
            }
        }

        // --- Odczyt Key.D1-9 w celu wyboru slotu ---
        if (keyboard.IsKeyReleased(Keys.D1)) _selectedHotbarSlot = 0;
        if (keyboard.IsKeyReleased(Keys.D2)) _selectedHotbarSlot = 1;
        if (keyboard.IsKeyReleased(Keys.D3)) _selectedHotbarSlot = 2;
        if (keyboard.IsKeyReleased(Keys.D4)) _selectedHotbarSlot = 3;
        if (keyboard.IsKeyReleased(Keys.D5)) _selectedHotbarSlot = 4;
        if (keyboard.IsKeyReleased(Keys.D6)) _selectedHotbarSlot = 5;
        if (keyboard.IsKeyReleased(Keys.D7)) _selectedHotbarSlot = 6;
        if (keyboard.IsKeyReleased(Keys.D8)) _selectedHotbarSlot = 7;
        if (keyboard.IsKeyReleased(Keys.D9)) _selectedHotbarSlot = 8;


        // --- LOGIKA RUCHU I KOLIZJI ---

        // 1. Oblicz poziomy Wektor Ruchu (WASD)
        Vector3 horizontalMovement = Vector3.Zero;

        // UWAGA: Używamy Camera.Front i Camera.Right TYLKO dla ruchu poziomego (XZ)
        if (keyboard.IsKeyDown(Keys.W)) horizontalMovement += _camera.Front;
        if (keyboard.IsKeyDown(Keys.S)) horizontalMovement -= _camera.Front;
        if (keyboard.IsKeyDown(Keys.A)) horizontalMovement -= _camera.Right;
        if (keyboard.IsKeyDown(Keys.D)) horizontalMovement += _camera.Right;

        // Wyzerowanie składowej Y dla ruchu WASD, aby uniknąć lotu w górę/dół
        horizontalMovement.Y = 0;

        // Normalizacja i stała prędkość poziomego ruchu
        if (horizontalMovement.LengthSquared > 0)
        {
            horizontalMovement = horizontalMovement.Normalized() * MovementSpeed;
        }

        // 2. Aktualizuj prędkość (Velocity)
        _velocity.X = horizontalMovement.X;
        _velocity.Z = horizontalMovement.Z;

        // Aktualizacja grawitacji
        if (!_isGrounded)
        {
            _velocity.Y += Gravity * deltaTime; // Dodajemy grawitację, jeśli w powietrzu
            // Caps falling speed at the magnitude of Gravity, 30 units per second.
            if (_velocity.Y < Gravity) _velocity.Y = Gravity; // Ograniczenie maksymalnej prędkości spadania
        }
        else
        {
            // A small downward speed every grounded frame makes the next MoveAndSlide collide with
            // the floor again and set _isGrounded back to true. With zero speed there would be no
            // Y collision, and the player would count as airborne on alternate frames.
            _velocity.Y = -0.1f; // Mała prędkość w dół, aby utrzymać kontakt z ziemią
        }


        // Skok
        if (keyboard.IsKeyDown(Keys.Space) && _isGrounded)
        {
            _velocity.Y = JumpSpeed;
            _isGrounded = false;
        }

        // 3. Wykonaj ruch i zastosuj kolizje
        Vector3 newPos = MoveAndSlide(_camera.Position, _velocity * deltaTime);

        _camera.Position = newPos;
        // --- KONIEC LOGIKI RUCHU ---


        // --- LOGIKA NISZCZENIA / STAWIANIA (Myszka) ---
        var mouse = MouseState;

        // IsButtonPressed is true only on the press frame, so each left click removes at most one
        // block.
        if (mouse.IsButtonPressed(MouseButton.Left))
        {
            TryDestroyBlock();
        }

        // Holding the right button places one block every _placeCooldown seconds. The timer above
        // clears the flag.
        if (mouse.IsButtonDown(MouseButton.Right) && _canPlaceBlock)
        {
            byte blockTypeToPlace = _hotbarBlocks[_selectedHotbarSlot];
            if (blockTypeToPlace != World.BLOCK_AIR)
            {
                TryPlaceBlock(blockTypeToPlace);
                // The flag is cleared even when TryPlaceBlock placed nothing, so the cooldown
                // still runs.
                _canPlaceBlock = false;
            }
        }

        // Releasing re-arms placement at once, so separate clicks are not throttled by the
        // cooldown.
        if (mouse.IsButtonReleased(MouseButton.Right))
        {
            _canPlaceBlock = true;
            _placeTimer = 0f;
        }

    }

    protected override void OnMouseWheel(MouseWheelEventArgs e)
    {
        base.OnMouseWheel(e);
        // Scrolling up (positive OffsetY) moves the selection left. An out-of-range result wraps
        // to the opposite end rather than by the overshoot.
        _selectedHotbarSlot -= (int)e.OffsetY;
        if (_selectedHotbarSlot > _hotbarBlocks.Length - 1)
        {
            _selectedHotbarSlot = 0;
        }
        if (_selectedHotbarSlot < 0)
        {
            _selectedHotbarSlot = _hotbarBlocks.Length - 1;

        }
    }

    // Funkcja do sprawdzania kolizji z całym światem (AABB vs. Blok)
    private bool CheckCollision(Vector3 newPos)
    {
        // Wyliczenie granic AABB gracza w świecie
        float pMinX = newPos.X - PlayerHalfWidth;
        float pMaxX = newPos.X + PlayerHalfWidth;
        // The camera sits at eye level, so the box reaches 1.62 below it and 0.18 above it, 1.8 in
        // total.
        float pMinY = newPos.Y - PlayerEyeHeight; // Dolna granica gracza
        float pMaxY = newPos.Y + (PlayerHeight - PlayerEyeHeight); // Górna granica gracza
        float pMinZ = newPos.Z - PlayerHalfWidth;
        float pMaxZ = newPos.Z + PlayerHalfWidth;

        // Konwersja granic gracza na indeksy bloków do sprawdzenia
        // Sprawdzamy bloki, które dotykają AABB gracza:
        int startX = (int)MathF.Floor(pMinX);
        // Ceiling makes the range inclusive of one extra block past the box. The strict
        // comparisons below discard it, so faces that only touch never count as a collision.
        int endX = (int)MathF.Ceiling(pMaxX);
        int startY = (int)MathF.Floor(pMinY);
        int endY = (int)MathF.Ceiling(pMaxY);
        int startZ = (int)MathF.Floor(pMinZ);
        int endZ = (int)MathF.Ceiling(pMaxZ);

        // Iterujemy przez prostopadłościenny wycinek świata
        for (int x = startX; x <= endX; x++)
        {
            for (int y = startY; y <= endY; y++)
            {
                for (int z = startZ; z <= endZ; z++)
                {
                    byte blockType = _world.GetBlockWorld(x, y, z);

                    // Sprawdzamy tylko bloki stałe (COLLIDER)
                    if (blockType != World.BLOCK_AIR)
                    {
                        // Granice bloku
                        float bMinX = x, bMaxX = x + 1;
                        float bMinY = y, bMaxY = y + 1;
                        float bMinZ = z, bMaxZ = z + 1;

                        // AABB vs. AABB: Wykrycie kolizji
                        // Używamy standardowego sprawdzania interwałów (czy 2 zakresy się przecinają)
                        bool collisionX = pMaxX > bMinX && pMinX < bMaxX;
                        bool collisionY = pMaxY > bMinY && pMinY < bMaxY;
                        bool collisionZ = pMaxZ > bMinZ && pMinZ < bMaxZ;

                        if (collisionX && collisionY && collisionZ)
                        {
                            return true; // Kolizja wykryta!
                        }
                    }
                }
            }
        }
        return false;
    }

    private Vector3 MoveAndSlide(Vector3 currentPos, Vector3 delta)
    {
        Vector3 newPos = currentPos;
        // Grounded is true only when this call's Y step, taken while falling, hits something.
        // Every other path leaves it false.
        _isGrounded = false; // Resetujemy stan uziemienia na każdą klatkę ruchu

        // --- 1. ROZWIĄZANIE RUCHU W OSI X ---
        newPos.X += delta.X;
        if (CheckCollision(newPos))
        {
            newPos.X = currentPos.X; // Cofanie deltę X, jeśli jest kolizja
            _velocity.X = 0.0f;
        }

        // --- 2. ROZWIĄZANIE RUCHU W OSI Y (GRAWITACJA) ---
        newPos.Y += delta.Y;
        if (CheckCollision(newPos))
        {
            newPos.Y = currentPos.Y; // Cofanie deltę Y
            // Jeśli gracz spadał (velocity.Y < 0) i kolizja nastąpiła:
            if (_velocity.Y < 0)
            {
                _isGrounded = true;
                // Używamy Floor(currentPos.Y - PlayerEyeHeight) by dostać współrzędną Y podłogi
                newPos.Y = MathF.Floor(currentPos.Y - PlayerEyeHeight) + PlayerEyeHeight;
            }

            _velocity.Y = 0.0f;
        }

        // --- 3. ROZWIĄZANIE RUCHU W OSI Z ---
        newPos.Z += delta.Z;
        if (CheckCollision(newPos))
        {
            newPos.Z = currentPos.Z; // Cofanie deltę Z
            _velocity.Z = 0.0f;
        }

        return newPos;
    }

    private Vector3? FindBlockPosition(bool findBlockToDestroy) // bool true = Niszczenie, false = Stawianie
    {
        Vector3 eyePos = _camera.Position;
        Vector3 direction = _camera.Front.Normalized();
        float maxDistance = 8.0f;
        // Samples every 0.01 units out to 8 units (800 samples). The first sample that lands in a
        // non-air block decides the result.
        float rayStep = 0.01f;

        Vector3 lastEmptyPos = Vector3.Zero;

        // --- Loop 1: Znajdź zderzenie z Solid blokiem ---
        for (float distance = 0.0f; distance < maxDistance; distance += rayStep)
        {
            Vector3 currentPos = eyePos + direction * distance;
            int blockX = (int)MathF.Floor(currentPos.X);
            int blockY = (int)MathF.Floor(currentPos.Y);
            int blockZ = (int)MathF.Floor(currentPos.Z);

            byte blockType = _world.GetBlockWorld(blockX, blockY, blockZ);

            // Jeśli znaleźliśmy Solid blok
            if (blockType != World.BLOCK_AIR)
            {
                if (findBlockToDestroy)
                {
                    // Pozycja bloku do zniszczenia
                    return new Vector3(blockX, blockY, blockZ);
                }
                else
                {
                    // Pozycja ostatniego wolnego bloku (do stawiania)
                    return new Vector3(MathF.Floor(lastEmptyPos.X), MathF.Floor(lastEmptyPos.Y), MathF.Floor(lastEmptyPos.Z));
                }
            }

            lastEmptyPos = currentPos;
        }
        return null;
    }

    private void TryDestroyBlock()
    {
        Vector3? posToDestroy = FindBlockPosition(true);

        if (posToDestroy.HasValue)
        {
            Vector3 blockPos = posToDestroy.Value;
            _world.SetBlockWorld((int)blockPos.X, (int)blockPos.Y, (int)blockPos.Z, World.BLOCK_AIR);
        }
    }

    private bool CheckBlockPlayerCollision(Vector3 blockPos)
    {
        // Granice bloku do umieszczenia
        float bMinX = blockPos.X, bMaxX = blockPos.X + 1.0f;
        float bMinY = blockPos.Y, bMaxY = blockPos.Y + 1.0f;
        float bMinZ = blockPos.Z, bMaxZ = blockPos.Z + 1.0f;

        // Granice gracza (używając stałych zdefiniowanych na górze)
        Vector3 playerPos = _camera.Position;
        float pMinX = playerPos.X - PlayerHalfWidth;
        float pMaxX = playerPos.X + PlayerHalfWidth;
        float pMinY = playerPos.Y - PlayerEyeHeight; // Dolna granica gracza
        float pMaxY = playerPos.Y + (PlayerHeight - PlayerEyeHeight); // Górna granica gracza
        float pMinZ = playerPos.Z - PlayerHalfWidth;
        float pMaxZ = playerPos.Z + PlayerHalfWidth;

        // AABB vs. AABB (Kolizja między blokiem a graczem)
        bool collisionX = pMaxX > bMinX && pMinX < bMaxX;
        bool collisionY = pMaxY > bMinY && pMinY < bMaxY;
        bool collisionZ = pMaxZ > bMinZ && pMinZ < bMaxZ;

        return collisionX && collisionY && collisionZ;
    }

    private void TryPlaceBlock(byte blockTypeToPlace)
    {
        Vector3? posToPlace = FindBlockPosition(false); // Szukamy pozycji do stawiania

        if (posToPlace.HasValue)
        {
            Vector3 blockPos = posToPlace.Value;

            // Sprawdzenie kolizji z graczem
            if (CheckBlockPlayerCollision(blockPos))
            {
                return;
            }

            _world.SetBlockWorld((int)blockPos.X, (int)blockPos.Y, (int)blockPos.Z, blockTypeToPlace);
        }
    }


    protected override void OnMouseMove(MouseMoveEventArgs e)
    {
        base.OnMouseMove(e);

        // 1. Inicjalizacja LastPos przy pierwszym ruchu, by uniknąć skoku kamery
        if (_firstMove)
        {
            // Seeding the last position on the first event makes the first delta zero, so the
            // camera does not jump.
            _lastPos = new Vector2(e.X, e.Y);
            _firstMove = false;
        }

        // 2. Obliczanie delty (przesunięcia) myszy
        Vector2 deltaPos = new Vector2(e.X, e.Y) - _lastPos;
        _lastPos = new Vector2(e.X, e.Y); // Aktualizujemy LastPos

        // 3. Wywołanie rotacji w klasie Camera
        const float sensitivity = 0.15f; // Ustawienie czułości myszy

        // deltaPos.X (ruch poziomy) -> Zmiana Yaw
        // -deltaPos.Y (ruch pionowy, odwrócony) -> Zmiana Pitch
        _camera.Rotate(deltaPos.X * sensitivity, -deltaPos.Y * sensitivity);
    }

    protected override void OnResize(ResizeEventArgs e)
    {
        base.OnResize(e);
        GL.Viewport(0, 0, e.Width, e.Height);
        _camera.AspectRatio = (float)e.Width / e.Height;
    }

    protected override void OnUnload()
    {
        base.OnUnload();
        GL.DeleteProgram(_shaderProgram);
        GL.DeleteProgram(_hotbarShader);
        GL.DeleteTexture(_textureArray);
        GL.DeleteVertexArray(_hotbarVao);
        GL.DeleteBuffer(_hotbarVbo);
        GL.DeleteVertexArray(_iconVao);

        // Czyszczenie VAO/VBO chunków
        Chunk[,] chunks = _world.Chunks;
        // GetUpperBound is inclusive, hence the <= in both loops.
        int rows = chunks.GetUpperBound(0);
        int cols = chunks.GetUpperBound(1);
        for (int x = chunks.GetLowerBound(0); x <= rows; x++)
        {
            for (int z = chunks.GetLowerBound(1); z <= cols; z++)
            {
                Chunk chunk = chunks[x, z];
                chunk.Destroy();
            }
        }
    }

    // --- Dane dla Ikony (Pozycja X,Y + Koordynaty UV T,V) ---
    private static readonly float[] HotbarIconVertices = new float[]
    {
    // Pozycja (X, Y) | Koordynaty Tekstury (UV)
    // Triangle 1
    -1.0f, -1.0f, 0.0f, 1.0f, // Lewy Dolny
     1.0f, -1.0f, 1.0f, 1.0f, // Prawy Dolny
     1.0f,  1.0f, 1.0f, 0.0f, // Prawy Górny

    // Triangle 2
    -1.0f, -1.0f, 0.0f, 1.0f, // Lewy Dolny
     1.0f,  1.0f, 1.0f, 0.0f, // Prawy Górny
    -1.0f,  1.0f, 0.0f, 0.0f  // Lewy Górny
    };
}
