/*
 * Fixed data for each kind of item, gases included, shared by every owned Item through
 * platonicIdx. Type bits say which equipment slot a kind fits, tested with IsSet against one slot
 * type, and flag bits choose store, gauges, light, bubbles and cutting. Each factory sets the
 * common fields through the constructor and only its own kind's fields, leaving the rest zero: a
 * zero lineLengthTiles is what makes IsReel reject an item, and a zero maxTanks or maxAccessories
 * hides every slot of that kind.
 */
using System;

[Serializable]
public class PlatonicItem
{
    public const int TypeNone       = 0;
    public const int TypeHarness    = (1 << 0);
    public const int TypeRegulator  = (1 << 1);
    public const int TypeTank       = (1 << 2);
    public const int TypeAccessory  = (1 << 3);
    public const int TypeGas        = (1 << 4);
    /// <summary>
    /// Count of type bits above.
    /// </summary>
    public const int TypeLength     = 5;
    /// <summary>
    /// All bits of a byte, more than the five types.
    /// </summary>
    public const int TypeAll        = 255;

    public const int FlagNone               = 0;
    /// <summary>
    /// Hidden items never appear in the selection list.
    /// </summary>
    public const int FlagHidden             = (1 << 0);
    /// <summary>
    /// Store flags decide which store may stock the kind.
    /// </summary>
    public const int FlagScubaSold          = (1 << 1);
    public const int FlagFreedivingSold     = (1 << 2);
    public const int FlagProvidesLight      = (1 << 3);
    /// <summary>
    /// Each gauge flag adds one line to the gauge panel.
    /// </summary>
    public const int FlagShowsDepth         = (1 << 4);
    public const int FlagShowsTime          = (1 << 5);
    public const int FlagShowsDirection     = (1 << 6);
    public const int FlagShowsPressure      = (1 << 7);
    public const int FlagSquareGauge        = (1 << 8);
    /// <summary>
    /// Gauges show feet and psi instead of metres and bar.
    /// </summary>
    public const int FlagIsImperial         = (1 << 9);
    /// <summary>
    /// Lets CutLine cut a line.
    /// </summary>
    public const int FlagCuts               = (1 << 10);
    /// <summary>
    /// Bubbles on every exhale; FlagSomeBubbles on every second one; a regulator with neither
    /// bubbles only on ascent.
    /// </summary>
    public const int FlagProducesBubbles    = (1 << 11);
    public const int FlagStreamlined        = (1 << 12);
    public const int FlagShowsSafety        = (1 << 13);
    public const int FlagShowsPPO2          = (1 << 14);
    public const int FlagSomeBubbles        = (1 << 15);

    /// <summary>
    /// Every flag that adds a gauge line.
    /// </summary>
    public const int FlagIsGauge            = FlagShowsDepth | FlagShowsTime | FlagShowsDirection | FlagShowsPressure | FlagShowsSafety | FlagShowsPPO2;
    public const int FlagSoldBoth           = FlagScubaSold | FlagFreedivingSold;

    public string name;
    public string description;
    public int platonicIdx;
    public int typeMask;
    public int price;
    public int flagMask;
    public int maxAccessories;
    public int maxTanks;
    /// <summary>
    /// Multiplies the litres one breath draws from the tank.
    /// </summary>
    public float gasUsage;
    /// <summary>
    /// internalCapacityL is the tank's own volume and turns litres of gas into bar; gasCapacityL is
    /// what a fill puts in, blood and lungs included.
    /// </summary>
    public float internalCapacityL, gasCapacityL;
    /// <summary>
    /// Fractions of 0 to 1, despite the names.
    /// </summary>
    public float oxygenPercent, nitrogenPercent, heliumPercent, carbonDioxidePercent;
    /// <summary>
    /// lightArc is the whole cone in degrees, halved in IsLit; lightRange is in cells; lightBattery
    /// is seconds, drained 10 per turn.
    /// </summary>
    public float lightArc, lightBattery, lightRange;
    /// <summary>
    /// Cells of line a new reel holds.
    /// </summary>
    public int lineLengthTiles;

    public PlatonicItem(int platonicIdx, string name, string description, int price, int typeMask, int flagMask)
    {
        this.name = name;
        this.description = description;
        this.platonicIdx = platonicIdx;
        this.typeMask = typeMask;
        this.price = price;
        this.flagMask = flagMask;
    }

    /// <summary>
    /// A gas sets only its type and its mix.
    /// </summary>
    public static PlatonicItem NewGas(int platonicIdx, string name, string description, int price, float pOxygen, float pNitrogen, float pHelium, float pCarbonDioxide, int flagMask)
    {
        PlatonicItem item = new PlatonicItem(platonicIdx, name, description, price, TypeGas, flagMask);
        item.oxygenPercent = pOxygen;
        item.nitrogenPercent = pNitrogen;
        item.heliumPercent = pHelium;
        item.carbonDioxidePercent = pCarbonDioxide;
        return item;
    }

    public static PlatonicItem NewAccessory(int platonicIdx, string name, string description, int price, int flagMask)
    {
        return new PlatonicItem(platonicIdx, name, description, price, TypeAccessory, flagMask);
    }

    public static PlatonicItem NewHarness(int platonicIdx, string name, string description, int price, int maxAccessories, int flagMask)
    {
        PlatonicItem item = new PlatonicItem(platonicIdx, name, description, price, TypeHarness, flagMask);
        item.maxAccessories = maxAccessories;
        return item;
    }

    public static PlatonicItem NewRegulator(int platonicIdx, string name, string description, int price, int maxTanks, float gasUsage, int flagMask)
    {
        PlatonicItem item = new PlatonicItem(platonicIdx, name, description, price, TypeRegulator, flagMask);
        item.maxTanks = maxTanks;
        item.gasUsage = gasUsage;
        return item;
    }

    public static PlatonicItem NewTank(int platonicIdx, string name, string description, int price, float internalCapacityL, float gasCapacityL, int flagMask)
    {
        PlatonicItem item = new PlatonicItem(platonicIdx, name, description, price, TypeTank, flagMask);
        item.internalCapacityL = internalCapacityL;
        item.gasCapacityL = gasCapacityL;
        return item;
    }

    public static PlatonicItem NewLight(int platonicIdx, string name, string description, int price, float arc, float battery, float range, int flagMask)
    {
        PlatonicItem item = new PlatonicItem(platonicIdx, name, description, price, TypeAccessory, flagMask);
        item.lightArc = arc;
        item.lightBattery = battery;
        item.lightRange = range;
        return item;
    }

    public static PlatonicItem NewLineReel(int platonicIdx, string name, string description, int price, int lineLengthTiles, int flagMask)
    {
        PlatonicItem item = new PlatonicItem(platonicIdx, name, description, price, TypeAccessory, flagMask);
        item.lineLengthTiles = lineLengthTiles;
        return item;
    }
}
