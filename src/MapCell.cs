/// <summary>
/// One map cell: a Tile index and line and silt flags; as a class, a cell fetched from the map is
/// changed in place.
/// </summary>
public class MapCell
{
    public const int Nothing        = 0;

    public const int LineAnchor     = 1 << 0;
    public const int LinePresent    = 1 << 1;
    public const int LineTrapPresent = 1 << 2;
    public const int LineTemporary  = 1 << 3;

    public const int Silted         = 1 << 4;
    /// <summary>
    /// Marks a cell queued for next turn, so UpdateSilt never queues it twice.
    /// </summary>
    public const int WillSilt       = 1 << 5;

    public const int LineAnyPresent = (LinePresent | LineTrapPresent | LineTemporary);
    public const int AnySilt = (Silted | WillSilt);

    public int tileIdx;
    public int flags;

    public MapCell(int tileIdx, int flags)
    {
        this.tileIdx    = tileIdx;
        this.flags      = flags;
    }
}
