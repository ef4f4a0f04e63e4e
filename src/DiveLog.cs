/// <summary>
/// One dive, written when the diver comes back to the surface: the day, the deepest depth in metres
/// and how many turns it lasted.
/// </summary>
public class DiveLog
{
    public int day;
    public int depth;
    public int turns;
}
