/*
 * One owned item, or the blood or lungs, with its own gas, battery and line left; fixed data comes
 * from platonicIdx.
 */
using System;

[Serializable]
public class Item
{
    public static int FlagEquipped = (1 << 0);
    public static int FlagNone = 0;

    public int platonicIdx;
    public int flags;

    public int platonicGasIdx;
    public float gasCapacityL, totalGasL, oxygenL, oxygenPercent, nitrogenL, nitrogenPercent, heliumL, heliumPercent, carbonDioxideL, carbonDioxidePercent;

    public float lightCurrentBattery;

    public int lineLengthTiles;
}
