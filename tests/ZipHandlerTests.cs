/*
 * Tests ZipHandler.ExtractFile on archives built at runtime: nested entries extract under the
 * target, a missing archive fails, and escaping entries are refused.
 */
using System.IO;
using System.IO.Compression;
using Xunit;

namespace ZipTool
{
	public class ZipHandlerTests
	{
		/// <summary>
		/// xUnit creates a new instance per test, so each test gets its own temporary folder.
		/// </summary>
		private readonly string folder = Directory.CreateTempSubdirectory().FullName;

		/// <summary>
		/// Each entry holds its own name as text, so reading it back proves where it landed.
		/// </summary>
		private string MakeZip(params string[] names)
		{
			string zipFilePath = Path.Combine(folder, "x.zip");
			using (ZipArchive archive = ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
			{
				foreach (string name in names)
				{
					using (StreamWriter writer = new StreamWriter(archive.CreateEntry(name).Open()))
					{
						writer.Write(name);
					}
				}
			}
			return zipFilePath;
		}

		[Fact]
		public void ExtractsEachFileInsideTheTargetFolder()
		{
			string[] names = { "a.txt", "dir/b.txt", "dir/sub/c.txt" };
			string extractPath = Path.Combine(folder, "out");
			Assert.True(ZipHandler.ExtractFile(MakeZip(names), extractPath));
			foreach (string name in names)
			{
				Assert.Equal(name, File.ReadAllText(Path.Combine(extractPath, name)));
			}
		}

		[Fact]
		public void MissingArchiveReturnsFalse()
		{
			Assert.False(ZipHandler.ExtractFile(Path.Combine(folder, "none.zip"), Path.Combine(folder, "out")));
		}

		[Theory]
		[InlineData("../evil.txt")]
		[InlineData("../out2/evil.txt")]
		public void EntryOutsideTheTargetFolderIsRefused(string name)
		{
			string zipFilePath = MakeZip(name);
			Assert.False(ZipHandler.ExtractFile(zipFilePath, Path.Combine(folder, "out")));
			// File.Exists resolves the "..", so this checks folder/evil.txt or
			// folder/out2/evil.txt.
			Assert.False(File.Exists(Path.Combine(folder, "out", name)));
			Assert.True(File.Exists(zipFilePath));
		}
	}
}
