/*
 * Names each input action as one bit, so a frame's actions OR into one ActionId, and binds a key
 * and modifier mask to an action; ReadActions fires a binding only when exactly its mask is held.
 */
using UnityEngine;

[System.Flags]
public enum ActionId
{
	None				= 0,
	Forward				= 1 << 0,
	Backward			= 1 << 1,
	YawLeft				= 1 << 2,
	YawRight			= 1 << 3,
	Ascend				= 1 << 4,
	Descend				= 1 << 5,
	TakeOrSearch		= 1 << 6,
	AnchorLine			= 1 << 7,
	ToggleLight			= 1 << 8,
	ToggleBreath		= 1 << 9,
	Modifier			= 1 << 10,
	ShowEquipment		= 1 << 11,
	PitchDown			= 1 << 12,
	PitchUp				= 1 << 13,
	RollLeft			= 1 << 14,
	RollRight			= 1 << 15,
	FollowLine			= 1 << 16,
	Hover				= 1 << 17,
	CutLine				= 1 << 18,
	NextReel			= 1 << 19,
	NextLight			= 1 << 20,
	NextTank			= 1 << 21,
	ToggleKanjiHelp		= 1 << 22,
	ShowGameMenu		= 1 << 23,

	/// <summary>
	/// Bit 27 sits past the Prev bits, so values don't follow declaration order.
	/// </summary>
	ShowControlsMenu	= 1 << 27,

	PrevLight			= 1 << 24,
	PrevTank			= 1 << 25,
	PrevReel			= 1 << 26,
		
	/// <summary>
	/// A count of action bits, not a flag.
	/// </summary>
	Length				= 28,

	ModifierKey			= Backward | YawRight,
	All					= -1
};

public class KeyMap
{
	public const int None = 0;
	public const int Shift = 1 << 0;
	public const int Control = 1 << 1;
	public const int Meta = 1 << 2;
	/// <summary>
	/// Set while a key bound to ActionId.Modifier is held.
	/// </summary>
	public const int Modifier = 1 << 3;

	public ActionId actionId;
	public KeyCode code;
	public int mask;

	public KeyMap(ActionId id, KeyCode code, int mask)
	{
		this.actionId = id;
		this.code = code;
		this.mask = mask;
	}

	public string maskString
	{
		get
		{
			// Combined masks print no prefix.
			switch (mask)
	        {
	        case None: return string.Empty;
	        case Shift: return "Shift + ";
	        case Control: return "Ctrl + ";
	        case Meta: return "Alt + ";
	        case Modifier: return "Mod + ";
	        default: return string.Empty;
	        }
	    }
	}

    public override string ToString()
    {
        return string.Format("{0}{1}", maskString, code);
    }
}
