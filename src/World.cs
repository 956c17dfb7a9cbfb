public class World
{
    public const byte BLOCK_AIR = 0;
    public const byte BLOCK_GRASS = 1;
    public const byte BLOCK_DIRT = 2;
    public const byte BLOCK_STONE = 3;

    private const int SizeInChunks = 8;  // Świat ma 8x8 chunków wokół punktu startowego
    private const int Size = SizeInChunks * Chunk.SIZE;
    private const int GroundHeight = 64; // Powierzchnia ziemi (gracz stoi na y = 64)
    private const int DirtLayers = 3;    // Warstwy ziemi pod trawą, niżej kamień

    public Chunk[,] Chunks { get; }

    public World()
    {
        Chunks = new Chunk[SizeInChunks, SizeInChunks];
        for (int chunkX = 0; chunkX < SizeInChunks; chunkX++)
        {
            for (int chunkZ = 0; chunkZ < SizeInChunks; chunkZ++)
            {
                var chunk = new Chunk(this, chunkX * Chunk.SIZE - Size / 2, chunkZ * Chunk.SIZE - Size / 2);
                for (int x = 0; x < Chunk.SIZE; x++)
                {
                    for (int z = 0; z < Chunk.SIZE; z++)
                    {
                        for (int y = 0; y < GroundHeight; y++)
                        {
                            byte type = y == GroundHeight - 1 ? BLOCK_GRASS : y >= GroundHeight - 1 - DirtLayers ? BLOCK_DIRT : BLOCK_STONE;
                            chunk.SetBlock(x, y, z, type);
                        }
                    }
                }
                Chunks[chunkX, chunkZ] = chunk;
            }
        }

        // Siatki dopiero teraz, gdy sąsiednie chunki mają już bloki
        foreach (Chunk chunk in Chunks)
        {
            chunk.BuildMesh();
        }
    }

    public byte GetBlockWorld(int x, int y, int z)
    {
        Chunk chunk = FindChunk(x, y, z);
        return chunk == null ? BLOCK_AIR : chunk.GetBlock(x - chunk.OriginX, y, z - chunk.OriginZ);
    }

    public void SetBlockWorld(int x, int y, int z, byte type)
    {
        Chunk chunk = FindChunk(x, y, z);
        if (chunk == null) return; // Poza światem nie ma czego zmieniać

        int localX = x - chunk.OriginX;
        int localZ = z - chunk.OriginZ;
        chunk.SetBlock(localX, y, localZ, type);
        chunk.BuildMesh();

        // Blok na krawędzi chunka: sąsiad też odbudowuje siatkę (jego ściana się odsłania lub zakrywa)
        if (localX == 0) FindChunk(x - 1, y, z)?.BuildMesh();
        if (localX == Chunk.SIZE - 1) FindChunk(x + 1, y, z)?.BuildMesh();
        if (localZ == 0) FindChunk(x, y, z - 1)?.BuildMesh();
        if (localZ == Chunk.SIZE - 1) FindChunk(x, y, z + 1)?.BuildMesh();
    }

    public void Render()
    {
        foreach (Chunk chunk in Chunks)
        {
            chunk.Render();
        }
    }

    // Chunk, w którym leży blok, albo null poza światem
    private Chunk FindChunk(int x, int y, int z)
    {
        x += Size / 2;
        z += Size / 2;
        if (x < 0 || x >= Size || z < 0 || z >= Size || y < 0 || y >= Chunk.HEIGHT) return null;
        return Chunks[x / Chunk.SIZE, z / Chunk.SIZE];
    }
}
