// The host's part, standing in for the Unity editor's scenes: it builds scene 0 (Loader and Probe)
// and scene 1 (the game and its interface) in code, as the inspector would fill them.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// Sizes every sprite set and the character table; BuildSpriteChars writes at each listed
	/// index, so a listed index of SpriteCount or more would throw when the static fields are first
	/// set.
	/// </summary>
	public const int SpriteCount = 71;

	/// <summary>One character per sprite index for the text view; the art itself is blank.</summary>
	static readonly string SpriteChars = BuildSpriteChars();

	/// <summary>
	/// Set only by BuildGame: they stay null until scene 1 is built, and after a rebuild they point
	/// at the new scene's objects.
	/// </summary>
	public static Game game;
	public static GameObject player;
	public static GameObject cursor;
	/// <summary>
	/// Each Label adds its Text here in creation order, which is the order Host.Print prints in;
	/// slots holds every slot plus the Cancel button for the cursor lookup.
	/// </summary>
	public static readonly List<Text> texts = new List<Text>();
	public static readonly List<GameObject> slots = new List<GameObject>();

	static string BuildSpriteChars()
	{
		var chars = new string('?', SpriteCount).ToCharArray();
		var known = "0  1# 2~ 3# 4\" 5. 6: 7@ 8@ 9@ 10@ 11@ 12@ 14T 15% 16_ 18^ 19R 20H 21A 24a 25n 26x 27o 32F 34I 36S 41N " +
			"43r 44r 45r 46r 47r 48* 49P 51D 53l 56+ 57/ 58d 59: 60b 61t 62, 63: 65B 66! 67f 68V 70G";
		// Each entry is an index followed by one character, split on spaces. Index 0's character
		// is itself a space, so its entry becomes "0_" to survive the split and is mapped back to
		// ' ' below. For "14T", 'T' goes to index 14.
		foreach (var entry in known.Replace("0  ", "0_ ").Split(' '))
		{
			var at = int.Parse(entry.Substring(0, entry.Length - 1));
			chars[at] = entry == "0_" ? ' ' : entry[entry.Length - 1];
		}
		return new string(chars);
	}

	public static void Register()
	{
		// Builders are only stored here; SceneManager.Load would find no builder for an index that
		// was never registered.
		SceneManager.Register(0, BuildLoader);
		SceneManager.Register(1, BuildGame);
	}

	static void BuildLoader()
	{
		// The reference is dropped, but the constructor registers the object with SceneManager,
		// and both scripts wake once the builder returns.
		new GameObject("Loader", typeof(Loader), typeof(Probe));
	}

	static GameObject Ui(string name, Transform parent, params Type[] types)
	{
		// RectTransform goes first because the GameObject constructor looks for it to choose its
		// transform and adds every other type as a component.
		var types2 = new List<Type> { typeof(RectTransform) };
		types2.AddRange(types);
		var go = new GameObject(name, types2.ToArray());
		go.transform.parent = parent;
		return go;
	}

	static Text Label(string name, Transform parent, string text = "")
	{
		// Setting text, even to the empty default, raises the version counter that Host compares
		// between frames.
		var t = Ui(name, parent, typeof(Text)).GetComponent<Text>();
		t.text = text;
		texts.Add(t);
		return t;
	}

	static GameObject Panel(string name, Transform parent)
	{
		// Panels start inactive, so their labels stay out of Host.Print until the game activates
		// the panel.
		var panel = Ui(name, parent);
		panel.SetActive(false);
		return panel;
	}

	static ItemGui Slot(string name, Transform parent, Vector3 position)
	{
		var go = Ui(name, parent, typeof(Button), typeof(ItemGui));
		go.transform.position = position;
		var gui = go.GetComponent<ItemGui>();
		gui.itemLabel = Label(name, go.transform);
		gui.gasLabel = Label(name + " gas", go.transform);
		gui.gasFill = Ui("Fill", go.transform, typeof(Scrollbar)).GetComponent<Scrollbar>();
		gui.gasColor = Ui("Colour", go.transform, typeof(Image)).GetComponent<Image>();
		slots.Add(go);
		return gui;
	}

	static Sprite[] SpriteSet(string setName)
	{
		var set = new Sprite[SpriteCount];
		// Each name ends with the character for its index, the last character that FloorView reads
		// to draw a cell.
		for (var i = 0; i < set.Length; ++i) set[i] = new Sprite(setName + " " + i + " " + SpriteChars[i]);
		return set;
	}

	static void BuildGame()
	{
		// BuildGame runs every time scene 1 loads; without this, Host would keep printing labels
		// and matching slots of the destroyed scene.
		texts.Clear();
		slots.Clear();
		new GameObject("Main Camera", typeof(Camera));
		// Templates stay inactive; the stub's Instantiate builds each clone on a new GameObject,
		// so clones start active anyway.
		var tilePrefab = new GameObject("Tile", typeof(SpriteRenderer));
		tilePrefab.SetActive(false);
		var linePrefab = new GameObject("Line", typeof(SpriteRenderer));
		linePrefab.SetActive(false);
		var canvas = Ui("Canvas", null).transform;

		player = new GameObject("Player", typeof(SpriteRenderer), typeof(Game));
		var g = game = player.GetComponent<Game>();
		g.tilePrefab = tilePrefab;
		g.linePrefab = linePrefab;
		g.fxBreathing = new GameObject("Breathing", typeof(AudioSource)).GetComponent<AudioSource>();
		g.bgmAmbient = new GameObject("Ambient", typeof(AudioSource)).GetComponent<AudioSource>();
		g.uiFx = new GameObject("UI sound", typeof(AudioSource)).GetComponent<AudioSource>();
		g.bubbles = new GameObject("Bubbles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		g.graphicSprites = SpriteSet("graphics");
		g.kanjiSprites = SpriteSet("kanji");
		g.asciiSprites = SpriteSet("ascii");
		g.hangulSprites = SpriteSet("hangul");
		g.gameWonCreditsSource = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Credits.txt")));

		g.titlePanel = Panel("Title", canvas);
		Label("Title", g.titlePanel.transform, "Cave diving. Space: start the day. Escape: options. BackQuote: controls.");
		g.optionsPanel = Panel("Options", canvas);
		g.optionsText = Label("Options", g.optionsPanel.transform);
		g.optionsReturnText = Label("Options return", g.optionsPanel.transform);
		g.controlsPanel = Panel("Controls", canvas);
		g.controlsText = Label("Controls", g.controlsPanel.transform);
		g.kanjiHelpPanel = Panel("Kanji help", canvas);
		Label("Kanji help", g.kanjiHelpPanel.transform, "Kanji help: each tile's sign stands for what lies there.");
		g.gamePanel = Panel("Game", canvas);
		g.gaugeText = Label("Gauges", g.gamePanel.transform);
		g.messageText = Label("Message", canvas);
		g.gameOverPanel = Panel("Game over", canvas);
		Label("Game over", g.gameOverPanel.transform, "Game over. Space: a new game.");
		g.gameOverText = Label("Cause", g.gameOverPanel.transform);
		g.gameWonPanel = Panel("Game won", canvas);
		g.gameWonCredits = Label("Credits", g.gameWonPanel.transform);

		var screens = Ui("Equipment screens", canvas).transform;
		g.equipPanel = Panel("Equipment", screens);
		g.equipmentHarness = Slot("Harness", g.equipPanel.transform, new Vector3(0f, 0f, 0f));
		g.equipmentRegulator = Slot("Regulator", g.equipPanel.transform, new Vector3(0f, -1f, 0f));
		// Slots sit at distinct positions, because Host names the cursor from the first active
		// slot at its position: harness at y 0, regulator at y -1, tank i+1 at y -2-i, accessory
		// i+1 at y -10-i (accessory 8 at -17), choices at x 10, and Cancel at y -20.
		g.equipmentTanks = new ItemGui[8];
		g.equipmentAccessories = new ItemGui[8];
		for (var i = 0; i < 8; ++i)
		{
			g.equipmentTanks[i] = Slot("Tank " + (i + 1), g.equipPanel.transform, new Vector3(0f, -2f - i, 0f));
			g.equipmentAccessories[i] = Slot("Accessory " + (i + 1), g.equipPanel.transform, new Vector3(0f, -10f - i, 0f));
		}
		g.selectPanel = Panel("Select", screens);
		g.equipmentSlots = new ItemGui[16];
		for (var i = 0; i < 16; ++i) g.equipmentSlots[i] = Slot("Choice " + (i + 1), g.selectPanel.transform, new Vector3(10f, -i, 0f));
		var cancel = Ui("Cancel", screens, typeof(Button));
		cancel.transform.position = new Vector3(0f, -20f, 0f);
		// Cancel has no ItemGui, so the cursor line shows its object name.
		slots.Add(cancel);
		g.equipmentCancel = cancel.GetComponent<Button>();
		// The game moves this object, and Host reads it; it starts hidden, so no cursor line
		// prints until the game shows it.
		cursor = g.equipmentCursor = Ui("Cursor", canvas, typeof(Image));
		cursor.SetActive(false);
	}
}
