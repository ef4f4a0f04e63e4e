/// <summary>
/// One compartment's half time in minutes and its a and b coefficients, for either gas.
/// </summary>
public class Tissue
{
    public const int Nitrogen = 0;
    public const int Helium = 1;
    public float halfTime, a, b;

    public Tissue(float halfTime, float a, float b)
    {
        this.halfTime = halfTime;
        this.a = a;
        this.b = b;
    }
}
