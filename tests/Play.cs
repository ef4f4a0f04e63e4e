using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A game started through the example's scenes in a folder of its own; private state is read by
/// reflection.
/// </summary>
public sealed class Play : IDisposable
{
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
	public readonly string dir;
	public Host host;
	public string printed;

	public Play(string dir = null)
	{
		this.dir = dir ?? Path.Combine(Path.GetTempPath(), "cave-tests-" + Guid.NewGuid());
		host = Host.Start(this.dir, out printed);
	}

	/// <summary>Quits and starts again in the same folder.</summary>
	public void Restart()
	{
		host.Quit();
		host = Host.Start(dir, out printed);
	}

	public string Type(string keys) { return host.Type(keys); }

	public T Get<T>(string field) { return (T) typeof(Game).GetField(field, Any).GetValue(Scenes.game); }
	public void Set(string field, object value) { typeof(Game).GetField(field, Any).SetValue(Scenes.game, value); }
	public object Call(string method, params object[] args) { return typeof(Game).GetMethod(method, Any).Invoke(Scenes.game, args); }

	/// <summary>The message line that the frames printed.</summary>
	public static string Said(string printed)
	{
		var at = printed.IndexOf("[Message] ");
		return at < 0 ? string.Empty : printed.Substring(at + 10).Split('\n')[0].TrimEnd();
	}

	public MapCell Cell(int floor, int row, int col) { return Get<MapCell[,,]>("m_map")[floor, row, col]; }

	public void PlaceAt(int floor, int row, int col)
	{
		Scenes.player.transform.position = new UnityEngine.Vector3(col, row, floor);
	}

	/// <summary>Buys the platonic item and equips it in the slot, as the screens would.</summary>
	public int Equip(int platonicIdx, int slot)
	{
		var idx = (int) Call("AddItem", platonicIdx);
		Get<Item[]>("inventory")[idx].flags |= Item.FlagEquipped;
		if (slot == 0) Set("m_harnessIdx", idx);
		else if (slot == 1) Set("m_regulatorIdx", idx);
		else if (slot < 10) Get<int[]>("equippedTankIdxs")[slot - 2] = idx;
		else Get<int[]>("equippedAccessoryIdxs")[slot - 10] = idx;
		return idx;
	}

	public void Dispose()
	{
		host.Quit();
		Directory.Delete(dir, true);
	}
}
