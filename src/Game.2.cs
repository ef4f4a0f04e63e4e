using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class Game : MonoBehaviour
{

	/// <summary>
	/// Slot navigation delegate types; direction is the step passed to the selector.
	/// </summary>
	delegate int SelectNextSlotDelegate(int direction);
	delegate void SelectSlotDelegate(int slot);
}
