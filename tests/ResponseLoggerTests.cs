/*
 * Tests ResponseLogger.HandleResponse, which returns the same fixed Res reply whether or not its
 * param parses. A parsed value is expected to reach the log folder as one timestamped line. A null
 * param is expected to be traced and to write nothing. The tests share the LogFolder collection
 * and the one LogQueue with LogQueueTests, so they run one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace ZALRIMEX.ResponseLogger.WebService.Tests
{
	[Collection("log folder")]
	public class ResponseLoggerTests
	{
		const string Reply = "<Res val=\"i:0\" />";
		readonly LogFolder logFolder;

		public ResponseLoggerTests(LogFolder logFolder)
		{
			this.logFolder = logFolder;
		}

		[Fact]
		public void HandleResponseLogsTheValuesOfAResponse()
		{
			Assert.Equal(Reply, new ResponseLogger().HandleResponse("value=\"i:7;s:A*|~B;t:12:30;x;e: \"").OuterXml);

			// One line is below the batch threshold, so the timer writes it.
			string line = logFolder.WaitForLine(l => l.EndsWith("|7|A;B|12:30"));
			Assert.NotNull(line);
			string[] fields = line.Split('|');
			Assert.Equal(4, fields.Length);
			// The first field must parse as a time within the last minute of UTC.
			Assert.InRange(DateTime.Parse(fields[0]), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
		}

		[Fact]
		public void HandleResponseTracesAMissingParamAndQueuesNothing()
		{
			StringWriter traced = new StringWriter();
			TextWriterTraceListener listener = new TextWriterTraceListener(traced);
			Trace.Listeners.Add(listener);
			int linesBefore = logFolder.Lines().Length;
			try
			{
				Assert.Equal(Reply, new ResponseLogger().HandleResponse(null).OuterXml);
			}
			finally
			{
				// The listener is removed in finally so later tests, which share Trace.Listeners,
				// don't write into it.
				Trace.Listeners.Remove(listener);
			}
			// The exception reaches the listener through TraceWrapper.TraceError, which passes it
			// on to Trace.TraceError.
			Assert.Contains("NullReferenceException", traced.ToString());

			// Past a timer tick (TimeIntervalToWriteToLogFile), still no new line.
			Thread.Sleep(2500);
			// A queued line would have been written by now, because the 2500 ms wait outlasts the
			// two-second timer.
			Assert.Equal(linesBefore, logFolder.Lines().Length);
		}
	}
}
