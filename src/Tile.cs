/*
 * Describes each tile kind: its TileFlags and a sprite and tint for each of six views, the floor
 * below, the diver's own and the floor above, each near or distant. The index constants are the
 * values MapCell.tileIdx holds, and the game tests ranges of them, so their order matters: Tank to
 * Accessory marks stock cells, GasAir to GasOxygen the gas counters, RelicBone to RelicAmulet the
 * relics.
 */
using System;

[Flags]
public enum TileFlags
{
	None                = 0,
	/// <summary>
	/// Drawn in its distant view even when unlit.
	/// </summary>
	ForceVisibility     = 1 << 0,
	/// <summary>
	/// The diver can enter it, bubbles rise through it, and it gives no anchor below.
	/// </summary>
	CanMove				= 1 << 1,
    /// <summary>
    /// Stops a light between the diver and a cell.
    /// </summary>
    BlocksVision        = 1 << 2,
    /// <summary>
    /// Stirs silt when bumped or hit by bubbles.
    /// </summary>
    CausesSilt          = 1 << 3,
    /// <summary>
    /// Takes silt and can show as the Silt tile.
    /// </summary>
    BecomesSilted       = 1 << 4
}

public class Tile 
{
    public const int None               = 0;
    public const int Stone              = 1;
    public const int Water              = 2;
    public const int Grass              = 3;
    public const int Air                = 4;
    public const int Ladder             = 5;
    public const int Wall               = 6;
    public const int Floor              = 7;
    public const int Tank               = 8;
    /// <summary>
    /// Lies inside the stock range, so FindItemForSale excludes it by name.
    /// </summary>
    public const int Ceiling            = 9;
    public const int Harness            = 10;
    public const int Regulator          = 11;
    public const int Accessory          = 12;
    /// <summary>
    /// The gas counters map in this order to platonic items 2 to 5.
    /// </summary>
    public const int GasAir             = 13;
    public const int GasNitrox          = 14;
    public const int GasTrimix          = 15;
    public const int GasOxygen          = 16;
    public const int NpcFreeDiving      = 17;
    public const int NpcInnkeeper       = 18;
    public const int NpcScuba           = 19;
    /// <summary>
    /// GenerateMap adds 0 to 4 to RelicBone, so the five relics up to RelicDish.
    /// </summary>
    public const int RelicBone          = 20;
    public const int RelicShell         = 21;
    public const int RelicSkull         = 22;
    public const int RelicPottery       = 23;
    public const int RelicDish          = 24;
    public const int RelicAmulet        = 25;
    public const int NpcScientist       = 26;
    public const int NpcDoctor          = 27;
    public const int Line               = 28;
    public const int DoorClosed         = 29;
    public const int DoorOpen           = 30;
    public const int Desk               = 31;
    public const int Silt               = 32;
    public const int Bed                = 33;
    public const int UnderwaterStone    = 34;
    public const int Sign               = 35;
    public const int Body               = 36;
    public const int Grave              = 37;
    public const int Flowers            = 38;
    public const int NpcDeveloper       = 39;
    public const int NpcThug            = 40;

	/// <summary>
	/// View slots index spriteIdxs and tints, and ViewLength sizes both arrays.
	/// </summary>
	public const int ViewBelow			= 0;
    public const int ViewCoplanar       = 1;
	public const int ViewAbove			= 2;
    public const int ViewDistantBelow   = 3;
    public const int ViewDistantCoplanar= 4;
    public const int ViewDistantAbove   = 5;
    public const int ViewLength         = 6;

    /// <summary>
    /// 3: added to a near view gives its distant one, so ViewCoplanar 1 becomes 4.
    /// </summary>
    public const int ViewDistantOffset  = (ViewDistantBelow - ViewBelow);
				
    public int type;
    public TileFlags flags;
    public int[] spriteIdxs;
    public UnityEngine.Color[] tints;

    
    /// <summary>
    /// Fills both arrays in the order of the view slots.
    /// </summary>
    public Tile(int type, int belowSpriteIdx, UnityEngine.Color belowTint, int coplanarSpriteIdx, UnityEngine.Color coplanarTint, int aboveSpriteIdx, UnityEngine.Color aboveTint, int distantBelowSpriteIdx, UnityEngine.Color distantBelowTint, int distantCoplanarSpriteIdx, UnityEngine.Color distantCoplanarTint, int distantAboveSpriteIdx, UnityEngine.Color distantAboveTint, TileFlags flags)
    {
        this.type = type;
        this.flags = flags;
        
        spriteIdxs = new int[ViewLength];

        spriteIdxs[ViewBelow] = belowSpriteIdx;
        spriteIdxs[ViewCoplanar] = coplanarSpriteIdx;
        spriteIdxs[ViewAbove] = aboveSpriteIdx;
        spriteIdxs[ViewDistantBelow] = distantBelowSpriteIdx;
        spriteIdxs[ViewDistantCoplanar] = distantCoplanarSpriteIdx;
        spriteIdxs[ViewDistantAbove] = distantAboveSpriteIdx;

        tints = new UnityEngine.Color[ViewLength];

        tints[ViewBelow] = belowTint;
        tints[ViewCoplanar] = coplanarTint;
        tints[ViewAbove] = aboveTint;
        tints[ViewDistantBelow] = distantBelowTint;
        tints[ViewDistantCoplanar] = distantCoplanarTint;
        tints[ViewDistantAbove] = distantAboveTint;
    }
}
