/*
 * Appends timestamped messages to one text file per day. The Instance getter creates the singleton
 * and its queue, so WriteToLog works only after that first access. Entries are queued under a lock
 * and drained to files named from logDir, the entry's day and a fixed suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace ed2service
{
    public class LogWriter
    {
        static LogWriter instance;
        static string logFile = "log_from_service.txt";

        static Queue<Log> logQueue;
        static int maxLogAge = 5;
        static int queueSize = 1;
        static DateTime LastFlushed = DateTime.Now;

        public static string logDir;

        LogWriter() { }

        public static LogWriter Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LogWriter();
                    logQueue = new Queue<Log>();
                }
                return instance;
            }
        }

        public void WriteToLog(string message)
        {
            Log log;
            lock (logQueue)
            {
                log = new Log(message);
                logQueue.Enqueue(log);

                // With queueSize at one, every message is written out as soon as it is queued.
                if (logQueue.Count >= queueSize || DoPeriodicFlush())
                {
                    FlushLog();
                }
            }


        }

        bool DoPeriodicFlush()
        {
            // maxLogAge is in seconds, and a true result also restarts the age window.
            if ((DateTime.Now - LastFlushed).TotalSeconds >= maxLogAge)
            {
                LastFlushed = DateTime.Now;
                return true;
            }
            return false;
        }


        void FlushLog()
        {
            while (logQueue.Count > 0)
            {
                Log entry = logQueue.Dequeue();
                // Each entry uses its own date, so entries logged on either side of midnight land
                // in different day files. Append mode creates the file if it is missing.
                string fileName = logDir + entry.LogDate + "_" + logFile;
                using (FileStream fs = File.Open(fileName, FileMode.Append, FileAccess.Write))
                using (StreamWriter log = new StreamWriter(fs))
                {
                    log.WriteLine(string.Format("{0}\t{1}", entry.LogTime, entry.Message));
                }

            }
        }
    }


    public class Log
    {
        private string _Message; //Field
        private string _LogTime;
        private string _LogDate;
        public string Message //Property
        {
            get { return _Message; }
            set { _Message = value; }
        }

        public string LogTime
        {
            get { return _LogTime; }
            set { _LogTime = value; }
        }

        public string LogDate
        {
            get { return _LogDate; }
            set { _LogDate = value; }
        }

        /// <summary>
        /// Date and time are captured when the entry is created, not when it is flushed, as
        /// day.month.year and 24-hour hours:minutes:seconds.
        /// </summary>
        public Log(string message)
        {
            Message = message;
            LogDate = DateTime.Now.ToString("dd.MM.yyyy");
            LogTime = DateTime.Now.ToString("HH:mm:ss");
        }
    }

    public static class LogExtension
    {
        public static void Log(this string text, params object[] args)
        {
            LogWriter.Instance.WriteToLog(string.Format(text, args));
        }
    }
}
