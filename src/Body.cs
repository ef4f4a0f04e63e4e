/// <summary>
/// A diver's body left in the cave, or a grave in the camp: its cell and whether it is there.
/// </summary>
public class Body
{
    public int floor;
    public int row;
    public int col;
    public bool isPresent;
}
