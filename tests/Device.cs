using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using MobileNative;

namespace TimerStructs.Tests
{
    /// <summary>
    /// Puts the device stand-ins in a known state before each test and reads what the library left
    /// in them.
    /// </summary>
    public static class Device
    {
        public static readonly string AppPath = Path.GetDirectoryName(typeof(SettingFile).Assembly.Location);

        public static void Reset()
        {
            AwayFromMidnight();
            SettingFile.DeleteAllTimer();
            DeleteKey(Registry.HKey.HKEY_LOCAL_MACHINE, @"Software\ValdaNix\AddinTimer", "Settings");
            DeleteKey(Registry.HKey.HKEY_CURRENT_USER, @"Software\ValdaNix\AddinTimer", "Settings");
            DeleteKey(Registry.HKey.HKEY_LOCAL_MACHINE, @"Software\Microsoft\Today\Items", ScheduleTimerCtrl.PluginName);
            typeof(PublicSettings).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            File.Delete(MyNotify.QueueFileName);
            Directory.CreateDirectory("/Windows");
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            File.WriteAllText(Path.Combine(AppPath, "FMShell.exe"), "FMShell");
            File.WriteAllText(Path.Combine(AppPath, ScheduleTimerCtrl.PluginDLLName), "plugin");
        }

        /// <summary>
        /// Tests move times by a few minutes either side of now; near midnight they wait for the
        /// new day to be a few minutes old.
        /// </summary>
        private static void AwayFromMidnight()
        {
            TimeSpan now = DateTime.Now.TimeOfDay;
            if (now > new TimeSpan(23, 55, 0))
                Thread.Sleep(TimeSpan.FromDays(1) - now + new TimeSpan(0, 4, 0));
            else if (now < new TimeSpan(0, 4, 0))
                Thread.Sleep(new TimeSpan(0, 4, 0) - now);
        }

        private static void DeleteKey(Registry.HKey root, string path, string name)
        {
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(root), path);
            Registry.DeleteKey(key, name);
            Registry.CloseKey(key);
        }

        public static bool KeyExists(string path)
        {
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), path);
            Registry.CloseKey(key);
            return key != IntPtr.Zero;
        }

        /// <summary>
        /// The time or event of the queued entry that starts program with these arguments, or null.
        /// </summary>
        public static string Queued(string program, params string[] args)
        {
            string tail = "\t" + program + "\t" + String.Join(" ", args) + " AppRunAtTime";
            if (!File.Exists(MyNotify.QueueFileName))
                return null;
            foreach (string line in File.ReadAllLines(MyNotify.QueueFileName))
            {
                if (line.EndsWith(tail))
                    return line.Substring(0, line.IndexOf('\t'));
            }
            return null;
        }

        public static int QueueLength()
        {
            return File.Exists(MyNotify.QueueFileName) ? File.ReadAllLines(MyNotify.QueueFileName).Length : 0;
        }

        public static string Stamp(DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A timer of kind T at the minute of now plus minutes, due every day; a one-off or
        /// count-down one is dated that day.
        /// </summary>
        public static T At<T>(int minutes) where T : TimerStruct, new()
        {
            DateTime dt = DateTime.Now.AddMinutes(minutes);
            T t = new T();
            t.Type = TimerType.Week;
            t.OnceDate = t.BTKStartDate = dt;
            t.Hour = dt.Hour;
            t.Min = dt.Minute;
            t.Title = typeof(T).Name;
            return t;
        }

        /// <summary>
        /// Today at the hour and minute of t.
        /// </summary>
        public static DateTime Today(TimerStruct t)
        {
            return DateTime.Today.AddHours(t.Hour).AddMinutes(t.Min);
        }

        /// <summary>
        /// Gives every public field of t a value other than its default.
        /// </summary>
        public static T Vary<T>(T t) where T : TimerStruct
        {
            foreach (FieldInfo f in t.GetType().GetFields())
            {
                object v = f.GetValue(t);
                if (f.FieldType == typeof(int)) v = (int)v == 7 ? 8 : 7;
                else if (f.FieldType == typeof(bool)) v = !(bool)v;
                else if (f.FieldType == typeof(string)) v = f.Name + "-text";
                else if (f.FieldType == typeof(DateTime)) v = new DateTime(2020, 2, 3, 4, 5, 6);
                else if (f.FieldType == typeof(bool[])) v = new bool[] { false, true, false, true, true, false, true };
                else if (f.FieldType == typeof(string[])) v = new string[] { "123", "456" };
                else if (f.FieldType == typeof(TimerType)) v = TimerType.Interval;
                f.SetValue(t, v);
            }
            return t;
        }

        public static void AssertSameFields(TimerStruct expected, TimerStruct actual)
        {
            Xunit.Assert.Equal(expected.GetType(), actual.GetType());
            foreach (FieldInfo f in expected.GetType().GetFields())
            {
                object e = f.GetValue(expected), a = f.GetValue(actual);
                if (e is IEnumerable && !(e is string))
                    Xunit.Assert.Equal((IEnumerable)e, (IEnumerable)a);
                else
                    Xunit.Assert.True(Equals(e, a), f.Name + ": " + e + " != " + a);
            }
        }
    }
}
