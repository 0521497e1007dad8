using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace ZipTool
{
	public class ZipHandler
	{
		/// <summary>
		/// Reads the archive entry by entry in stored order, rebuilding each entry's folder under
		/// extractPath and copying its bytes there; returns false if the archive is missing or any
		/// step throws, after logging the error.
		/// </summary>
		public static bool ExtractFile(string zipFilePath, string extractPath)
		{
			bool result = true;
			if (!File.Exists(zipFilePath))
			{
				Logger.Log.Error("Extract file error. Msg: Cannot find file '{0}'", zipFilePath);
				return false;
			}
			try
			{
				using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(zipFilePath.Trim())))
				{
					string entryFolder = extractPath;
					string topFolder = " ";
					ZipEntry nextEntry;
					while ((nextEntry = zipInputStream.GetNextEntry()) != null)
					{
						topFolder = Path.GetDirectoryName(nextEntry.Name);
						if (topFolder.IndexOf("\\") >= 0)
						{
							// Keeps only the first path segment plus its backslash, so an entry
							// directory of a\b gives a\.
							topFolder = topFolder.Substring(0, topFolder.IndexOf("\\") + 1);
						}
						string directoryName = Path.GetDirectoryName(nextEntry.Name);
						string fileName = Path.GetFileName(nextEntry.Name);
						if (directoryName != " ")
						{
							entryFolder = extractPath + Path.DirectorySeparatorChar + directoryName;
							// The folder is checked before it is created, so a name that resolves
							// outside extractPath throws and ends the whole extraction with false.
							if (!IsInsideFolder(extractPath, entryFolder + Path.DirectorySeparatorChar))
							{
								throw new InvalidDataException(string.Format("Entry '{0}' lies outside the target folder", nextEntry.Name));
							}
							if (!Directory.Exists(entryFolder))
							{
								Directory.CreateDirectory(entryFolder);
							}
						}
						else if (directoryName == " " && fileName != "")
						{
							entryFolder = extractPath;
						}
						else if (directoryName != " " && fileName != "" && directoryName.IndexOf("\\") > 0)
						{
							entryFolder = extractPath + "\\" + directoryName;
						}
						if (directoryName == topFolder)
						{
							entryFolder = extractPath + Path.DirectorySeparatorChar + topFolder;
						}
						if (fileName != string.Empty)
						{
							// Rechecked with the file name joined on, since that name is part of
							// the final path.
							if (!IsInsideFolder(extractPath, entryFolder + Path.DirectorySeparatorChar + fileName))
							{
								throw new InvalidDataException(string.Format("Entry '{0}' lies outside the target folder", nextEntry.Name));
							}
							using (FileStream fileStream = File.Create(entryFolder + Path.DirectorySeparatorChar + fileName))
							{
								int size = 262144;
								byte[] buffer = new byte[size];
								while (true)
								{
									// Read returns 0 at the end of the current entry, so this loop
									// copies only that entry's data.
									size = zipInputStream.Read(buffer, 0, buffer.Length);
									if (size <= 0)
									{
										break;
									}
									fileStream.Write(buffer, 0, size);
								}
								fileStream.Close();
							}
						}
					}
					zipInputStream.Close();
				}
			}
			catch (Exception ex)
			{
				Logger.Log.Error("Extract file error. Msg: {0}", ex);
				// Any failure while reading or writing leaves the archive in place, and the caller
				// only sees false.
				result = false;
			}
			return result;
		}

		private static bool IsInsideFolder(string baseFolder, string path)
		{
			// The separator added before resolving keeps a sibling such as C:\out2 from matching
			// the root C:\out\; case is ignored in the prefix test.
			string root = Path.GetFullPath(baseFolder + Path.DirectorySeparatorChar);
			string full = Path.GetFullPath(path);
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}
	}
}
