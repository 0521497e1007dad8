/*
 * Writes formatted error messages to standard error through one shared instance.
 */
using System;

namespace ZipTool
{
	public class Logger
	{
		public static readonly Logger Log = new Logger();

		public void Error(string format, object arg)
		{
			Console.Error.WriteLine(format, arg);
		}
	}
}
