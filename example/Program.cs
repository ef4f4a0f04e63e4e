// The host's part: starts the game and plays it from standard input, one line per frame (or
// several frames separated by spaces); key names of one frame are joined by '+', as in
// "LeftShift+W". The first argument names the folder for settings and saves.
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		string printed;
		var host = Host.Start(args.Length > 0 ? args[0] : "save", out printed);
		Console.Write(printed);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			try
			{
				Console.Write(line.Trim().Length == 0 ? host.Frame(string.Empty) : host.Type(line));
			}
			catch (ArgumentException e)
			{
				Console.WriteLine("Unknown key: " + e.Message);
			}
		}
		host.Quit();
	}
}
