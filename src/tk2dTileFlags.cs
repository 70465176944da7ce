/// <summary>
/// [Flags] makes ToString list combined members, e.g. FlipX | Rot90 prints "FlipX, Rot90".
/// </summary>
[System.Flags]
public enum tk2dTileFlags
{
    None = 0,
    /// <summary>
    /// The flags sit in bits 24 to 26, so masking with them separates them from the lower 24 bits
    /// of the same int. FlipX | FlipY | Rot90 = 0x07000000.
    /// </summary>
    FlipX = 1 << 24, // data is flipped horizontally around X axis
    FlipY = 1 << 25, // data is flipped vertically around Y axis
    Rot90 = 1 << 26, // data is rotated 90 degrees
}
