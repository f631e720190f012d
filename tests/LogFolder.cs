using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace ZALRIMEX.ResponseLogger.WebService.Tests
{
	/// <summary>
	/// The folder that App.config's LogFilePath names, made empty before the first test. The tests
	/// share it and the one LogQueue, so they run one at a time.
	/// </summary>
	public class LogFolder
	{
		public const string Path = "test-logs";

		public LogFolder()
		{
			if (Directory.Exists(Path))
			{
				Directory.Delete(Path, true);
			}
			Directory.CreateDirectory(Path);
		}

		public string[] Files()
		{
			return Directory.GetFiles(Path);
		}

		public string[] Lines()
		{
			return Files().SelectMany(ReadLines).ToArray();
		}

		/// <summary>
		/// The first logged line that matches, waiting up to five seconds for a write; null if none does.
		/// </summary>
		public string WaitForLine(Func<string, bool> match)
		{
			for (int waited = 0; waited < 5000; waited += 50)
			{
				string line = Lines().FirstOrDefault(match);
				if (line != null)
				{
					return line;
				}
				Thread.Sleep(50);
			}
			return null;
		}

		public string FileHolding(string line)
		{
			return Files().Single(f => ReadLines(f).Contains(line));
		}

		static string[] ReadLines(string file)
		{
			// The queue may be appending to the file at the same time.
			using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				return reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
			}
		}
	}

	[CollectionDefinition("log folder")]
	public class LogFolderCollection : ICollectionFixture<LogFolder>
	{
	}
}
