// The host's part: runs the engine stand-in's frames from typed keys and prints what the screen
// holds: each visible text that changed, or was cleared and set again, since the last frame.
// No game rule lives here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Host
{
	const int ViewRadius = 7;
	readonly Dictionary<UnityEngine.UI.Text, (int version, string text)> m_shown = new Dictionary<UnityEngine.UI.Text, (int, string)>();
	string m_view = string.Empty;
	string m_cursor = string.Empty;

	/// <summary>Loads scene 0 and runs frames until the game waits for a key.</summary>
	public static Host Start(string dataPath, out string printed)
	{
		Application.persistentDataPath = dataPath;
		System.IO.Directory.CreateDirectory(dataPath);
		Scenes.Register();
		SceneManager.Reset();
		SceneManager.Load(0);
		var host = new Host();
		printed = host.Frame(string.Empty) + host.Frame(string.Empty);
		return host;
	}

	/// <summary>Frames of key names separated by spaces; keys of one frame are joined by '+'.</summary>
	public string Type(string frames)
	{
		var printed = new StringBuilder();
		// every key name is read before the first frame runs, so a line with an unknown one runs none; a
		// number is no key name, though Enum.Parse would take it for the key of that value
		foreach (var key in frames.Split(' ', '+')) if (key.Length > 0 && !Enum.GetNames<KeyCode>().Contains(key.Trim(), StringComparer.OrdinalIgnoreCase)) throw new ArgumentException(key.Trim());
		foreach (var frame in frames.Split(' ', StringSplitOptions.RemoveEmptyEntries)) printed.Append(Frame(frame));
		return printed.ToString();
	}

	public string Frame(string keys)
	{
		var codes = keys.Split('+', StringSplitOptions.RemoveEmptyEntries).Select(k => Enum.Parse<KeyCode>(k.Trim(), true));
		Input.SetKeys(codes);
		SceneManager.Frame();
		Input.SetKeys(new KeyCode[0]);
		return Print();
	}

	public void Quit()
	{
		SceneManager.Quit();
	}

	string Print()
	{
		var printed = new StringBuilder();
		foreach (var text in Scenes.texts)
		{
			var visible = text.gameObject.activeInHierarchy && text.text.Length > 0;
			// a text that changed, or that was cleared and set again, as a repeated message is
			(int version, string text) shown;
			if (visible && (!m_shown.TryGetValue(text, out shown) || shown.text != text.text || text.version - shown.version > 1)) printed.AppendLine("[" + text.gameObject.name + "] " + text.text);
			if (visible) m_shown[text] = (text.version, text.text);
			else m_shown.Remove(text);
		}

		var cursor = string.Empty;
		if (Scenes.cursor.activeInHierarchy)
		{
			var at = Scenes.slots.Find(s => s.activeInHierarchy && s.transform.position == Scenes.cursor.transform.position);
			var gui = at == null ? null : at.GetComponent<ItemGui>();
			cursor = "[Cursor] " + (gui != null ? gui.itemLabel.text : at != null ? at.name : "?");
		}
		if (cursor != m_cursor && cursor.Length > 0) printed.AppendLine(cursor);
		m_cursor = cursor;

		var view = FloorView();
		if (view != m_view) printed.Append(view);
		m_view = view;
		return printed.ToString();
	}

	/// <summary>The player's floor within seven cells, one character per shown map renderer.</summary>
	string FloorView()
	{
		var map = SceneManager.Find("Map");
		if (map == null || !Scenes.player.activeInHierarchy) return string.Empty;
		var p = Scenes.player.transform.position;
		var size = ViewRadius * 2 + 1;
		var grid = new char[size, size];
		var any = false;
		foreach (var child in map.transform.children)
		{
			var c = child.position;
			if (!child.gameObject.activeSelf || Mathf.RoundToInt(c.z) != Mathf.RoundToInt(p.z)) continue;
			var col = Mathf.RoundToInt(c.x - p.x) + ViewRadius;
			var row = ViewRadius - Mathf.RoundToInt(c.y - p.y);
			if (col < 0 || row < 0 || col >= size || row >= size) continue;
			var sprite = child.GetComponent<SpriteRenderer>().sprite;
			if (child.gameObject.name.StartsWith("Line")) grid[row, col] = '-';
			else if (grid[row, col] != '-') grid[row, col] = sprite == null ? ' ' : sprite.name[sprite.name.Length - 1];
			any |= grid[row, col] != ' ';
		}
		if (!any) return string.Empty;
		grid[ViewRadius, ViewRadius] = '@';
		var view = new StringBuilder();
		for (var r = 0; r < size; ++r)
		{
			for (var c = 0; c < size; ++c) view.Append(grid[r, c] == '\0' ? ' ' : grid[r, c]);
			view.AppendLine();
		}
		return view.ToString();
	}
}
