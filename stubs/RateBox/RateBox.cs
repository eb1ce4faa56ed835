// Stand-in for the RateBox rating prompt: it logs that it was asked to show.
using System;

namespace PaperPlaneTools
{
	public class RateBox
	{
		public static RateBox Instance { get; } = new RateBox();

		public void Show() => Console.WriteLine("RateBox: rating prompt shown");
	}
}
