/// <summary>
/// A stock cell on floor 0 and the platonic item Stock last placed there.
/// </summary>
public class ItemForSale
{
    public int row;
    public int col;
    public int platonicIdx;

    public ItemForSale(int row, int col)
    {
        this.row = row;
        this.col = col;
    }
}
