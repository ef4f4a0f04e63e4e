/*
 * Runs a turn-based diving game as a state machine. Update reads the keys into an action mask and
 * hands it to the current State's delegates, and ChangeState calls OnExit and then OnEnter, so
 * each screen's panel shows and hides with its state. In the Game state every move, turn or use
 * ends with EndTurn, which advances breathing, tissue loading, silt, lights and the dive log, then
 * redraws the 32-cube map around the diver. Steps that can end the game switch state mid-turn, so
 * the steps after them check InState before going on. Inventory 1 and 2 hold the blood and lungs
 * as gas items, and money, day, inventory, equipment, bodies and graves go to PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using PcgRandom;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class Game : MonoBehaviour
{

	/// <summary>
	/// Navigate's hooks: the first returns the cursor index after stepping in a direction, the
	/// second acts on the index picked.
	/// </summary>
	delegate int SelectNextSlotDelegate(int direction);
	delegate void SelectSlotDelegate(int slot);

	// PlayerPrefs keys of the settings that Awake reads back.
	const string PrefGraphics = "Graphics";
	const string PrefKeyboard = "Keyboard";
	const string PrefSfxVolume = "SfxVolume";
	const string PrefAmbientVolume = "AmbientVolume";

	// Position of ShowGameMenu in m_qwertyMap, the key that leaves the options.
	const int ReturnKeyIdx = 23;
	// The Metric Bottom Timer's flags: depth, time and sold by the scuba store.
	const int MetricBottomTimerFlags = PlatonicItem.FlagShowsDepth | PlatonicItem.FlagShowsTime | PlatonicItem.FlagScubaSold;
	// Air's share of oxygen.
	const float AirOxygen = 0.21f;
	/// <summary>
	/// Dollars one night in the bed costs; Sleep refuses with less.
	/// </summary>
	const int SleepPrice = 50;
	/// <summary>
	/// Sprite scales the breath lerps between: exhaled to inhaled on a breath, back again on an
	/// exhale.
	/// </summary>
	const float ExhaledScale = 0.9f;
	const float InhaledScale = 1.1f;
	/// <summary>
	/// Count of body and grave slots; GenerateMap puts the graves on row 29 of floor 0 at columns
	/// 2, 4 and so on up to 16.
	/// </summary>
	const int MaxBodies = 8;

	/// <summary>
	/// Money of a new game, replaced by LoadGame when a save exists.
	/// </summary>
	const int StartMoney = 1000;
	/// <summary>
	/// Dive seconds per turn; it sets the time gauge, the light drain and the tissue step of one
	/// sixth of a minute.
	/// </summary>
	const float TurnSeconds = 10f;
	/// <summary>
	/// Metres per floor, so Pressure adds half a bar per floor.
	/// </summary>
	const float FloorMetres = 5f;
	/// <summary>
	/// Litres of oxygen the lungs or the blood trade for carbon dioxide each turn under water.
	/// </summary>
	const float OxygenUseL = 0.05f;
	/// <summary>
	/// PPO2 bounds in bar: below the minimum the lungs stop feeding the blood, above the maximum
	/// each turn has a one in ten chance of a seizure.
	/// </summary>
	const float MinPPO2_Bar = 0.16f;
	const float MaxPPO2_Bar = 1.6f;
	/// <summary>
	/// Nitrogen partial pressure from which a diver holding a breath turns narcotic, player state
	/// 2.
	/// </summary>
	const float NarcoticNitrogen_Bar = 4f;
	/// <summary>
	/// Taken off ambient pressure to give the inspired pressure in UpdateTissues.
	/// </summary>
	const float WaterVapour_Bar = 0.0627f;
	/// <summary>
	/// Cells along each axis of m_map, so floors, rows and columns all run 0 to 31.
	/// </summary>
	const int MapSize = 32;

	// Slots of the equipment screen: 0 harness, 1 regulator, 2-9 tanks, 10-17 accessories, 18 cancel.
	const int SlotTanks = 2;
	const int SlotAccessories = 10;
	const int SlotCancel = 18;

	public AudioSource fxBreathing;
	public AudioSource bgmAmbient;
	public AudioSource uiFx;
	public GameObject tilePrefab;
	public GameObject linePrefab;
	public Sprite[] graphicSprites;
	public Sprite[] kanjiSprites;
	public Sprite[] asciiSprites;
	public Sprite[] hangulSprites;
	public ParticleSystem bubbles;
	public TextAsset gameWonCreditsSource;

	public GameObject titlePanel;
	public GameObject optionsPanel;
	public GameObject controlsPanel;
	public GameObject kanjiHelpPanel;
	public GameObject gamePanel;
	public GameObject equipPanel;
	public GameObject selectPanel;
	public GameObject gameOverPanel;
	public GameObject gameWonPanel;
	public Text optionsText;
	public Text optionsReturnText;
	public Text controlsText;
	public Text gaugeText;
	public Text messageText;
	public Text gameOverText;
	public Text gameWonCredits;

	public ItemGui equipmentHarness;
	public ItemGui equipmentRegulator;
	public ItemGui[] equipmentTanks;
	public ItemGui[] equipmentAccessories;
	public Button equipmentCancel;
	public ItemGui[] equipmentSlots;
	public GameObject equipmentCursor;

	public PlatonicItem[] platonicItems;
	/// <summary>
	/// Index 0 is read as nothing by every slot and lookup, 1 is the blood and 2 the lungs.
	/// </summary>
	public Item[] inventory;
	public int numInventory;
	/// <summary>
	/// Inventory indexes in the tank and accessory slots, 0 for an empty slot.
	/// </summary>
	public int[] equippedTankIdxs;
	public int[] equippedAccessoryIdxs;
	/// <summary>
	/// The line being laid, anchor first; its length caps the cells one line can cover.
	/// </summary>
	public Vector3[] currentLine;

	private int m_graphicsIdx;
	private int m_keyboardIdx;
	private KeyMap[] m_qwertyMap;
	private KeyMap[] m_ps3Map;
	/// <summary>
	/// The keyboard layouts the options cycle through with m_keyboardIdx.
	/// </summary>
	private KeyMap[][] m_keyboardMaps;
	private KeyMap[] m_keyboardMap;
	private KeyMap[] m_joystickMap;
	/// <summary>
	/// This frame's actions, set by Update before the state runs.
	/// </summary>
	private ActionId m_actions;

	private Color[] m_palette;
	private Tile[] m_tiles;
	/// <summary>
	/// Indexed [floor, row, column], while positions are Vector3(column, row, floor), so z grows
	/// with depth.
	/// </summary>
	private MapCell[,,] m_map;
	private Transform m_mapTrans;
	private SpriteRenderer[,,] m_mapRenderers;
	/// <summary>
	/// Pool of line markers; UpdateView places one on each anchor or line cell of the floors shown,
	/// up to the pool size.
	/// </summary>
	private SpriteRenderer[] m_lineRenderers;
	/// <summary>
	/// Separate generators for the map, the store stock and chance effects, so a quote or narcosis
	/// roll never shifts the cave layout or the stock.
	/// </summary>
	private Pcg m_mapPcg;
	private Pcg m_storePcg;
	private Pcg m_fxPcg;
	private ItemForSale[] m_scubaItems;
	private ItemForSale[] m_freedivingItems;
	/// <summary>
	/// Platonic indexes each store may stock.
	/// </summary>
	private int[] m_scubaItemsSold;
	private int[] m_freedivingItemsSold;
	/// <summary>
	/// Two silt buffers: UpdateSilt works through the processing one while new steps go to the next
	/// one, so silt spreads one cell per turn.
	/// </summary>
	private SiltCell[] m_processingSilt;
	private SiltCell[] m_nextSilt;
	private int m_numProcessingSilt;
	private int m_numNextSilt;

	private Sprite[][] m_spriteSets;
	private Sprite[] m_sprites;
	/// <summary>
	/// Each animation frame to the frame after it, for every sprite set registered.
	/// </summary>
	private Dictionary<Sprite, Sprite> m_nextSpriteAnimation;
	/// <summary>
	/// Rows are player states, columns frames, values indexes into the sprite set.
	/// </summary>
	private int[,] m_playerAnimation;
	private SpriteRenderer m_playerSr;
	/// <summary>
	/// 0 with empty lungs, 1 holding a breath, 2 holding a breath under narcosis; also the
	/// animation row.
	/// </summary>
	private int m_playerState;
	/// <summary>
	/// Seconds since the last breath, capped at 1, that drive the scale lerp.
	/// </summary>
	private float m_breathT;
	private float m_playerSourceScale;
	private float m_playerTargetScale;
	private Transform m_pTrans;
	private Vector3 m_cameraOffset;
	/// <summary>
	/// Turns taken in all; dive time and the log count against it.
	/// </summary>
	private int m_playerTurns;

	private int m_money;
	private int m_day;
	private int m_harnessIdx;
	private int m_regulatorIdx;
	/// <summary>
	/// Inventory indexes of the tank, light and reel in use, 0 for none.
	/// </summary>
	private int m_tankIdx;
	private int m_lightIdx;
	private int m_reelIdx;
	private bool m_lightOn;
	/// <summary>
	/// Counts every exhale, so a FlagSomeBubbles regulator can bubble on even ones.
	/// </summary>
	private int m_numExhales;
	/// <summary>
	/// True from anchoring a line to tying it off; MoveTo then lays or reels line.
	/// </summary>
	private bool m_laying;
	/// <summary>
	/// Cells used in currentLine.
	/// </summary>
	private int m_numLine;
	private bool m_tangled;
	/// <summary>
	/// Dollars of relics carried, paid out by the scientist or the thug.
	/// </summary>
	private int m_relicWorth;
	private bool m_hasAmulet;
	/// <summary>
	/// Index in m_bodies of the body carried, -1 for none.
	/// </summary>
	private int m_carriedBody = -1;
	private bool m_diving;
	/// <summary>
	/// m_playerTurns before the turn that left the surface.
	/// </summary>
	private int m_diveStartTurn;
	/// <summary>
	/// Deepest metres reached on this dive.
	/// </summary>
	private int m_diveDepth;
	/// <summary>
	/// Logs ever written; m_log is reused as a ring by modulo.
	/// </summary>
	private int m_numLogs;
	private string m_deathCause;
	private DiveLog[] m_log;
	/// <summary>
	/// Bodies in the caves and graves at the camp, saved apart from the game save.
	/// </summary>
	private Body[] m_bodies;
	private Body[] m_graves;

	/// <summary>
	/// Indexed by the State constants.
	/// </summary>
	private State[] m_states;
	private State m_currentState;
	private int m_optionsLine;
	/// <summary>
	/// Index of the state the options screen returns to.
	/// </summary>
	private int m_optionsReturn;
	private int m_equipCursor;
	private int m_selectCursor;
	private int m_equipSlot;
	private Button m_equipmentTankButton;
	private Button m_equipmentAccessoryButton;
	/// <summary>
	/// Select-list row to inventory index; row 0 always holds 0.
	/// </summary>
	private int[] m_slotToInventoryIdx;
	private RectTransform[] m_equipmentNavigation;
	private RectTransform[] m_selectionNavigation;
	private Image m_equipmentCursorImage;

	/// <summary>
	/// Compartment constants, [gas, compartment].
	/// </summary>
	private Tissue[,] m_tissueTable;
	/// <summary>
	/// Inert gas partial pressure in bar of each compartment.
	/// </summary>
	private float[] m_tissueNitrogen;
	private float[] m_tissueHelium;

	private string[] m_scubaQuotes;
	private string[] m_freediverQuotes;
	private string[] m_innkeeperQuotes;
	private string[] m_scientistQuotes;
	private string[] m_scientistBuyingQuotes;
	private string[] m_doctorQuotes;
	private string[] m_doctorAcceptingBodyQuotes;
	private string[] m_developerQuotes;
	private string[] m_thugQuotes;
	private string[] m_thugBuyingQuotes;
	private string[] m_thugBodyQuotes;

	private void Update()
	{
		m_actions = ReadActions();
		// Any action clears the old messages first, so what Say shows comes from this frame's
		// action.
		if (m_actions != ActionId.None) messageText.text = string.Empty;
		m_currentState.Update();
	}

	private void LateUpdate()
	{
		m_currentState.LateUpdate();
	}

	private void OnApplicationQuit()
	{
		// Only states built with shouldSave write the game on quit.
		if (m_currentState.shouldSave) SaveGame();
	}

	/// <summary>
	/// A key map fires when its key went down this frame and its mask equals the modifiers held.
	/// </summary>
	ActionId ReadActions()
	{
		// Shift, Control and Alt, either side, fold into one mask.
		var mask = KeyMap.None;
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) mask |= KeyMap.Shift;
		if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) mask |= KeyMap.Control;
		if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) mask |= KeyMap.Meta;
		var maps = new [] { m_keyboardMap, m_joystickMap };
		foreach (var map in maps)
		{
			foreach (var km in map)
			{
				// A held key bound to ActionId.Modifier acts as a fourth modifier.
				if (km.actionId == ActionId.Modifier && km.code != KeyCode.None && Input.GetKey(km.code)) mask |= KeyMap.Modifier;
			}
		}

		var actions = ActionId.None;
		foreach (var map in maps)
		{
			foreach (var km in map)
			{
				// The mask must match exactly, so with Shift held a binding without a mask stays
				// silent; all bindings that fire in one frame OR together.
				if (km.code != KeyCode.None && km.mask == mask && Input.GetKeyDown(km.code)) actions |= km.actionId;
			}
		}
		return actions;
	}

	bool Pressed(ActionId id)
	{
		// True when any bit of id is set, so a pair of actions tests for either.
		return (m_actions & id) != 0;
	}

	static bool IsSet(int mask, int flag)
	{
		// All bits of flag must be set; a flag of 0 is always set.
		return (mask & flag) == flag;
	}

	void ChangeState(int id)
	{
		Probe.Log("State {0} -> {1}", Array.IndexOf(m_states, m_currentState), id);
		// The old state's OnExit runs before the new state's OnEnter, so a panel is hidden before
		// the next one shows.
		m_currentState.OnExit();
		m_currentState = m_states[id];
		m_currentState.OnEnter();
	}

	bool InState(int id)
	{
		// Lets a caller see whether something it called has switched state.
		return m_currentState == m_states[id];
	}

	void Say(string message)
	{
		// Appends on a new line, so the messages of one turn stack up.
		messageText.text = messageText.text.Length == 0 ? message : messageText.text + "\n" + message;
	}

	string Pick(string[] quotes)
	{
		// A uniform pick, drawn from the effects generator.
		return quotes[m_fxPcg.Range32((uint) quotes.Length)];
	}

	void NopUpdate()
	{
	}

	// ---- loader, title, options and menus ----

	void LoaderUpdate()
	{
		// Defaults that LoadGame overwrites when a save exists.
		m_money = StartMoney;
		m_day = 1;
		LoadGame();
		// The map is rebuilt on every load; Stock runs after it because GenerateMap resets floor
		// 0, where the stock tiles go.
		GenerateMap();
		Stock();
		// the day starts at the camp, facing north
		m_pTrans.position = new Vector3(16f, 13f, 0f);
		m_pTrans.rotation = Quaternion.identity;
		UpdateView();
		ChangeState(State.Title);
	}

	void LoaderOnExit()
	{
		// The ambient music starts only once loading is done.
		bgmAmbient.Play();
	}

	void TitleOnEnter()
	{
		titlePanel.SetActive(true);
	}

	void TitleOnExit()
	{
		titlePanel.SetActive(false);
	}

	void TitleUpdate()
	{
		if (MenuKeys()) return;
		if (Pressed(ActionId.TakeOrSearch)) ChangeState(State.Game);
	}

	/// <summary>
	/// The menu keys of Title and Game; none of them takes a turn.
	/// </summary>
	bool MenuKeys()
	{
		if (Pressed(ActionId.ShowGameMenu))
		{
			// Remembers the current state, so leaving the options returns to it.
			m_optionsReturn = Array.IndexOf(m_states, m_currentState);
			ChangeState(State.Options);
		}
		else if (Pressed(ActionId.ShowControlsMenu))
		{
			var lines = new List<string>();
			// Lists the bindings of the current keyboard layout.
			foreach (var km in m_keyboardMap) lines.Add(km.actionId + ": " + km);
			controlsText.text = string.Join("\n", lines);
			controlsPanel.SetActive(!controlsPanel.activeSelf);
		}
		else if (Pressed(ActionId.ToggleKanjiHelp))
		{
			kanjiHelpPanel.SetActive(!kanjiHelpPanel.activeSelf);
		}
		else
		{
			return false;
		}
		// True tells the caller the key was used up by a menu.
		return true;
	}

	void OptionsOnEnter()
	{
		optionsPanel.SetActive(true);
		m_optionsLine = 0;
		ShowOptions();
	}

	void OptionsOnExit()
	{
		optionsPanel.SetActive(false);
	}

	void OptionsUpdate()
	{
		if (Pressed(ActionId.ShowGameMenu))
		{
			ChangeState(m_optionsReturn);
			return;
		}
		var step = Pressed(ActionId.YawRight) ? 1 : Pressed(ActionId.YawLeft) ? -1 : 0;
		if (Pressed(ActionId.Forward)) m_optionsLine = (m_optionsLine + 3) % 4;
		else if (Pressed(ActionId.Backward)) m_optionsLine = (m_optionsLine + 1) % 4;
		else if (step != 0) ChangeOption(step);
		else return;
		uiFx.Play();
		ShowOptions();
	}

	void ChangeOption(int step)
	{
		switch (m_optionsLine)
		{
		case 0:
			// Adding the length keeps the index non-negative for a step of -1: with four sets, 0
			// goes to 3.
			m_graphicsIdx = (m_graphicsIdx + step + m_spriteSets.Length) % m_spriteSets.Length;
			PlayerPrefs.SetInt(PrefGraphics, m_graphicsIdx);
			ChangeSprites(m_graphicsIdx);
			break;
		case 1:
			m_keyboardIdx = (m_keyboardIdx + step + m_keyboardMaps.Length) % m_keyboardMaps.Length;
			m_keyboardMap = m_keyboardMaps[m_keyboardIdx];
			PlayerPrefs.SetInt(PrefKeyboard, m_keyboardIdx);
			break;
		case 2:
			// One setting serves both the breathing and the interface sounds.
			fxBreathing.volume = uiFx.volume = StepVolume(fxBreathing.volume, step);
			PlayerPrefs.SetFloat(PrefSfxVolume, fxBreathing.volume);
			break;
		default:
			bgmAmbient.volume = StepVolume(bgmAmbient.volume, step);
			PlayerPrefs.SetFloat(PrefAmbientVolume, bgmAmbient.volume);
			break;
		}
		// Each change is written straight away.
		PlayerPrefs.Save();
	}

	static float StepVolume(float volume, int step)
	{
		// Works in tenths and rounds, so steps land on exact tenths: 0.7 and a step up give 0.8,
		// and 1.0 and a step up stay 1.
		return Mathf.Clamp(Mathf.RoundToInt(volume * 10f + step) / 10f, 0f, 1f);
	}

	void ShowOptions()
	{
		// Indexed by m_graphicsIdx, so the graphics index must stay below four.
		var graphics = new [] { "Graphics", "Kanji", "ASCII", "Hangul" };
		var lines = new []
		{
			"Graphics: " + graphics[m_graphicsIdx],
			"Keyboard: " + (m_keyboardIdx == 0 ? "QWERTY" : (m_keyboardIdx + 1).ToString()),
			string.Format(CultureInfo.InvariantCulture, "Effects volume: {0:0.0}", fxBreathing.volume),
			string.Format(CultureInfo.InvariantCulture, "Ambient volume: {0:0.0}", bgmAmbient.volume),
		};
		// The arrow marks the line the cursor is on.
		lines[m_optionsLine] = "> " + lines[m_optionsLine];
		optionsText.text = string.Join("\n", lines);
	}

	// ---- sprites ----

	/// <summary>
	/// Maps each frame of every animation row to the frame after it, so that either set animates.
	/// </summary>
	void RegisterAnimations(Sprite[] sprites)
	{
		var frames = m_playerAnimation.GetLength(1);
		for (var row = 0; row < m_playerAnimation.GetLength(0); ++row)
		{
			for (var i = 0; i < frames; ++i)
			{
				// The modulo sends the last frame to the first: with four frames, frame 3 leads to
				// frame 0.
				m_nextSpriteAnimation[sprites[m_playerAnimation[row, i]]] = sprites[m_playerAnimation[row, (i + 1) % frames]];
			}
		}
	}

	void ChangeSprites(int graphicsIdx)
	{
		m_sprites = m_spriteSets[graphicsIdx];
		// Starts the state's row in the new set, so GameLateUpdate finds the sprite in that row.
		m_playerSr.sprite = m_sprites[m_playerAnimation[m_playerState, 0]];
		UpdateView();
	}

	// ---- the map ----

	/// <summary>
	/// The camp on floor 0, grass under it, the pool, and one cave walked down from floor 2 to 31.
	/// </summary>
	void GenerateMap()
	{
		for (var f = 0; f < MapSize; ++f)
		{
			for (var r = 0; r < MapSize; ++r)
			{
				for (var c = 0; c < MapSize; ++c)
				{
					var edge = r == 0 || c == 0 || r == MapSize - 1 || c == MapSize - 1;
					// Floor 0 is open air walled at its border, floor 1 grass, every deeper floor
					// solid stone until the walk below carves it.
					m_map[f, r, c].tileIdx = f == 0 ? (edge ? Tile.Wall : Tile.Air) : f == 1 ? Tile.Grass : Tile.Stone;
					m_map[f, r, c].flags = MapCell.Nothing;
				}
			}
		}
		// A 3 by 3 pool at rows and columns 15 to 17 through floors 0 and 1 is the way down.
		for (var r = 15; r <= 17; ++r)
		{
			for (var c = 15; c <= 17; ++c)
			{
				m_map[0, r, c].tileIdx = Tile.Water;
				m_map[1, r, c].tileIdx = Tile.Water;
			}
		}
		// The four gas counters, GasAir to GasOxygen, at row 12, columns 8 to 11.
		for (var i = 0; i < 4; ++i) m_map[0, 12, 8 + i].tileIdx = Tile.GasAir + i;
		m_map[0, 7, 8].tileIdx = Tile.NpcScuba;
		m_map[0, 7, 24].tileIdx = Tile.NpcFreeDiving;
		m_map[0, 20, 8].tileIdx = Tile.NpcScientist;
		m_map[0, 20, 24].tileIdx = Tile.NpcDoctor;
		m_map[0, 24, 16].tileIdx = Tile.NpcInnkeeper;
		m_map[0, 26, 15].tileIdx = Tile.Bed;
		m_map[0, 26, 17].tileIdx = Tile.Desk;
		m_map[0, 4, 16].tileIdx = Tile.NpcDeveloper;
		m_map[0, 1, 16].tileIdx = Tile.NpcThug;
		for (var i = 0; i < MaxBodies; ++i)
		{
			// Graves come back from m_graves, which must be loaded first.
			if (m_graves[i].isPresent) m_map[0, 29, 2 + 2 * i].tileIdx = Tile.Grave;
		}

		// The walk starts under the pool's centre.
		var row = 16;
		var col = 16;
		var walk = new List<int>();
		for (var f = 2; f < MapSize; ++f)
		{
			walk.Clear();
			// Each floor starts where the last one ended, straight below it, so the floors join
			// into one cave.
			m_map[f, row, col].tileIdx = Tile.Water;
			walk.Add(row * MapSize + col);
			// Between 4 and 15 steps, the bound being exclusive.
			var steps = m_mapPcg.Range32(4, 16);
			for (var s = 0; s < steps; ++s)
			{
				var dir = m_mapPcg.Range32(4);
				// The clamp keeps the walk off the border rows and columns 0 and 31.
				row = Mathf.Clamp(row + (dir == 0 ? 1 : dir == 1 ? -1 : 0), 1, MapSize - 2);
				col = Mathf.Clamp(col + (dir == 2 ? 1 : dir == 3 ? -1 : 0), 1, MapSize - 2);
				m_map[f, row, col].tileIdx = Tile.Water;
				// A revisited cell is listed again, which weights the relic and body picks towards
				// it.
				walk.Add(row * MapSize + col);
			}
			var relic = walk[m_mapPcg.Range32(0, walk.Count)];
			// One relic per floor, RelicBone plus 0 to 4, so up to RelicDish; the amulet is placed
			// apart.
			m_map[f, relic / MapSize, relic % MapSize].tileIdx = Tile.RelicBone + m_mapPcg.Range32(0, 5);
			foreach (var body in m_bodies)
			{
				if (!body.isPresent || body.floor != f) continue;
				// Saved bodies keep only their floor; row and column are drawn anew on a walked
				// cell.
				var cell = walk[m_mapPcg.Range32(0, walk.Count)];
				body.row = cell / MapSize;
				body.col = cell % MapSize;
			}
		}
		// The amulet takes the walk's last cell on floor 31, replacing any relic there.
		m_map[MapSize - 1, row, col].tileIdx = Tile.RelicAmulet;

		// Bodies on floor 1 are not moved by the walk and keep their saved cell.
		foreach (var body in m_bodies)
		{
			// a body never covers the amulet, which the dive is for
			var cell = m_map[body.floor, body.row, body.col];
			if (body.isPresent && cell.tileIdx != Tile.RelicAmulet) cell.tileIdx = Tile.Body;
		}
		// Pending silt from before the rebuild is dropped.
		m_numNextSilt = 0;
	}

	/// <summary>
	/// Gives each stock cell a random item of its store, shown by its type's tile.
	/// </summary>
	void Stock()
	{
		StockItems(m_scubaItems, m_scubaItemsSold);
		StockItems(m_freedivingItems, m_freedivingItemsSold);
	}

	void StockItems(ItemForSale[] items, int[] sold)
	{
		foreach (var item in items)
		{
			// The scuba store draws from m_storePcg before the freediving one, so the order of the
			// two calls sets the stock.
			item.platonicIdx = sold[m_storePcg.Range32((uint) sold.Length)];
			var type = platonicItems[item.platonicIdx].typeMask;
			// The whole typeMask is compared, and any kind but tank, harness or regulator shows as
			// an accessory.
			m_map[0, item.row, item.col].tileIdx = type == PlatonicItem.TypeTank ? Tile.Tank : type == PlatonicItem.TypeHarness ? Tile.Harness : type == PlatonicItem.TypeRegulator ? Tile.Regulator : Tile.Accessory;
		}
	}

	int Floor
	{
		// The diver's z rounded, so 0 is the camp.
		get { return Mathf.RoundToInt(m_pTrans.position.z); }
	}

	/// <summary>
	/// Ambient pressure in bar: one for the air, one more for each ten metres of water.
	/// </summary>
	float Pressure
	{
		// Floor 4 gives 1 + 4 × 5 / 10 = 3 bar; floor 31 gives 16.5.
		get { return 1f + Floor * FloorMetres / 10f; }
	}

	static Vector3 Round(Vector3 v)
	{
		return new Vector3(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));
	}

	Vector3 Forward
	{
		// Turns are 90 degrees, so rounding leaves a unit vector along one axis; with no rotation
		// it is +y, shown as N.
		get { return Round(m_pTrans.rotation * Vector3.up); }
	}

	static bool InMap(Vector3 p)
	{
		// Every coordinate must lie in 0 to 31.
		return p.x >= 0 && p.y >= 0 && p.z >= 0 && p.x < MapSize && p.y < MapSize && p.z < MapSize;
	}

	MapCell At(Vector3 p)
	{
		// MapCell is a class, so a caller writing to the result changes the map itself.
		return m_map[Mathf.RoundToInt(p.z), Mathf.RoundToInt(p.y), Mathf.RoundToInt(p.x)];
	}

	bool Has(MapCell cell, TileFlags flag)
	{
		return (m_tiles[cell.tileIdx].flags & flag) != 0;
	}

	// ---- the Game state ----

	void GameOnEnter()
	{
		gamePanel.SetActive(true);
		UpdateView();
		UpdateGauges();
	}

	void GameOnExit()
	{
		gamePanel.SetActive(false);
	}

	void GameUpdate()
	{
		if (MenuKeys()) return;
		if (Pressed(ActionId.ShowEquipment))
		{
			// checking gauges takes time under water
			if (Floor > 0) EndTurn();
			// EndTurn may have ended the game, and then the screen must not open.
			if (InState(State.Game)) ChangeState(State.Equip);
			return;
		}
		if (Pressed(ActionId.NextTank | ActionId.PrevTank))
		{
			// Any equipped tank fits; Next or Prev sets the direction.
			m_tankIdx = PickEquipped(equippedTankIdxs, m_tankIdx, Pressed(ActionId.NextTank) ? 1 : -1, p => true);
			SayPicked(m_tankIdx, "tank");
		}
		else if (Pressed(ActionId.NextLight | ActionId.PrevLight))
		{
			m_lightIdx = PickEquipped(equippedAccessoryIdxs, m_lightIdx, Pressed(ActionId.NextLight) ? 1 : -1, IsLight);
			SayPicked(m_lightIdx, "light");
		}
		else if (Pressed(ActionId.NextReel | ActionId.PrevReel))
		{
			m_reelIdx = PickEquipped(equippedAccessoryIdxs, m_reelIdx, Pressed(ActionId.NextReel) ? 1 : -1, IsReel);
			SayPicked(m_reelIdx, "line reel");
		}
		else if (Pressed(ActionId.Forward | ActionId.Backward | ActionId.Ascend | ActionId.Descend))
		{
			// narcosis: one move in four first turns the diver
			if (m_playerState == 2 && m_fxPcg.Range32(4) == 0) m_pTrans.rotation = m_pTrans.rotation * Quaternion.Euler(0f, 0f, m_fxPcg.Range32(2) == 0 ? 90f : -90f);
			var p = m_pTrans.position;
			// Ascend lowers z and Descend raises it.
			MoveTo(Pressed(ActionId.Forward) ? p + Forward : Pressed(ActionId.Backward) ? p - Forward : Pressed(ActionId.Ascend) ? p - new Vector3(0f, 0f, 1f) : p + new Vector3(0f, 0f, 1f));
			// MoveTo may have killed the diver, and then no turn follows.
			if (InState(State.Game)) EndTurn();
		}
		else if (Pressed(ActionId.YawLeft | ActionId.YawRight | ActionId.PitchUp | ActionId.PitchDown | ActionId.RollLeft | ActionId.RollRight))
		{
			// the diver's own axes: up is local -z, right local x, forward local y
			var yaw = Pressed(ActionId.YawLeft) ? 90f : Pressed(ActionId.YawRight) ? -90f : 0f;
			var pitch = Pressed(ActionId.PitchDown) ? 90f : Pressed(ActionId.PitchUp) ? -90f : 0f;
			var roll = Pressed(ActionId.RollRight) ? 90f : Pressed(ActionId.RollLeft) ? -90f : 0f;
			// Multiplying on the right turns about the diver's own axes, not the world's.
			m_pTrans.rotation = m_pTrans.rotation * Quaternion.Euler(pitch, roll, yaw);
			// A turn in place always costs a turn.
			EndTurn();
		}
		else if (Pressed(ActionId.Hover | ActionId.TakeOrSearch | ActionId.ToggleBreath | ActionId.ToggleLight | ActionId.AnchorLine | ActionId.FollowLine | ActionId.CutLine))
		{
			if (Pressed(ActionId.TakeOrSearch)) TakeOrSearch();
			else if (Pressed(ActionId.ToggleBreath)) ToggleBreath();
			else if (Pressed(ActionId.ToggleLight)) ToggleLight();
			else if (Pressed(ActionId.AnchorLine)) AnchorLine();
			else if (Pressed(ActionId.FollowLine)) FollowLine();
			else if (Pressed(ActionId.CutLine)) CutLine();
			if (InState(State.Game)) EndTurn();
		}
	}

	void GameLateUpdate()
	{
		// The camera follows at a fixed offset.
		Camera.main.transform.position = m_pTrans.position + m_cameraOffset;
		// The breath's scale change completes in one second.
		m_breathT = Mathf.Min(1f, m_breathT + Time.deltaTime);
		var scale = Mathf.Lerp(m_playerSourceScale, m_playerTargetScale, m_breathT);
		m_pTrans.localScale = new Vector3(scale, scale, scale);

		// steps through the row of the breathing state, or starts it
		var next = m_sprites[m_playerAnimation[m_playerState, 0]];
		for (var i = 0; i < m_playerAnimation.GetLength(1); ++i)
		{
			// If the sprite is already in this state's row it steps on one frame; otherwise the
			// row starts at frame 0. It steps every rendered frame.
			if (m_playerSr.sprite == m_sprites[m_playerAnimation[m_playerState, i]]) next = m_nextSpriteAnimation[m_playerSr.sprite];
		}
		m_playerSr.sprite = next;
	}

	/// <summary>
	/// Everything that happens once a turn, after the diver's action.
	/// </summary>
	void EndTurn()
	{
		++m_playerTurns;
		// Breathing comes first; the tissues load only if the diver survived it, and nothing else
		// runs after a death.
		BreatheTurn();
		if (InState(State.Game)) UpdateTissues();
		if (!InState(State.Game)) return;
		UpdateSilt();
		// Lights update before UpdateView, so a light that just died draws nothing.
		UpdateLights();
		UpdateDiveLog();
		// Standing on a stock cell repeats the item's price and description each turn.
		foreach (var item in FindItemForSale(m_pTrans.position))
		{
			var pi = platonicItems[item.platonicIdx];
			Say(string.Format("{0}: ${1}. {2}", pi.name, pi.price, pi.description));
		}
		UpdateView();
		UpdateGauges();
	}

	/// <summary>
	/// Moves the diver to the cell if it can be entered; a bump stirs silt where the tile causes it.
	/// </summary>
	void MoveTo(Vector3 target)
	{
		// Every move is refused until CutLine frees the diver.
		if (m_tangled)
		{
			Say("You are tangled in the line.");
			return;
		}
		if (!InMap(target) || !Has(At(target), TileFlags.CanMove))
		{
			Say("You bump into something.");
			// Bumping a tile that causes silt stirs it.
			if (InMap(target) && Has(At(target), TileFlags.CausesSilt)) Stir(target);
			return;
		}
		// While laying, the line must reach the target or the diver stays.
		if (m_laying && !LayLine(target)) return;
		// Judged before the move changes z.
		var ascent = target.z < m_pTrans.position.z;
		m_pTrans.position = target;
		// The diver is already in the cell when the trap line catches.
		if (!m_laying && (At(target).flags & MapCell.LineTrapPresent) != 0)
		{
			m_tangled = true;
			Say("You are tangled in the line!");
		}
		// The lungs' litres don't shrink on ascent, so a breath drawn at depth bursts them: at
		// floor 4 it holds capacity × 3, above capacity × 2.5 at floor 3. A surface breath holds
		// capacity × 1 and never exceeds it; the 0.001 absorbs rounding back at the surface.
		if (ascent && m_playerState != 0 && inventory[2].totalGasL > inventory[2].gasCapacityL * Pressure + 0.001f)
		{
			Die("Your lungs burst.");
			return;
		}
		var regulatorFlags = platonicItems[inventory[m_regulatorIdx].platonicIdx].flagMask;
		// A regulator with neither bubble flag still releases bubbles on ascent.
		if (ascent && m_regulatorIdx != 0 && (regulatorFlags & (PlatonicItem.FlagProducesBubbles | PlatonicItem.FlagSomeBubbles)) == 0) Bubble();
	}

	// ---- what the diver sees ----

	/// <summary>
	/// Shows the floors around the diver: lit cells near, unlit ones distant where their tile forces it.
	/// </summary>
	void UpdateView()
	{
		var p = m_pTrans.position;
		var f = Floor;
		var forward = Forward;
		// Null while the light is off, so only the diver's own cell is lit.
		var light = m_lightOn ? platonicItems[inventory[m_lightIdx].platonicIdx] : null;
		for (var z = 0; z < MapSize; ++z)
		{
			// Only the diver's floor and its two neighbours are drawn.
			var shown = z >= f - 1 && z <= f + 1;
			var view = z < f ? Tile.ViewBelow : z == f ? Tile.ViewCoplanar : Tile.ViewAbove;
			for (var y = 0; y < MapSize; ++y)
			{
				for (var x = 0; x < MapSize; ++x)
				{
					var sr = m_mapRenderers[z, y, x];
					if (!shown)
					{
						sr.gameObject.SetActive(false);
						continue;
					}
					var cell = m_map[z, y, x];
					// A cell the diver could enter is drawn as Silt once silted.
					var tile = m_tiles[(cell.flags & MapCell.Silted) != 0 && Has(cell, TileFlags.CanMove) ? Tile.Silt : cell.tileIdx];
					// An unlit cell is hidden unless its tile forces visibility; then its distant
					// view, three slots on, is used.
					var v = IsLit(new Vector3(x, y, z), p, forward, light) ? view : (tile.flags & TileFlags.ForceVisibility) != 0 ? view + Tile.ViewDistantOffset : -1;
					sr.gameObject.SetActive(v >= 0);
					if (v < 0) continue;
					sr.sprite = m_sprites[tile.spriteIdxs[v]];
					sr.color = tile.tints[v];
				}
			}
		}

		var n = 0;
		// Line markers go on anchor and line cells of the shown floors, until the pool runs out.
		for (var z = Mathf.Max(0, f - 1); z <= f + 1 && z < MapSize; ++z)
		{
			for (var y = 0; y < MapSize; ++y)
			{
				for (var x = 0; x < MapSize && n < m_lineRenderers.Length; ++x)
				{
					if ((m_map[z, y, x].flags & (MapCell.LineAnchor | MapCell.LineAnyPresent)) == 0) continue;
					m_lineRenderers[n].transform.position = new Vector3(x, y, z);
					m_lineRenderers[n++].gameObject.SetActive(true);
				}
			}
		}
		for (; n < m_lineRenderers.Length; ++n) m_lineRenderers[n].gameObject.SetActive(false);
	}

	/// <summary>
	/// Daylight on floors 0 and 1, the diver's own cell, and what the light reaches unblocked.
	/// </summary>
	bool IsLit(Vector3 cell, Vector3 p, Vector3 forward, PlatonicItem light)
	{
		if (cell.z <= 1) return true;
		var to = cell - p;
		if (to == Vector3.zero) return true;
		// lightArc is the full cone, so a cell may lie up to half of it off the diver's heading.
		if (light == null || to.magnitude > light.lightRange || Vector3.Angle(forward, to) > light.lightArc / 2f) return false;
		// Samples four points per cell of distance between the diver and the cell, skipping the
		// two ends.
		var steps = Mathf.RoundToInt(to.magnitude * 4f);
		for (var i = 1; i < steps; ++i)
		{
			var q = Round(p + to * (i / (float) steps));
			if (q == cell || q == p) continue;
			var between = At(q);
			// Silt in between blocks the light like a wall.
			if (Has(between, TileFlags.BlocksVision) || (between.flags & MapCell.Silted) != 0) return false;
		}
		return true;
	}

	static bool IsLight(PlatonicItem item)
	{
		return IsSet(item.flagMask, PlatonicItem.FlagProvidesLight);
	}

	static bool IsReel(PlatonicItem item)
	{
		return item.lineLengthTiles > 0;
	}

	void ToggleLight()
	{
		// Direction 0 keeps the current light if still equipped, else takes the first equipped
		// light.
		m_lightIdx = PickEquipped(equippedAccessoryIdxs, m_lightIdx, 0, IsLight);
		if (m_lightIdx == 0) Say("You have no light.");
		else if (inventory[m_lightIdx].lightCurrentBattery <= 0) Say("Your light's battery is empty.");
		else m_lightOn = !m_lightOn;
	}

	/// <summary>
	/// A light on drains a turn of battery under water; at the surface every light recharges.
	/// </summary>
	void UpdateLights()
	{
		if (Floor == 0)
		{
			// At the surface every item from 1 gets its platonic battery back.
			for (var i = 1; i < numInventory; ++i) inventory[i].lightCurrentBattery = platonicItems[inventory[i].platonicIdx].lightBattery;
		}
		else if (m_lightOn)
		{
			var light = inventory[m_lightIdx];
			// Battery counts seconds, 10 per turn, so 600 lasts 60 turns under water.
			light.lightCurrentBattery = Mathf.Max(0f, light.lightCurrentBattery - TurnSeconds);
			if (light.lightCurrentBattery > 0) return;
			m_lightOn = false;
			Say("Your light died.");
		}
	}

	// ---- silt ----

	void Stir(Vector3 p)
	{
		// Strength 3 silts cells up to two steps away over three turns.
		AddSilt(Mathf.RoundToInt(p.z), Mathf.RoundToInt(p.y), Mathf.RoundToInt(p.x), 3);
	}

	void AddSilt(int floor, int row, int col, int strength)
	{
		// Reuses the preallocated SiltCell objects of the next buffer.
		var silt = m_nextSilt[m_numNextSilt++];
		silt.floor = (byte) floor;
		silt.row = (byte) row;
		silt.col = (byte) col;
		silt.strength = (byte) strength;
	}

	/// <summary>
	/// Silts the cells stirred last turn and passes weaker silt on to their six neighbours.
	/// </summary>
	void UpdateSilt()
	{
		// Swapping the buffers sends the steps added below into next turn.
		var processing = m_nextSilt;
		m_nextSilt = m_processingSilt;
		m_processingSilt = processing;
		m_numProcessingSilt = m_numNextSilt;
		m_numNextSilt = 0;
		for (var i = 0; i < m_numProcessingSilt; ++i)
		{
			var s = m_processingSilt[i];
			var cell = m_map[s.floor, s.row, s.col];
			cell.flags &= ~MapCell.WillSilt;
			// Only BecomesSilted tiles take silt, but a cell that doesn't still passes silt on.
			if (Has(cell, TileFlags.BecomesSilted)) cell.flags |= MapCell.Silted;
			// Strength 1 silts its cell and stops there.
			if (s.strength <= 1) continue;
			for (var d = 0; d < 6; ++d)
			{
				var f = s.floor + (d == 0 ? 1 : d == 1 ? -1 : 0);
				var r = s.row + (d == 2 ? 1 : d == 3 ? -1 : 0);
				var c = s.col + (d == 4 ? 1 : d == 5 ? -1 : 0);
				if (!InMap(new Vector3(c, r, f))) continue;
				var next = m_map[f, r, c];
				// Cells already silted or queued are skipped, so a cell is queued at most once.
				if (!Has(next, TileFlags.BecomesSilted) || (next.flags & MapCell.AnySilt) != 0) continue;
				next.flags |= MapCell.WillSilt;
				AddSilt(f, r, c, s.strength - 1);
			}
		}
	}

	// ---- gauges ----

	void UpdateGauges()
	{
		var lines = new List<string>();
		// Each equipped accessory adds its own lines, so two depth gauges give two depth lines.
		foreach (var idx in equippedAccessoryIdxs)
		{
			if (idx == 0) continue;
			var flags = platonicItems[inventory[idx].platonicIdx].flagMask;
			var imperial = IsSet(flags, PlatonicItem.FlagIsImperial);
			if (IsSet(flags, PlatonicItem.FlagShowsDepth)) lines.Add("Depth: " + Length(Floor * FloorMetres, imperial));
			if (IsSet(flags, PlatonicItem.FlagShowsTime))
			{
				// 13 turns into a dive are 130 seconds, shown as 02:10.
				var seconds = m_diving ? (int) ((m_playerTurns - m_diveStartTurn) * TurnSeconds) : 0;
				lines.Add(string.Format("Time: {0:00}:{1:00}", seconds / 60, seconds % 60));
			}
			if (IsSet(flags, PlatonicItem.FlagShowsDirection)) lines.Add("Heading: " + Heading());
			if (IsSet(flags, PlatonicItem.FlagShowsPressure))
			{
				var tank = CurrentTank();
				// Litres of gas over the tank's internal volume gives bar: 2400 litres in 12 gives
				// 200 bar.
				lines.Add("Tank: " + (tank == 0 ? "none" : PressureText(inventory[tank].totalGasL / platonicItems[inventory[tank].platonicIdx].internalCapacityL, imperial)));
			}
			if (IsSet(flags, PlatonicItem.FlagShowsSafety)) lines.Add("Safe depth: " + Length(SafeDepth(), imperial));
			// The lungs' oxygen share times ambient pressure.
			if (IsSet(flags, PlatonicItem.FlagShowsPPO2)) lines.Add("PPO2: " + PressureText(inventory[2].oxygenPercent * Pressure, imperial));
		}
		// Money is always the last line.
		lines.Add("$" + m_money);
		gaugeText.text = string.Join("\n", lines);
	}

	static string Length(float metres, bool imperial)
	{
		// 10 metres shows as 33ft.
		return imperial ? Mathf.RoundToInt(metres * 3.28f) + "ft" : Mathf.RoundToInt(metres) + "m";
	}

	static string PressureText(float bar, bool imperial)
	{
		// 2 bar shows as 2bar, or 29psi.
		return imperial ? (bar * 14.5f).ToString("0.#", CultureInfo.InvariantCulture) + "psi" : bar.ToString("0.##", CultureInfo.InvariantCulture) + "bar";
	}

	string Heading()
	{
		var f = Forward;
		// Up when z falls, since z grows with depth.
		return f.z < 0 ? "Up" : f.z > 0 ? "Down" : f.y > 0 ? "N" : f.y < 0 ? "S" : f.x > 0 ? "E" : "W";
	}

	// ---- items and gas ----

	/// <summary>
	/// Puts a new item of that platonic item in the inventory and returns its index, or -1 when full.
	/// </summary>
	int AddItem(int platonicIdx)
	{
		if (numInventory == inventory.Length)
		{
			Say("You can't carry any more.");
			return -1;
		}
		var pi = platonicItems[platonicIdx];
		// Gas starts empty, while battery and line start full.
		inventory[numInventory] = new Item
		{
			platonicIdx = platonicIdx,
			gasCapacityL = pi.gasCapacityL,
			lightCurrentBattery = pi.lightBattery,
			lineLengthTiles = pi.lineLengthTiles,
		};
		// Returns the new index, then counts it.
		return numInventory++;
	}

	/// <summary>
	/// Fills the item to its gas capacity with the gas's mix.
	/// </summary>
	void FillTank(int inventoryIdx, int gasIdx)
	{
		var gas = platonicItems[gasIdx];
		var item = inventory[inventoryIdx];
		// Fills to the item's gas capacity whatever the depth.
		SetGas(item, item.gasCapacityL, gas.oxygenPercent, gas.nitrogenPercent, gas.heliumPercent, gas.carbonDioxidePercent, gasIdx);
	}

	static void SetGas(Item item, float litres, float oxygen, float nitrogen, float helium, float carbonDioxide, int gasIdx)
	{
		item.platonicGasIdx = gasIdx;
		item.totalGasL = litres;
		item.oxygenPercent = oxygen;
		item.nitrogenPercent = nitrogen;
		item.heliumPercent = helium;
		item.carbonDioxidePercent = carbonDioxide;
		// Shares are fractions: 10 litres at 0.21 hold 2.1 litres of oxygen.
		item.oxygenL = litres * oxygen;
		item.nitrogenL = litres * nitrogen;
		item.heliumL = litres * helium;
		item.carbonDioxideL = litres * carbonDioxide;
	}

	/// <summary>
	/// Trades oxygen for carbon dioxide in the item, keeping its shares in step.
	/// </summary>
	static void Exchange(Item item, float litres)
	{
		// Oxygen stops at zero while carbon dioxide still grows by the full amount; the total
		// stays the same.
		item.oxygenL = Mathf.Max(0f, item.oxygenL - litres);
		item.carbonDioxideL += litres;
		item.oxygenPercent = item.oxygenL / item.totalGasL;
		item.carbonDioxidePercent = item.carbonDioxideL / item.totalGasL;
	}

	/// <summary>
	/// Steps through the equipped items that fit from the current one (0 keeps it) and returns the
	/// inventory index picked, 0 when there is none.
	/// </summary>
	int PickEquipped(int[] equipped, int current, int direction, Predicate<PlatonicItem> fits)
	{
		var found = new List<int>();
		foreach (var idx in equipped)
		{
			if (idx != 0 && fits(platonicItems[inventory[idx].platonicIdx])) found.Add(idx);
		}
		if (found.Count == 0) return 0;
		var at = found.IndexOf(current);
		// Equipped [0, 5, 0, 7] with current 7 and direction 1 gives found [5, 7], at 1, and picks
		// 5; a current that isn't equipped gives the first.
		return at < 0 ? found[0] : found[(at + direction + found.Count) % found.Count];
	}

	/// <summary>
	/// The current tank, or the first equipped one when it is no longer equipped.
	/// </summary>
	int CurrentTank()
	{
		// Also stores the pick, so a tank taken off is replaced.
		return m_tankIdx = PickEquipped(equippedTankIdxs, m_tankIdx, 0, p => true);
	}

	void SayPicked(int idx, string kind)
	{
		Say(idx == 0 ? "You have no " + kind + "." : "You pick the " + platonicItems[inventory[idx].platonicIdx].name + ".");
	}

	// ---- breathing ----

	void ToggleBreath()
	{
		var lungs = inventory[2];
		if (m_playerState == 0)
		{
			if (Floor == 0)
			{
				// A surface breath uses platonic gas 2, the gas the GasAir counter sells.
				FillTank(2, 2);
			}
			else
			{
				if (m_regulatorIdx == 0 || CurrentTank() == 0)
				{
					Say("You have nothing to breathe.");
					return;
				}
				var tank = inventory[m_tankIdx];
				// Lung capacity of 6 litres at floor 4, 3 bar, with gasUsage 1 draws 18 litres
				// from the tank.
				var draw = lungs.gasCapacityL * Pressure * platonicItems[inventory[m_regulatorIdx].platonicIdx].gasUsage;
				if (tank.totalGasL < draw)
				{
					Say("Your tank is empty.");
					return;
				}
				// The lungs take capacity × pressure litres of the tank's mix, whatever the draw
				// was.
				SetGas(lungs, lungs.gasCapacityL * Pressure, tank.oxygenPercent, tank.nitrogenPercent, tank.heliumPercent, tank.carbonDioxidePercent, tank.platonicGasIdx);
				SetGas(tank, tank.totalGasL - draw, tank.oxygenPercent, tank.nitrogenPercent, tank.heliumPercent, tank.carbonDioxidePercent, tank.platonicGasIdx);
			}
			m_playerState = 1;
			m_playerSourceScale = ExhaledScale;
			m_playerTargetScale = InhaledScale;
		}
		else
		{
			// the lungs' last mix stays for the tissues
			lungs.totalGasL = lungs.oxygenL = lungs.nitrogenL = lungs.heliumL = lungs.carbonDioxideL = 0f;
			m_playerState = 0;
			m_playerSourceScale = InhaledScale;
			m_playerTargetScale = ExhaledScale;
			var flags = platonicItems[inventory[m_regulatorIdx].platonicIdx].flagMask;
			++m_numExhales;
			// Under water an exhale bubbles without a regulator, with a bubbling one, or every
			// second exhale with a FlagSomeBubbles one.
			if (Floor > 0 && (m_regulatorIdx == 0 || IsSet(flags, PlatonicItem.FlagProducesBubbles) || (IsSet(flags, PlatonicItem.FlagSomeBubbles) && m_numExhales % 2 == 0))) Bubble();
		}
		// Restarts the scale lerp.
		m_breathT = 0f;
		fxBreathing.Play();
	}

	/// <summary>
	/// Bubbles rise to the first solid tile straight above, and stir it where it causes silt.
	/// </summary>
	void Bubble()
	{
		bubbles.Play();
		var p = m_pTrans.position;
		// Looks up from the floor above the diver.
		for (var z = Floor - 1; z >= 0; --z)
		{
			var above = new Vector3(p.x, p.y, z);
			if (Has(At(above), TileFlags.CanMove)) continue;
			if (Has(At(above), TileFlags.CausesSilt)) Stir(above);
			// The first tile the diver couldn't enter stops the bubbles, stirred or not.
			break;
		}
	}

	/// <summary>
	/// One turn of the blood (inventory 1) and the lungs (inventory 2).
	/// </summary>
	void BreatheTurn()
	{
		var blood = inventory[1];
		var lungs = inventory[2];
		if (Floor == 0)
		{
			// At the surface the blood refills and a held breath is fresh air.
			FillTank(1, 1);
			if (m_playerState != 0) FillTank(2, 2);
			// Narcosis ends at the surface.
			m_playerState = Mathf.Min(m_playerState, 1);
			return;
		}
		// Taken before this turn's exchange.
		var ppo2 = lungs.oxygenPercent * Pressure;
		// A held breath with enough oxygen feeds the blood, which stays topped up.
		if (m_playerState != 0 && ppo2 >= MinPPO2_Bar)
		{
			Exchange(lungs, OxygenUseL);
			FillTank(1, 1);
		}
		else
		{
			Exchange(blood, OxygenUseL);
			// Warns once blood carbon dioxide is 0.4 litres over the level FillTank(1, 1)
			// restores.
			if (blood.carbonDioxideL >= blood.gasCapacityL * platonicItems[1].carbonDioxidePercent + 0.4f) Say("You need to breathe!");
			if (blood.oxygenL <= 0f)
			{
				Die("You blacked out.");
				return;
			}
		}
		// Seizure and narcosis need a held breath.
		if (m_playerState == 0) return;
		// With a 0.21 oxygen share, floor 14 gives 8 bar and 1.68 bar PPO2, floor 13 only 1.575.
		if (ppo2 > MaxPPO2_Bar && m_fxPcg.Range32(10) == 0)
		{
			Die("An oxygen seizure.");
			return;
		}
		// With a 0.79 nitrogen share, floor 9 gives 5.5 × 0.79 = 4.35 bar and narcosis, floor 8
		// only 3.95.
		m_playerState = lungs.nitrogenPercent * Pressure >= NarcoticNitrogen_Bar ? 2 : 1;
	}

	// ---- decompression ----

	/// <summary>
	/// Loads the nitrogen and helium compartments from the lungs' mix for one turn.
	/// </summary>
	void UpdateTissues()
	{
		var inspired = Pressure - WaterVapour_Bar;
		var minutes = TurnSeconds / 60f;
		for (var i = 0; i < m_tissueNitrogen.Length; ++i)
		{
			// Each compartment closes part of the gap to the inspired pressure: with a 5-minute
			// half time, 1 - 2^(-1/30), about 2.3 percent per turn.
			m_tissueNitrogen[i] += (inspired * inventory[2].nitrogenPercent - m_tissueNitrogen[i]) * (1f - Mathf.Pow(2f, -minutes / m_tissueTable[Tissue.Nitrogen, i].halfTime));
			m_tissueHelium[i] += (inspired * inventory[2].heliumPercent - m_tissueHelium[i]) * (1f - Mathf.Pow(2f, -minutes / m_tissueTable[Tissue.Helium, i].halfTime));
		}
		// Rising above the tolerated pressure kills, checked every turn.
		if (Pressure < ToleratedPressure()) Die("Decompression sickness.");
	}

	/// <summary>
	/// The lowest ambient pressure that every compartment tolerates.
	/// </summary>
	float ToleratedPressure()
	{
		var highest = 0f;
		for (var i = 0; i < m_tissueNitrogen.Length; ++i)
		{
			var pN = m_tissueNitrogen[i];
			var pHe = m_tissueHelium[i];
			var p = pN + pHe;
			if (p <= 0f) continue;
			var n = m_tissueTable[Tissue.Nitrogen, i];
			var he = m_tissueTable[Tissue.Helium, i];
			// a and b are the two gases' coefficients weighted by their partial pressures.
			var a = (n.a * pN + he.a * pHe) / p;
			var b = (n.b * pN + he.b * pHe) / p;
			// The Bühlmann tolerated ambient pressure, (p - a) × b; the most loaded compartment
			// sets it.
			highest = Mathf.Max(highest, (p - a) * b);
		}
		// 0 when every compartment is empty, as after a night's sleep.
		return highest;
	}

	float SafeDepth()
	{
		// Metres at 10 per bar over one bar, rounded up: 1.62 bar gives 7 metres.
		return Mathf.Max(0f, Mathf.Ceil((ToleratedPressure() - 1f) * 10f));
	}

	// ---- taking, buying and talking ----

	IEnumerable<ItemForSale> FindItemForSale(Vector3 p)
	{
		// Only surface stock tiles, Tank to Accessory without Ceiling: 8, 10, 11, 12. A bought
		// item's cell turns to air and stops matching.
		if (Floor != 0 || At(p).tileIdx < Tile.Tank || At(p).tileIdx > Tile.Accessory || At(p).tileIdx == Tile.Ceiling) yield break;
		foreach (var store in new [] { m_scubaItems, m_freedivingItems })
		{
			foreach (var item in store) if (item.col == Mathf.RoundToInt(p.x) && item.row == Mathf.RoundToInt(p.y)) yield return item;
		}
	}

	void TakeOrSearch()
	{
		var p = m_pTrans.position;
		var cell = At(p);
		// The first item on the cell decides and ends the search.
		foreach (var item in FindItemForSale(p))
		{
			var pi = platonicItems[item.platonicIdx];
			if (m_money < pi.price)
			{
				Say(string.Format("The {0} costs ${1}.", pi.name, pi.price));
			}
			else if (AddItem(item.platonicIdx) > 0)
			{
				m_money -= pi.price;
				// Turning the cell to air takes the item off sale until the next Stock.
				cell.tileIdx = Tile.Air;
				Say("You bought the " + pi.name + ".");
			}
			return;
		}
		if (cell.tileIdx >= Tile.GasAir && cell.tileIdx <= Tile.GasOxygen)
		{
			// GasAir to GasOxygen, 13 to 16, map to platonic items 2 to 5.
			var gas = platonicItems[cell.tileIdx - Tile.GasAir + 2];
			if (CurrentTank() == 0) Say("You have no tank to fill.");
			else if (m_money < gas.price) Say(string.Format("{0} costs ${1}.", gas.name, gas.price));
			else
			{
				m_money -= gas.price;
				FillTank(m_tankIdx, gas.platonicIdx);
				Say("Your tank is filled with " + gas.name + ".");
			}
			return;
		}
		if (cell.tileIdx >= Tile.RelicBone && cell.tileIdx <= Tile.RelicAmulet)
		{
			var amulet = cell.tileIdx == Tile.RelicAmulet;
			if (amulet) m_hasAmulet = true;
			else m_relicWorth += (int) (20 * Floor * FloorMetres);
			cell.tileIdx = Tile.Water;
			Say(amulet ? "You take the amulet!" : "You take the relic.");
			return;
		}
		if (cell.tileIdx == Tile.Body && m_carriedBody < 0)
		{
			// Finds which body lies in this cell.
			m_carriedBody = Array.FindIndex(m_bodies, b => b.isPresent && new Vector3(b.col, b.row, b.floor) == p);
			cell.tileIdx = Tile.Water;
			Say("You carry the body.");
			return;
		}
		if (cell.tileIdx == Tile.Bed)
		{
			Sleep();
			return;
		}
		if (cell.tileIdx == Tile.Desk)
		{
			ShowDiveLog();
			return;
		}
		// With nothing underfoot the action speaks to the cell ahead.
		Talk(p + Forward);
	}

	/// <summary>
	/// Speaks to the one on the cell ahead: a quote, or a trade of relics, a body or the amulet.
	/// </summary>
	void Talk(Vector3 ahead)
	{
		// Beyond the map edge there is no one.
		var npc = InMap(ahead) ? At(ahead).tileIdx : Tile.None;
		var scientist = npc == Tile.NpcScientist;
		var thug = npc == Tile.NpcThug;
		// The amulet comes before bodies and relics, so carrying it always wins.
		if ((scientist || thug) && m_hasAmulet)
		{
			ChangeState(State.GameWon);
		}
		else if ((npc == Tile.NpcDoctor || thug) && m_carriedBody >= 0)
		{
			Say(Pick(thug ? m_thugBodyQuotes : m_doctorAcceptingBodyQuotes));
			m_bodies[m_carriedBody].isPresent = false;
			m_carriedBody = -1;
			// With every grave taken the body still goes, but no grave appears.
			var grave = Array.FindIndex(m_graves, g => !g.isPresent);
			if (grave >= 0)
			{
				m_graves[grave].isPresent = true;
				m_map[0, 29, 2 + 2 * grave].tileIdx = Tile.Grave;
			}
			// Saved at once, apart from the game save.
			SaveBodies();
		}
		else if ((scientist || thug) && m_relicWorth > 0)
		{
			m_money += m_relicWorth;
			// The quote is a format with the relic worth as {0}.
			Say(string.Format(Pick(thug ? m_thugBuyingQuotes : m_scientistBuyingQuotes), m_relicWorth));
			m_relicWorth = 0;
		}
		else
		{
			var quotes = npc == Tile.NpcScuba ? m_scubaQuotes : npc == Tile.NpcFreeDiving ? m_freediverQuotes : npc == Tile.NpcInnkeeper ? m_innkeeperQuotes
				: scientist ? m_scientistQuotes : npc == Tile.NpcDoctor ? m_doctorQuotes : npc == Tile.NpcDeveloper ? m_developerQuotes : thug ? m_thugQuotes : null;
			Say(quotes == null ? "There is nothing here." : Pick(quotes));
		}
	}

	// ---- bed, desk and dive log ----

	void Sleep()
	{
		if (m_money < SleepPrice)
		{
			Say("A night costs $" + SleepPrice + ".");
			return;
		}
		m_money -= SleepPrice;
		++m_day;
		// Empty tissues make the tolerated pressure 0.
		Array.Clear(m_tissueNitrogen, 0, m_tissueNitrogen.Length);
		Array.Clear(m_tissueHelium, 0, m_tissueHelium.Length);
		// All silt settles overnight.
		foreach (var cell in m_map) cell.flags &= ~MapCell.AnySilt;
		m_numNextSilt = 0;
		// The stock is redrawn, but the caves stay as they are until the next load.
		Stock();
		Say("You sleep. Day " + m_day + " begins.");
	}

	/// <summary>
	/// A dive starts when the diver leaves floor 0 and is logged on the return.
	/// </summary>
	void UpdateDiveLog()
	{
		if (!m_diving && Floor > 0)
		{
			m_diving = true;
			// the turn that left the surface counts
			m_diveStartTurn = m_playerTurns - 1;
			m_diveDepth = 0;
		}
		if (!m_diving) return;
		m_diveDepth = Mathf.Max(m_diveDepth, (int) (Floor * FloorMetres));
		if (Floor > 0) return;
		// m_log is a ring, so log 9 in a ring of 8 lands in slot 1.
		var log = m_log[m_numLogs++ % m_log.Length];
		log.day = m_day;
		log.depth = m_diveDepth;
		// Leaving at turn 11 stores start 10; surfacing at turn 25 logs 15 turns.
		log.turns = m_playerTurns - m_diveStartTurn;
		m_diving = false;
	}

	void ShowDiveLog()
	{
		if (m_numLogs == 0) Say("You haven't logged a dive yet.");
		// Newest first, five at most.
		for (var i = m_numLogs - 1; i >= 0 && i >= m_numLogs - 5; --i)
		{
			var log = m_log[i % m_log.Length];
			Say(string.Format("Day {0}: {1}m, {2} turns", log.day, log.depth, log.turns));
		}
	}

	// ---- lines ----

	void AnchorLine()
	{
		var p = m_pTrans.position;
		if (m_laying)
		{
			// a line that is not taut can trap a diver
			var slack = m_numLine > Vector3.Distance(currentLine[0], currentLine[m_numLine - 1]) + 1f;
			for (var i = 1; i < m_numLine; ++i)
			{
				// Index 0 is the anchor cell and keeps only its anchor flag.
				At(currentLine[i]).flags = (At(currentLine[i]).flags & ~MapCell.LineTemporary) | (slack ? MapCell.LineTrapPresent : MapCell.LinePresent);
			}
			m_laying = false;
			Say(slack ? "You tie off the line, but it is slack." : "You tie off the line.");
			return;
		}
		m_reelIdx = PickEquipped(equippedAccessoryIdxs, m_reelIdx, 0, IsReel);
		var below = p + new Vector3(0f, 0f, 1f);
		if (m_reelIdx == 0) Say("You have no line reel.");
		else if (!InMap(below) || Has(At(below), TileFlags.CanMove)) Say("You can only anchor to a solid surface below you.");
		else
		{
			At(p).flags |= MapCell.LineAnchor;
			currentLine[0] = p;
			m_numLine = 1;
			m_laying = true;
			Say("You anchor the line.");
		}
	}

	/// <summary>
	/// Lays line into a new cell, or reels it in when going back; false when the reel is out.
	/// </summary>
	bool LayLine(Vector3 target)
	{
		var reel = inventory[m_reelIdx];
		// Stepping back onto the second-to-last cell reels the last one in and gives its tile back
		// to the reel.
		if (m_numLine > 1 && currentLine[m_numLine - 2] == target)
		{
			At(currentLine[--m_numLine]).flags &= ~MapCell.LineTemporary;
			++reel.lineLengthTiles;
			return true;
		}
		// Stops when the reel is empty or currentLine is full.
		if (reel.lineLengthTiles == 0 || m_numLine == currentLine.Length)
		{
			Say("Your reel is out of line.");
			return false;
		}
		At(target).flags |= MapCell.LineTemporary;
		currentLine[m_numLine++] = target;
		--reel.lineLengthTiles;
		return true;
	}

	void FollowLine()
	{
		// Moves back one cell along the line, which LayLine reels in.
		if (m_laying && m_numLine > 1) MoveTo(currentLine[m_numLine - 2]);
		else Say("You have no line to follow.");
	}

	void CutLine()
	{
		// A current of 0 makes PickEquipped return the first equipped cutting item.
		if (PickEquipped(equippedAccessoryIdxs, 0, 0, pi => IsSet(pi.flagMask, PlatonicItem.FlagCuts)) == 0)
		{
			Say("You need a knife.");
			return;
		}
		// Only the diver's cell loses its line flags.
		At(m_pTrans.position).flags &= ~(MapCell.LineAnchor | MapCell.LineAnyPresent);
		m_tangled = false;
		Say("You cut the line.");
	}

	// ---- equipment screens ----

	ref int EquippedSlot(int slot)
	{
		// Returns a reference, so callers can read or assign the slot.
		if (slot == 0) return ref m_harnessIdx;
		if (slot == 1) return ref m_regulatorIdx;
		if (slot < SlotAccessories) return ref equippedTankIdxs[slot - SlotTanks];
		return ref equippedAccessoryIdxs[slot - SlotAccessories];
	}

	int SlotType(int slot)
	{
		return slot == 0 ? PlatonicItem.TypeHarness : slot == 1 ? PlatonicItem.TypeRegulator : slot < SlotAccessories ? PlatonicItem.TypeTank : PlatonicItem.TypeAccessory;
	}

	/// <summary>
	/// Tank slots past the regulator's maxTanks and accessory slots past the harness's
	/// maxAccessories are hidden.
	/// </summary>
	bool IsHiddenSlot(int slot)
	{
		// A regulator with maxTanks 2 shows slots 2 and 3 and hides 4 to 9.
		if (slot >= SlotTanks && slot < SlotAccessories) return slot - SlotTanks >= platonicItems[inventory[m_regulatorIdx].platonicIdx].maxTanks;
		if (slot >= SlotAccessories && slot < SlotCancel) return slot - SlotAccessories >= platonicItems[inventory[m_harnessIdx].platonicIdx].maxAccessories;
		return false;
	}

	ItemGui SlotGui(int slot)
	{
		return slot == 0 ? equipmentHarness : slot == 1 ? equipmentRegulator : slot < SlotAccessories ? equipmentTanks[slot - SlotTanks] : equipmentAccessories[slot - SlotAccessories];
	}

	void ShowItem(ItemGui gui, int idx)
	{
		var item = inventory[idx];
		gui.itemLabel.text = platonicItems[item.platonicIdx].name;
		var capacity = platonicItems[item.platonicIdx].internalCapacityL;
		var tank = idx != 0 && capacity > 0;
		// The gas label is always in bar.
		gui.gasLabel.text = tank ? platonicItems[item.platonicGasIdx].name + " " + PressureText(item.totalGasL / capacity, false) : string.Empty;
		// The bar shows how full the item is against its gas capacity.
		gui.gasAmount = tank ? item.totalGasL / item.gasCapacityL : 0f;
	}

	/// <summary>
	/// The cursor routine of both screens: Forward and Backward step, TakeOrSearch picks.
	/// </summary>
	void Navigate(RectTransform[] navigation, ref int cursor, SelectNextSlotDelegate selectNext, SelectSlotDelegate selectSlot)
	{
		// Forward moves up the list.
		if (Pressed(ActionId.Forward)) cursor = selectNext(-1);
		else if (Pressed(ActionId.Backward)) cursor = selectNext(1);
		else if (!Pressed(ActionId.TakeOrSearch)) return;
		uiFx.Play();
		m_equipmentCursorImage.transform.position = navigation[cursor].position;
		// Picking also moves the cursor image first.
		if (Pressed(ActionId.TakeOrSearch)) selectSlot(cursor);
	}

	static int NextActiveSlot(RectTransform[] navigation, int cursor, int direction)
	{
		// Skips hidden entries, so at least one must be active.
		do cursor = (cursor + direction + navigation.Length) % navigation.Length;
		while (!navigation[cursor].gameObject.activeSelf);
		return cursor;
	}

	void EquipOnEnter()
	{
		equipPanel.SetActive(true);
		equipmentCursor.SetActive(true);
		for (var slot = 0; slot < SlotCancel; ++slot)
		{
			SlotGui(slot).gameObject.SetActive(!IsHiddenSlot(slot));
			ShowItem(SlotGui(slot), EquippedSlot(slot));
		}
		// A cursor left on a slot now hidden goes back to the harness.
		if (IsHiddenSlot(m_equipCursor)) m_equipCursor = 0;
		m_equipmentCursorImage.transform.position = m_equipmentNavigation[m_equipCursor].position;
	}

	void EquipOnExit()
	{
		equipPanel.SetActive(false);
		equipmentCursor.SetActive(false);
	}

	void EquipUpdate()
	{
		if (Pressed(ActionId.ShowEquipment)) ChangeState(State.Game);
		else Navigate(m_equipmentNavigation, ref m_equipCursor, d => NextActiveSlot(m_equipmentNavigation, m_equipCursor, d), PickEquipmentSlot);
	}

	void PickEquipmentSlot(int slot)
	{
		if (slot == SlotCancel) ChangeState(State.Game);
		else if (Floor > 0) Say("You can only change your equipment on the surface.");
		else
		{
			m_equipSlot = slot;
			ChangeState(State.Select);
		}
	}

	/// <summary>
	/// Lists Nothing and the unequipped, not hidden items of the picked slot's type.
	/// </summary>
	void SelectOnEnter()
	{
		selectPanel.SetActive(true);
		equipmentCursor.SetActive(true);
		var n = 0;
		// Row 0 offers nothing, which empties the slot.
		m_slotToInventoryIdx[n++] = 0;
		for (var i = 1; i < numInventory && n < m_slotToInventoryIdx.Length; ++i)
		{
			var pi = platonicItems[inventory[i].platonicIdx];
			// Only items of the slot's type, not hidden and not already equipped.
			if (IsSet(pi.typeMask, SlotType(m_equipSlot)) && !IsSet(pi.flagMask, PlatonicItem.FlagHidden) && !IsSet(inventory[i].flags, Item.FlagEquipped)) m_slotToInventoryIdx[n++] = i;
		}
		for (var s = 0; s < equipmentSlots.Length; ++s)
		{
			equipmentSlots[s].gameObject.SetActive(s < n);
			if (s < n) ShowItem(equipmentSlots[s], m_slotToInventoryIdx[s]);
		}
		m_selectCursor = 0;
		m_equipmentCursorImage.transform.position = m_selectionNavigation[0].position;
	}

	void SelectOnExit()
	{
		selectPanel.SetActive(false);
		equipmentCursor.SetActive(false);
	}

	void SelectUpdate()
	{
		Navigate(m_selectionNavigation, ref m_selectCursor, d => NextActiveSlot(m_selectionNavigation, m_selectCursor, d), PickSelection);
	}

	/// <summary>
	/// Equips the picked item in the slot; a smaller harness or regulator unequips what no longer fits.
	/// </summary>
	void PickSelection(int slot)
	{
		// The last row is Cancel and changes nothing.
		if (slot < m_selectionNavigation.Length - 1)
		{
			ref var equipped = ref EquippedSlot(m_equipSlot);
			inventory[equipped].flags &= ~Item.FlagEquipped;
			equipped = m_slotToInventoryIdx[slot];
			if (equipped != 0) inventory[equipped].flags |= Item.FlagEquipped;
			// the light in hand may be the one taken off
			m_lightOn = false;
			// A regulator whose maxTanks falls from 3 to 1 hides slots 3 and 4, and their tanks
			// come off.
			for (var s = SlotTanks; s < SlotCancel; ++s)
			{
				if (!IsHiddenSlot(s)) continue;
				ref var lost = ref EquippedSlot(s);
				inventory[lost].flags &= ~Item.FlagEquipped;
				lost = 0;
			}
		}
		ChangeState(State.Equip);
	}

	// ---- game over and game won ----

	void Die(string cause)
	{
		m_deathCause = cause;
		Probe.Log("Death: {0}", cause);
		var body = Array.FindIndex(m_bodies, b => !b.isPresent);
		// A body stays only under water and only while a body slot is free.
		if (Floor > 0 && body >= 0)
		{
			m_bodies[body].isPresent = true;
			m_bodies[body].floor = Floor;
			m_bodies[body].row = Mathf.RoundToInt(m_pTrans.position.y);
			m_bodies[body].col = Mathf.RoundToInt(m_pTrans.position.x);
			SaveBodies();
		}
		ChangeState(State.GameOver);
	}

	void GameOverOnEnter()
	{
		gameOverPanel.SetActive(true);
		gameOverText.text = m_deathCause;
		// Dying deletes the save, while the bodies and graves stay.
		DeleteSave();
	}

	void GameOverOnExit()
	{
		gameOverPanel.SetActive(false);
	}

	void GameOverUpdate()
	{
		// Reloads scene 1 for a new game.
		if (Pressed(ActionId.TakeOrSearch)) Application.LoadLevel(1);
	}

	void GameWonOnEnter()
	{
		gameWonPanel.SetActive(true);
		DeleteSave();
	}

	void GameWonOnExit()
	{
		gameWonPanel.SetActive(false);
	}

	void GameWonUpdate()
	{
		// Same key and same restart as after a death.
		GameOverUpdate();
	}

	// ---- bodies and the save ----

	void LoadBodies()
	{
		ReadBodies(m_bodies, "Bodies");
		ReadBodies(m_graves, "Graves");
	}

	static void ReadBodies(Body[] bodies, string key)
	{
		// Entries "floor,row,col" joined by ';': "3,10,12;;5,8,8" fills slots 0 and 2.
		var saved = PlayerPrefs.GetString(key, string.Empty).Split(';');
		for (var i = 0; i < bodies.Length && i < saved.Length; ++i)
		{
			var cell = saved[i].Split(',');
			// An empty entry leaves that slot as it was.
			if (cell.Length < 3) continue;
			bodies[i].isPresent = true;
			bodies[i].floor = int.Parse(cell[0]);
			bodies[i].row = int.Parse(cell[1]);
			bodies[i].col = int.Parse(cell[2]);
		}
	}

	void SaveBodies()
	{
		// Absent bodies write an empty entry, so each keeps its index.
		Converter<Body, string> write = b => b.isPresent ? b.floor + "," + b.row + "," + b.col : string.Empty;
		PlayerPrefs.SetString("Bodies", string.Join(";", Array.ConvertAll(m_bodies, write)));
		PlayerPrefs.SetString("Graves", string.Join(";", Array.ConvertAll(m_graves, write)));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The public instance fields of Item, written and read in this one order.
	/// </summary>
	static readonly FieldInfo[] ItemFields = typeof(Item).GetFields(BindingFlags.Instance | BindingFlags.Public);

	/// <summary>
	/// Keeps the money, day, inventory and equipment; the map is new at every load.
	/// </summary>
	void SaveGame()
	{
		PlayerPrefs.SetInt("Money", m_money);
		PlayerPrefs.SetInt("Day", m_day);
		var items = new List<string>();
		// Saved from index 1; index 0 is never written.
		for (var i = 1; i < numInventory; ++i)
		{
			var item = inventory[i];
			// One item's field values are joined by spaces; items are joined by ';'.
			items.Add(string.Join(" ", Array.ConvertAll(ItemFields, f => Convert.ToString(f.GetValue(item), CultureInfo.InvariantCulture))));
		}
		PlayerPrefs.SetString("Inventory", string.Join(";", items));
		var equipment = new int[SlotCancel];
		for (var s = 0; s < SlotCancel; ++s) equipment[s] = EquippedSlot(s);
		// All 18 equipment slots as inventory indexes.
		PlayerPrefs.SetString("Equipment", string.Join(",", equipment));
		PlayerPrefs.Save();
	}

	void LoadGame()
	{
		if (!PlayerPrefs.HasKey("Money")) return;
		m_money = PlayerPrefs.GetInt("Money");
		m_day = PlayerPrefs.GetInt("Day");
		// Index 0 stays, and saved items refill from 1.
		numInventory = 1;
		foreach (var saved in PlayerPrefs.GetString("Inventory").Split(';'))
		{
			var values = saved.Split(' ');
			var item = inventory[numInventory++] = new Item();
			for (var f = 0; f < ItemFields.Length; ++f)
			{
				ItemFields[f].SetValue(item, Convert.ChangeType(values[f], ItemFields[f].FieldType, CultureInfo.InvariantCulture));
			}
		}
		var equipment = PlayerPrefs.GetString("Equipment").Split(',');
		// Assigns through the slot references.
		for (var s = 0; s < SlotCancel; ++s) EquippedSlot(s) = int.Parse(equipment[s]);
	}

	void DeleteSave()
	{
		// Bodies, graves and settings are left.
		PlayerPrefs.DeleteKey("Money");
		PlayerPrefs.DeleteKey("Day");
		PlayerPrefs.DeleteKey("Inventory");
		PlayerPrefs.DeleteKey("Equipment");
		PlayerPrefs.Save();
	}
}
