/*
 * Shows one equipment slot: the item's name, its gas label and a fill bar tinted by amount.
 */
using UnityEngine;
using UnityEngine.UI;

using Color = UnityEngine.Color;

public class ItemGui : MonoBehaviour
{

	public Button button;
	public Text itemLabel;
	public Text gasLabel;
	public Scrollbar gasFill;
	public Image gasColor;
	public static Color[] GasColors;

	public float gasAmount
	{
		get
		{
			return gasFill.size;
		}
		set
		{
			gasFill.size = value;
			// The clamp to 0.9 keeps the index in range: with 5 colours a full tank uses colour 4.
			gasColor.color = GasColors[Mathf.FloorToInt(Mathf.Clamp(value, 0, 0.9f) * GasColors.Length)];
		}
	}

	void Awake()
	{
		button = GetComponent<Button>();
	}
}
