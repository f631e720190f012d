/*
 * Buffers log strings in one shared in-memory queue and appends them in batches to size-limited
 * log files. Callers get the single instance from GetInstance and enqueue with AddToQueue. The
 * constructor reads app settings, then starts a background thread that polls every 10 ms and
 * flushes once the batch count is reached, and a repeating timer that flushes on a fixed interval.
 * Both paths call ProcessQueue, which drains the queue and passes the snapshot to WriteToLogFile.
 */
using System;
using System.Configuration;
using System.Collections;
using System.Threading;
using System.Timers;
using System.IO;
using GoldPocket.Util.Tracing;

namespace ZALRIMEX.ResponseLogger.WebService
{
	/// <summary>
	/// Summary description for LogQueue.
	/// </summary>
	public class LogQueue
	{
        private static LogQueue instance;
        System.Collections.Queue queueLogStrings;
        int numResponsesToBeBatched;
        int maxLogFileSizeInBytes;
        string logFilePath;
        uint fileSequenceNum;
        string fileNameWithPath;
        /// <summary>
        /// Its ticks flush a batch that is still below the count threshold.
        /// </summary>
        System.Timers.Timer writeToLogFileTimer = new System.Timers.Timer();
        TimeSpan timeIntervalToWriteToLogFile;
		private static object classLock = new object();
		/// <summary>
		/// Serializes whole flushes; queueLock guards only the queue, so AddToQueue waits only
		/// during the copy-and-clear, not during file writes.
		/// </summary>
		private static object writerLock = new object();
		private static object queueLock = new object();

		public LogQueue()
		{

			queueLogStrings = new System.Collections.Queue();
            if (ConfigurationSettings.AppSettings["NumResponsesToBeBatched"] != null)
			{
				numResponsesToBeBatched = Convert.ToInt32(ConfigurationSettings.AppSettings["NumResponsesToBeBatched"]);
			}
			else
			{
				// With the default of 1, any queued string is flushed on the next poll.
				numResponsesToBeBatched = 1;
			}
			if (ConfigurationSettings.AppSettings["MaxLogFileSizeInBytes"] != null)
			{
				maxLogFileSizeInBytes = Convert.ToInt32(ConfigurationSettings.AppSettings["MaxLogFileSizeInBytes"]);
			}
			else
			{
				maxLogFileSizeInBytes = 1000;
			}

			if (ConfigurationSettings.AppSettings["LogFilePath"] != null)
			{
				logFilePath = ConfigurationSettings.AppSettings["LogFilePath"];
			}
			else
			{
				logFilePath = "C:\\logs\\";
			}

            if (ConfigurationSettings.AppSettings["TimeIntervalToWriteToLogFile"] != null)
            {
                timeIntervalToWriteToLogFile = TimeSpan.Parse(ConfigurationSettings.AppSettings["TimeIntervalToWriteToLogFile"]);
            }
            else
            {
                // The default flush interval is one hour.
                timeIntervalToWriteToLogFile = TimeSpan.Parse("01:00:00");
            }
			// The separator is added so that appending a file name gives a path inside the
			// directory; "D:\logs" becomes "D:\logs\".
			if (!logFilePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				logFilePath += Path.DirectorySeparatorChar;
			}
			
			fileSequenceNum = 0;
			// An empty name tells WriteToLogFile to build the first file name on its first write.
			fileNameWithPath = "";

			//start new thread
			System.Threading.Thread thread = new Thread(new ThreadStart(CheckQueue));
			thread.Start();
			writeToLogFileTimer.Elapsed += new ElapsedEventHandler(OnWriteTimerElapse);
            // The interval is in milliseconds; one hour gives 3600000.
            writeToLogFileTimer.Interval = timeIntervalToWriteToLogFile.TotalMilliseconds;
			writeToLogFileTimer.Enabled = true;
			writeToLogFileTimer.AutoReset = true;
		}

		/// <summary>
		/// singleton pattern
		/// </summary>
		/// <returns></returns>
		public static LogQueue GetInstance()
		{
			lock(classLock)
			{
				if (instance == null)
				{
					instance = new LogQueue();
				}
			}
			return instance;
		}

		public void AddToQueue(string logString)
		{
			lock(queueLock)
			{
				queueLogStrings.Enqueue(logString);
			}
		}

		private void CheckQueue()
		{
			while (true)
			{
				// With a batch size of 5, four entries wait for a fifth or for the timer.
				if (queueLogStrings.Count >= numResponsesToBeBatched)
				{
					ProcessQueue();
				}
				Thread.Sleep(10);
			}
		}

		private void OnWriteTimerElapse(Object source, ElapsedEventArgs e)
		{
			ProcessQueue();
		}

		private void ProcessQueue()
		{
			object[] logStringArray;
			lock(writerLock)
			{
				//copy all strings from the queue
				//empty the queue
				lock(queueLock)
				{
					// Copying and clearing inside one lock means no entry can be added between the
					// two steps and then lost.
					logStringArray = queueLogStrings.ToArray();
					queueLogStrings.Clear();
				}
				WriteToLogFile(logStringArray);
			}
		}

		public string ConstructFileName()
		{
			fileSequenceNum++;
			string dateString = DateTime.UtcNow.ToString("MM.dd.yyyy-HH.mm.ss.");
			// The sequence number keeps names distinct when two files are started within the same
			// second.
			string fileName = dateString + fileSequenceNum + ".log";
			return fileName;
		}

		public void WriteToLogFile(Object[] logStrings)
		{
			try
			{
				// Returning here means an empty timer tick creates no file and does not advance
				// the sequence.
				if (logStrings.Length == 0)
				{
					return;
				}
				if (fileNameWithPath == "")
				{	
					//create new filename with timestamp and filesequence num
					fileNameWithPath = logFilePath + this.ConstructFileName();
				}

				if (File.Exists(fileNameWithPath))
				{
					FileInfo fileInfo = new FileInfo(fileNameWithPath);
					// The size is checked before writing, so a batch can take a file past the
					// limit; with a 1000-byte limit, a 990-byte file still takes the batch, and
					// the next write starts a new file.
					if (fileInfo.Length >= maxLogFileSizeInBytes)
					{
						//create new filename with timestamp and filesequence num
						fileNameWithPath = logFilePath + this.ConstructFileName();
					}
				}
			
				using (FileStream fStream = new FileStream(fileNameWithPath, FileMode.Append))
				using (StreamWriter sWriter = new StreamWriter(fStream))
				{
					foreach (Object logString in logStrings)
					{
						sWriter.WriteLine(logString.ToString());
					}
				}
			}
			catch (Exception e)
			{
				// The exception is traced and not rethrown, so the polling thread and timer keep
				// running.
				TraceWrapper.TraceError(e.ToString());
			}
		}
	}
}
