using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace ZALRIMEX.ResponseLogger.WebService.Tests
{
	[Collection("log folder")]
	public class LogQueueTests
	{
		readonly LogFolder logFolder;

		public LogQueueTests(LogFolder logFolder)
		{
			this.logFolder = logFolder;
		}

		static string NewLine()
		{
			return Guid.NewGuid().ToString();
		}

		static int SequenceNumber(string file)
		{
			string[] parts = Path.GetFileNameWithoutExtension(file).Split('.');
			return int.Parse(parts[parts.Length - 1]);
		}

		[Fact]
		public void QueuedLinesWaitForTheThresholdOrTheTimer()
		{
			LogQueue queue = LogQueue.GetInstance();
			// One line is below NumResponsesToBeBatched (3): only the timer writes it.
			string single = NewLine();
			queue.AddToQueue(single);
			Assert.NotNull(logFolder.WaitForLine(l => l == single));

			// The timer has just run and waits two seconds, so now only the threshold writes.
			string[] batch = { NewLine(), NewLine(), NewLine() };
			queue.AddToQueue(batch[0]);
			queue.AddToQueue(batch[1]);
			Thread.Sleep(300);
			Assert.DoesNotContain(batch[0], logFolder.Lines());
			queue.AddToQueue(batch[2]);
			Thread.Sleep(300);
			Assert.Subset(new HashSet<string>(logFolder.Lines()), new HashSet<string>(batch));
		}

		[Fact]
		public void AFullFileIsFollowedByTheNextNumberedFile()
		{
			LogQueue queue = LogQueue.GetInstance();
			// This line alone reaches MaxLogFileSizeInBytes (100).
			string full = NewLine() + new string('x', 100);
			queue.WriteToLogFile(new object[] { full });
			string fullFile = logFolder.FileHolding(full);

			// An empty batch makes no file, even when the current one is full.
			int files = logFolder.Files().Length;
			queue.WriteToLogFile(new object[0]);
			Assert.Equal(files, logFolder.Files().Length);

			string next = NewLine();
			string after = NewLine();
			queue.WriteToLogFile(new object[] { next });
			queue.WriteToLogFile(new object[] { after });
			string nextFile = logFolder.FileHolding(next);
			Assert.Matches(@"^\d\d\.\d\d\.\d{4}-\d\d\.\d\d\.\d\d\.\d+\.log$", Path.GetFileName(nextFile));
			Assert.Equal(SequenceNumber(fullFile) + 1, SequenceNumber(nextFile));
			// A file below the limit takes the next batch too.
			Assert.Equal(nextFile, logFolder.FileHolding(after));
		}
	}
}
