// Stand-in for the device's notification queue, not the device itself: nothing is started when
// an entry falls due. The queue is kept in notifications.txt beside this assembly, one line an
// entry: its time or event, the program, and the command line the program will be started with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace MobileNative
{
    public class MyNotify
    {
        public enum NotificationEvent
        {
            None,
            EventSystemTimeChanged
        }

        public static string QueueFileName
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(MyNotify).Assembly.Location), "notifications.txt"); }
        }

        /// <summary>
        /// Replaces the entry for the same program and arguments; DateTime.MinValue removes it.
        /// </summary>
        public static void RunAppAtTime(string app, string[] args, DateTime time)
        {
            Put(app, args, time == DateTime.MinValue ? null : time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Replaces the entry for the same program and arguments; NotificationEvent.None removes it.
        /// </summary>
        public static void RunAppAtEvent(string app, string[] args, NotificationEvent e)
        {
            Put(app, args, e == NotificationEvent.None ? null : e.ToString());
        }

        /// <summary>
        /// Removes every entry whose program's file name is one of names.
        /// </summary>
        public static void RemoveNotificationsByApplicationName(string[] names)
        {
            List<string> lines = ReadQueue();
            lines.RemoveAll(delegate(string line)
            {
                string app = line.Split('\t')[1];
                string fileName = app.Substring(app.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
                return Array.Exists(names, delegate(string name) { return String.Equals(name, fileName, StringComparison.OrdinalIgnoreCase); });
            });
            File.WriteAllLines(QueueFileName, lines.ToArray());
        }

        private static void Put(string app, string[] args, string when)
        {
            // The program is started with its arguments followed by "AppRunAtTime".
            string commandLine = String.Join(" ", args) + " AppRunAtTime";
            List<string> lines = ReadQueue();
            lines.RemoveAll(delegate(string line) { return line.EndsWith("\t" + app + "\t" + commandLine); });
            if (when != null)
                lines.Add(when + "\t" + app + "\t" + commandLine);
            File.WriteAllLines(QueueFileName, lines.ToArray());
        }

        private static List<string> ReadQueue()
        {
            if (!File.Exists(QueueFileName))
                return new List<string>();
            return new List<string>(File.ReadAllLines(QueueFileName));
        }
    }
}
