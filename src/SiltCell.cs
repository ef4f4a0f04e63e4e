/// <summary>
/// One queued silt step: a cell's floor, row and column and the strength left to spread.
/// </summary>
public class SiltCell
{
    public byte floor;
    public byte row;
    public byte col;
    public byte strength;
}
