/*
 * Extracts archive args[0] into folder args[1]; exits 0 on success, 1 otherwise.
 */
using System;

namespace ZipTool
{
	public class Program
	{
		public static int Main(string[] args)
		{
			bool extracted = ZipHandler.ExtractFile(args[0], args[1]);
			Console.WriteLine(extracted ? "Extracted" : "Not extracted");
			return extracted ? 0 : 1;
		}
	}
}
