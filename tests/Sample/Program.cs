using System;
using System.Threading;

namespace Sample
{
	// The program that the debugger tests debug: their line numbers refer to this file.
	class Shape
	{
		protected int sides = 4;
	}

	class Box : Shape
	{
		string label = "box";
	}

	static class Program
	{
		static int Twice(int value)
		{
			return value * 2;
		}

		static void Main(string[] args)
		{
			Box box = new Box();
			int[,] grid = { { 1, 2, 3 }, { 4, 5, 6 } };
			int result = Twice(grid[1, 2]);
			Console.WriteLine(result + " " + String.Join(" ", args));
			Thread.Sleep(1000);
			Console.WriteLine("done " + box);
		}
	}
}
