/*
 * Stores one block as just a one-byte type code.
 */
using OpenTK.Mathematics;

public struct Block
{
    public byte Type; 
}
