// The start: loads the game's scene and plays it from the console, one command a line.
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		Host.Start();
		Console.WriteLine(Host.Status());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!Host.Execute(line))
				return;
			Console.WriteLine(Host.Status());
		}
		Host.Execute("quit");
	}
}
