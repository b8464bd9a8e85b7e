/*
 * Works out when each timer should fire and either registers that moment with the device's
 * run-at-time notification or hands it to a PluginTextCreator, which turns the collected times
 * into the text shown by a Today-screen plugin. ScheduleTimer and ScheduleTimerV155 handle only
 * today, while ScheduleNextTimer searches ahead for the next future occurrence; both accept an
 * optional creator and, when it is given, report times to it instead of scheduling anything.
 * CreatePluginText drives ScheduleNextTimer for every timer, keeps the earliest time per
 * timer-type flag, sorts and formats the result. Further helpers register re-initialisation runs
 * for tomorrow's start, system time changes and device start-up, and install or remove the plugin
 * DLL.
 */
using System;
using MobileNative;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Text;

namespace TimerStructs
{
    public class ScheduleTimerCtrl
    {
        /// <summary>
        /// Collects one pending time per timer and builds the plugin's display string from them;
        /// use a creator for a single CreatePluginText call, since hash keeps its entries between
        /// calls.
        /// </summary>
        public class PluginTextCreator
        {
            /// <summary>
            /// Maps each TimerStruct to the DateTime it will next fire; filled by AddSchedule
            /// through ScheduleNextTimer or ScheduleTimer.
            /// </summary>
            private Hashtable hash;
            /// <summary>
            /// The timers whose next times CreatePluginText gathers.
            /// </summary>
            private TimerStruct[] tss;
            public PluginTextCreator(TimerStruct[] tss)
            {
                hash = new Hashtable();
                this.tss = tss;
            }
            /// <summary>
            /// Records a timer's time unless it is already past or its type is switched off in the
            /// plugin settings; Hashtable.Add throws if the same timer is already a key.
            /// </summary>
            internal void AddSchedule(TimerStruct ts, DateTime dt)
            {
                // Drops past times, which includes the DateTime.MinValue that the scheduling
                // methods pass when disabling.
                if (dt < DateTime.Now)
                    return;
                // Types are matched by runtime class name, so a class with any other name passes
                // every one of these filters.
                if (!PublicSettings.Instance.IsPluginAlarm && ts.GetType().Name.Equals("Alarm")) return;
                if (!PublicSettings.Instance.IsPluginFly && ts.GetType().Name.Equals("FlightMode")) return;
                if (!PublicSettings.Instance.IsPluginBT && ts.GetType().Name.Equals("BlueTooth")) return;
                if (!PublicSettings.Instance.ISPluginSMS && ts.GetType().Name.Equals("SMS")) return;
                if (!PublicSettings.Instance.ISPluginReset && ts.GetType().Name.Equals("Reset")) return;
                if (!PublicSettings.Instance.ISPluginRunApp && ts.GetType().Name.Equals("RunApp")) return;
                if (!PublicSettings.Instance.ISPluginHourRing && ts.GetType().Name.Equals("HourRing")) return;
                hash.Add(ts, dt);
                
            }

            /// <summary>
            /// Fills hash through ScheduleNextTimer, reduces it to the earliest time per type flag,
            /// sorts, and renders each flag as its flag character, the filled-in PluginTextMode
            /// template and a semicolon, with a final '|'.
            /// </summary>
            public string CreatePluginText()
            {
                foreach (TimerStruct ts in tss)
                {
                    // ScheduleNextTimer calls back into AddSchedule on this creator, so hash is
                    // filled only after this loop.
                    ScheduleTimerCtrl.ScheduleNextTimer(ts, this);
                }
                // timers maps a flag to the timer holding the earliest time for that flag; types
                // maps a flag to a list whose first element is that earliest time.
                Hashtable timers = new Hashtable();
                Hashtable types = new Hashtable();
                foreach (DictionaryEntry de in hash)
                {
                    TimerStruct ts = de.Key as TimerStruct;
                    DateTime dt = (DateTime)de.Value;
                    // On/off state only changes the flag for FlightMode and BlueTooth; every other
                    // type keeps true and gets a single flag.
                    bool turnstate = true;
                    if (ts is FlightMode)
                        turnstate = (ts as FlightMode).TurnState;
                    if (ts is BlueTooth)
                        turnstate = (ts as BlueTooth).TurnState;
                    char flag = GetTimerTypeFlag(ts.GetType().Name, turnstate);
                    ArrayList timeArray = (ArrayList)types[flag];
                    if (timeArray == null)
                    {
                        timeArray = new ArrayList();
                        types.Add(flag, timeArray);
                    }
                    // Only a strictly earlier time replaces the kept one, and it is inserted at
                    // index 0; a later time is discarded, so index 0 always holds the minimum for
                    // the flag.
                    if (timeArray.Count != 0 )
                    {
                        DateTime mindt = (DateTime)timeArray[0];
                        if (mindt > dt)
                        {
                            timers[flag] = ts;
                            timeArray.Insert(0, dt);
                        }
                    }
                    else
                    {
                        timers.Add(flag, ts);
                        timeArray.Add(dt);
                    }
                }
                


                // Copies the Hashtable, whose enumeration order is arbitrary, into three parallel
                // arrays so they can be sorted together.
                char[] keys = new char[types.Count];
                DateTime[] dts = new DateTime[types.Count];
                ArrayList[] array = new ArrayList[types.Count];
                int apos = 0;
                foreach (DictionaryEntry de in types)
                {
                    keys[apos] = (char)de.Key;
                    ArrayList a = de.Value as ArrayList;
                    dts[apos] = (DateTime)a[0];
                    array[apos] = a;
                    apos++;
                }

                // Bubble sort by earliest time or by flag character, depending on
                // PluginSortByTime; each swap moves the time, flag and list together so index i
                // stays aligned across all three arrays.
                for (int i = 0; i < dts.Length; i++)
                {
                    for (int j = 0; j < dts.Length - 1; j++)
                    {
                        if (PublicSettings.Instance.PluginSortByTime ? dts[j] > dts[j + 1] : keys[j] > keys[j + 1])
                        {
                            DateTime dt = dts[j];
                            dts[j] = dts[j + 1];
                            dts[j + 1] = dt;
                            char key = keys[j];
                            keys[j] = keys[j + 1];
                            keys[j + 1] = key;

                            ArrayList v = array[j];
                            array[j] = array[j + 1];
                            array[j + 1] = v;
                        }
                    }
                }


                string str = "";
                for (int i = 0; i < keys.Length; i++)
                {
                    DateTime dt = dts[i];

                    // With PluginType 0 only entries whose earliest time falls today are emitted.
                    if (PublicSettings.Instance.PluginType == 0 && !ScheduleTimerCtrl.IsToday(dt))
                        continue;

                    
                    char key = keys[i];
                    // Looked up by flag, so it is the timer that owns the earliest time stored for
                    // that flag.
                    TimerStruct ts = timers[key] as TimerStruct;

                    if (ts == null)
                        System.Windows.Forms.MessageBox.Show(keys[i].ToString());
                    string ss = PublicSettings.Instance.PluginTextMode;
                    string s = keys[i].ToString();
                    // Replace is case-sensitive, so %Date% (two-digit year, month and day padded
                    // with dashes), %DATE% (unpadded month and day) and %DateS% are separate
                    // placeholders; for an entry with flag '0', time 07:05, title Wake and
                    // template "%Time% %Title%", s becomes "007:05 Wake".
                    s += ss.Replace("%Title%", ts.Title).Replace("%Date%", String.Format("{0:d2}-{1:d2}-{2:d2}", dt.Year % 100, dt.Month, dt.Day)).Replace("%DATE%", String.Format("{0:d2}年{1}月{2}日", dt.Year % 100, dt.Month, dt.Day)).Replace("%DateS%", GetAliasDate(dt))
                            .Replace("%Time%", String.Format("{0:d2}:{1:d2}", dt.Hour, dt.Minute)).Replace("%Week%", GetDayOfWeek(dt));
                    s += ";";
                    str += s;
                }

                // With no entries the result is just "|".
                return str + '|';
            }

            /// <summary>
            /// True when both values fall on the same calendar day, whatever their time of day.
            /// </summary>
            private bool IsSameDay(DateTime t1, DateTime t2)
            {
                if (t1.Year == t2.Year)
                {
                    if (t1.Month == t2.Month)
                    {
                        if (t1.Day == t2.Day)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Returns a relative-day word when dt is within three days before or after today,
            /// checked nearest first; otherwise the two-digit yy-MM-dd form.
            /// </summary>
            private string GetAliasDate(DateTime dt)
            {
                string s = String.Format("{0:d2}-{1:d2}-{2:d2}", dt.Year % 100, dt.Month, dt.Day);
                if (IsSameDay(dt, DateTime.Now))
                    s = "今天";
                else if (IsSameDay(dt, DateTime.Now.AddDays(1)))
                    s = "明天";
                else if (IsSameDay(dt, DateTime.Now.AddDays(2)))
                    s = "后天";
                else if (IsSameDay(dt, DateTime.Now.AddDays(3)))
                    s = "大后天";
                else if (IsSameDay(dt, DateTime.Now.AddDays(-1)))
                    s = "昨天";
                else if (IsSameDay(dt, DateTime.Now.AddDays(-2)))
                    s = "前天";
                else if (IsSameDay(dt, DateTime.Now.AddDays(-3)))
                    s = "大前天";

                return s;
            }


            /// <summary>
            /// Maps every DayOfWeek value to its weekday name, so the empty default is never
            /// returned for a valid value.
            /// </summary>
            private string GetDayOfWeek(DateTime dt)
            {
                string s = "";
                switch (dt.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        s = "星期一";
                        break;
                    case DayOfWeek.Tuesday:
                        s = "星期二";
                        break;
                    case DayOfWeek.Wednesday:
                        s = "星期三";
                        break;
                    case DayOfWeek.Thursday:
                        s = "星期四";
                        break;
                    case DayOfWeek.Friday:
                        s = "星期五";
                        break;
                    case DayOfWeek.Saturday:
                        s = "星期六";
                        break;
                    case DayOfWeek.Sunday:
                        s = "星期日";
                        break;

                }
                return s;
            }

            /// <summary>
            /// With type 0 returns only the first entry's HH:mm; otherwise sorts timeArray in place
            /// and lists up to five times, each followed by a space.
            /// </summary>
            private string GetTimeStr(ArrayList timeArray, int type)
            {
                string str = "";
                if (type == 0)
                {
                    str = String.Format("{0:d2}:{1:d2}", ((DateTime)timeArray[0]).Hour, ((DateTime)timeArray[0]).Minute);
                }
                else
                {
                    timeArray.Sort();
                    int size = 0;
                    foreach (DateTime dt in timeArray)
                    {
                        str += String.Format("{0:d2}:{1:d2} ", dt.Hour, dt.Minute);
                        if (++size >= 5)
                            break;
                    }
                }
                return str;
            }

            /// <summary>
            /// Maps a runtime class name, plus on/off state for FlightMode and BlueTooth, to a
            /// digit from '0' to '8'; an unmatched name yields '\0'. The digit prefixes each plugin
            /// entry and is the sort key when not sorting by time.
            /// </summary>
            private char GetTimerTypeFlag(string type, bool state)
            {
                char c = '\0';
                switch (type)
                {
                    case "Alarm":
                        c = '0';
                        break;
                    case "FlightMode":
                        if (state)
                            c = '1';
                        else
                            c = '2';
                        break;
                    case "BlueTooth":
                        if (state)
                            c = '3';
                        else
                            c = '4';
                        break;
                    case "SMS":
                        c = '5';
                        break;
                    case "Reset":
                        c = '6';
                        break;
                    case "RunApp":
                        c = '7';
                        break;
                    case "HourRing":
                        c = '8';
                        break;
                }
                return c;
            }


        }
        public const string PluginName = "AddinTimer";
        public const string PluginDLLName = "AddinTimerPlugin.dll";
        public const int ADDINTIMER_UPDATE = 1025;// 插件与闹钟程序进行通讯的消息
        /// <summary>
        /// Equals the nine flag digits '0' to '8' that GetTimerTypeFlag can return.
        /// </summary>
        public const int TimerTypeCount = 9;

        /// <summary>
        /// Lists the whole hours still to come today within startHour..endHour; at 14:20 with 8 and
        /// 20, nextHour is 15 and the result is 15 through 20, six entries.
        /// </summary>
        private static int[] GetHour(int startHour, int endHour)
        {
            int[] result = null;

            int nextHour = System.DateTime.Now.Hour + 1;
            // Returns null when the range is already over for today, or starts after its end;
            // callers treat null and an empty array alike.
            if (nextHour > endHour)
                return null;
            // Moves the start up to the next full hour so hours already begun are not scheduled.
            startHour = Math.Max(nextHour, startHour);
            int length = endHour - startHour + 1;
            if (length <= 0)
                return null;
            result = new int[length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = startHour + i;
            }
            return result;
        }
        /// <summary>
        /// Sends enable false through ScheduleTimer for enabled timers, so only timers that pass
        /// today's checks there get the cleared time; a null array does nothing.
        /// </summary>
        public static void StopAllTimer(TimerStruct[] ts)
        {
            if (ts == null)
                return;
            foreach (TimerStruct t in ts)
            {
                if (t.State)
                    ScheduleTimer(t, false);
            }
        }

        /// <summary>
        /// Schedules directly with no creator.
        /// </summary>
        public static void ScheduleTimer(TimerStruct t, bool enable)
        {
            ScheduleTimer(t, enable, null);
        }

        /// <summary>
        /// Schedules or clears today's run of one enabled timer; with a creator the time goes to
        /// AddSchedule instead, and with enable false DateTime.MinValue is passed in place of a
        /// time.
        /// </summary>
        public static void ScheduleTimer(TimerStruct t, bool enable, ScheduleTimerCtrl.PluginTextCreator creator)
        {
            if (!t.State)
                return;
            switch (t.Type)
            {
                // A weekly timer goes on only if today's weekday is ticked in Days.
                case TimerType.Week:
                    if (!TimerTodayState(t.Days, DateTime.Now.DayOfWeek))
                        return;
                    break;
                case TimerType.Once:
                    // Equal short-date strings mean the one-time date is today.
                    if (t.OnceDate.ToShortDateString() != DateTime.Now.ToShortDateString())
                        return;
                    break;
                case TimerType.Interval:
                    // Both dates are set to 01:01:01 so their difference is a whole number of
                    // days; with Interval 2 and a start on day 0, the timer fires on days 0, 3, 6
                    // and so on.
                    TimeSpan ts = new DateTime(
                        DateTime.Now.Year,
                        DateTime.Now.Month,
                        DateTime.Now.Day, 1, 1, 1
                        )
                        - new DateTime(t.IntervalStartDate.Year, t.IntervalStartDate.Month, t.IntervalStartDate.Day, 1, 1, 1);
                    if (ts.TotalDays < 0)
                        return;
                    if (ts.TotalDays % (t.Interval + 1) != 0)
                        return;
                    break;
            }
            string exeName = "FMShell.exe";
            // Arguments passed to the launched program: timer identity, runtime class name, and a
            // tag overwritten below with an hour, "BTK" or "temp".
            string[] strs = new string[3] { t.Identity, t.GetType().Name, "temp" };
            DateTime nextdt;

            // An hourly ring registers one run per remaining hour from GetHour and returns here,
            // never reaching the shared code below.
            if (t is HourRing)
            {
                HourRing hr = t as HourRing;
                int[] hours = GetHour(hr.Hour, hr.EndHour);
                if (hours == null || hours.Length == 0)
                    return;
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hours.Length; i++)
                {
                    strs[2] = hours[i].ToString();
                    DateTime dt = enable
                        ? new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hours[i], 0, 0)
                        : DateTime.MinValue;
                    // With a creator each hour is reported and nothing is scheduled, so sb stays
                    // empty and the log line below carries no hours.
                    if (creator != null)
                    {
                        creator.AddSchedule(t, dt);
                        continue;

                    }
                    // Failures from the native call are swallowed, so the log line is written
                    // whether or not the run was registered.
                    try
                    {
                        MobileNative.MyNotify.RunAppAtTime(exeName, strs, dt);
                    }
                    catch { }
                    sb.Append(dt.Hour).Append(";");
                }
                SettingFile.WriteLog(strs[1]+" "+strs[2]+" "+sb.ToString());
                return;
            }
            else if (t.Type == TimerType.BackTime)
            {
                // A countdown fires BKTMin minutes after the start date at Hour:Min; once that
                // moment has passed nothing is done.
                nextdt = new DateTime(t.BTKStartDate.Year, t.BTKStartDate.Month,
                                                t.BTKStartDate.Day, t.Hour, t.Min, 0);
                if (DateTime.Now > nextdt.AddMinutes(t.BKTMin))
                    return;
                strs[2] = "BTK";
                DateTime dt = enable
                    ? new DateTime(t.BTKStartDate.Year, t.BTKStartDate.Month,
                    t.BTKStartDate.Day, t.Hour, t.Min, 0).AddMinutes(t.BKTMin)
                    : System.DateTime.MinValue;
                nextdt = dt;
            }
            else if (!t.State || t.Hour < DateTime.Now.Hour || (t.Hour == DateTime.Now.Hour && t.Min <= DateTime.Now.Minute))
            {
                return;
            }
            else
            {
                strs[2] = "temp";
                DateTime dt = enable
                    ? new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, t.Hour, t.Min, 0)
                    : System.DateTime.MinValue;
                nextdt = dt;
            }

            // Reporting to the creator replaces scheduling; the native call and log are skipped.
            if (creator != null)
            {
                
                creator.AddSchedule(t, nextdt);
                return;
            }

            try
            {
                MobileNative.MyNotify.RunAppAtTime(exeName, strs, nextdt);
            }
            catch { }
            // Logs the class name, tag and short time, whether or not the native call succeeded.
            SettingFile.WriteLog(strs[1]+" "+strs[2]+" "+nextdt.ToShortTimeString());
        }

        /// <summary>
        /// True when dt is on the current calendar day.
        /// </summary>
        private static bool IsToday(DateTime dt)
        {
            return dt.Year == DateTime.Now.Year &&
                dt.Month == DateTime.Now.Month && dt.Day == DateTime.Now.Day;
        }

        /// <summary>
        /// Finds the next future occurrence of an enabled timer, searching beyond today, and only
        /// passes it to the creator; nothing is registered with the device here.
        /// </summary>
        public static void ScheduleNextTimer(TimerStruct t, ScheduleTimerCtrl.PluginTextCreator creator)
        {
            if (!t.State)
                return;

            DateTime result = DateTime.MinValue;
            switch (t.Type)
            {
                case TimerType.Week:
                    // Looks at today and the seven following days, so today's weekday comes again
                    // a week on; the first enabled weekday whose time is still ahead wins.
                    for (int i = 0; i < 8; i++)
                    {
                        DateTime dt = new DateTime(DateTime.Now.AddDays(i).Year,
                            DateTime.Now.AddDays(i).Month, DateTime.Now.AddDays(i).Day,
                             t.Hour, t.Min, 0);

                        if (!TimerTodayState(t.Days, dt.DayOfWeek))
                            continue;
                        // For an hourly ring today counts while its end hour is still ahead, even
                        // if its start time has already gone by.
                        if (i == 0 && t is HourRing)
                        {
                            if ((t as HourRing).EndHour <= DateTime.Now.Hour)
                                continue;
                            result = dt;
                            break;
                        }
                        else if (dt > DateTime.Now)
                        {
                            result = dt;
                            break;
                        }
                    }
                    break;
                case TimerType.Once:

                    DateTime nextDT = new DateTime(t.OnceDate.Year, t.OnceDate.Month, t.OnceDate.Day,
                                            t.Hour, t.Min, 0);
                    // Same rule for a one-time hourly ring on today's date: accepted while EndHour
                    // is after the current hour.
                    if (t is HourRing && IsToday(nextDT))
                    {
                        if ((t as HourRing).EndHour > DateTime.Now.Hour)
                            result = nextDT;
                    }
                    else if (nextDT > DateTime.Now)
                        result = nextDT;
                    break;
                case TimerType.Interval:
                    DateTime firstDT = new DateTime(t.IntervalStartDate.Year, t.IntervalStartDate.Month,
                                            t.IntervalStartDate.Day, t.Hour, t.Min, 0);
                    // Checking Interval + 2 days from today is enough to reach the next day of the
                    // period after today's; with Interval 1 the period is two days and today plus
                    // two days are checked.
                    for (int i = 0; i < t.Interval + 2; i++)
                    {
                        DateTime dt = new DateTime(DateTime.Now.Year,
                            DateTime.Now.Month, DateTime.Now.Day,
                            t.Hour, t.Min, 0).AddDays(i);
                        TimeSpan ts = dt - firstDT;
                        // A day before the start date is skipped.
                        if (ts.TotalDays < 0)
                            continue;
                        // Both values share Hour:Min, so TotalDays is a whole number and this
                        // picks days a whole period after the start.
                        if (ts.TotalDays % (t.Interval + 1) == 0)
                        {
                            if (t is HourRing && IsToday(dt))
                            {
                                if ((t as HourRing).EndHour <= DateTime.Now.Hour)
                                    continue;
                                result = dt;
                                break;

                            }
                            else if (dt > DateTime.Now)
                            {
                                result = dt;
                                break;
                            }

                        }
                    }
                    break;
                // Same moment as the countdown branch in ScheduleTimer: start date at Hour:Min
                // plus BKTMin minutes, kept only while still ahead.
                case TimerType.BackTime:
                    DateTime nextdt = new DateTime(t.BTKStartDate.Year, t.BTKStartDate.Month,
                        t.BTKStartDate.Day, t.Hour, t.Min, 0).AddMinutes(t.BKTMin);
                    if (DateTime.Now < nextdt)
                        result = nextdt;
                    break;
            }

            // MinValue means no occurrence was found in the searched window.
            if (result == DateTime.MinValue)
                return;

            // Moves an hourly ring's time to a whole hour: today the first remaining hour from
            // GetHour, on a later day its start hour; for a ring from 8 to 20 found at 14:20
            // today, the result is 15:00.
            if (t is HourRing)
            {
                HourRing hr = t as HourRing;
                int startHour = -1;
                if (IsToday(result))
                {
                    int[] hours = GetHour(hr.Hour, hr.EndHour);
                    if (hours == null || hours.Length == 0)
                        return;
                    startHour = hours[0];
                }
                else
                {
                    startHour = result.Hour;
                }
                result = new DateTime(result.Year, result.Month, result.Day, startHour, 0, 0);

            }

            if (creator != null)
                creator.AddSchedule(t, result);
        }

        /// <summary>
        /// Same checks and branches as ScheduleTimer, but launches AlmCtrl.exe for Alarm and
        /// FMCtrl.exe otherwise from the application folder, with hour, minute, class name and tag
        /// as arguments, and logs each hourly run separately.
        /// </summary>
        public static void ScheduleTimerV155(TimerStruct t, bool enable, ScheduleTimerCtrl.PluginTextCreator creator)
        {
            if (!t.State)
                return;
            switch (t.Type)
            {
                case TimerType.Week:
                    if (!TimerTodayState(t.Days, DateTime.Now.DayOfWeek))
                        return;
                    break;
                case TimerType.Once:
                    if (t.OnceDate.ToShortDateString() != DateTime.Now.ToShortDateString())
                        return;
                    break;
                case TimerType.Interval:
                    TimeSpan ts = new DateTime(
                        DateTime.Now.Year,
                        DateTime.Now.Month,
                        DateTime.Now.Day, 1, 1, 1
                        )
                        - new DateTime(t.IntervalStartDate.Year, t.IntervalStartDate.Month, t.IntervalStartDate.Day, 1, 1, 1);
                    if (ts.TotalDays < 0)
                        return;
                    if (ts.TotalDays % (t.Interval + 1) != 0)
                        return;
                    break;
            }
            // Runtime type, not name, picks the program here, so subclasses of Alarm also get
            // AlmCtrl.exe.
            string exeName = t is Alarm ? "AlmCtrl.exe" : "FMCtrl.exe";
            exeName = Path.Combine(GetAppPath(), exeName);

            string[] strs = new string[4] { t.Hour.ToString(), t.Min.ToString(), t.GetType().Name, "temp" };
            DateTime nextdt;

            if (t is HourRing)
            {
                HourRing hr = t as HourRing;
                int[] hours = GetHour(hr.Hour, hr.EndHour);
                if (hours == null || hours.Length == 0)
                    return;
                for (int i = 0; i < hours.Length; i++)
                {
                    strs[3] = hours[i].ToString();
                    DateTime dt = enable
                        ? new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hours[i], 0, 0)
                        : DateTime.MinValue;
                    if (creator != null)
                    {
                        creator.AddSchedule(t, dt);
                        continue;

                    }
                    try
                    {
                        MobileNative.MyNotify.RunAppAtTime(exeName, strs, dt);
                    }
                    catch { }
                    SettingFile.WriteLog(strs[2] + " " + strs[3] + " " + dt.ToShortTimeString());
                }
                return;
            }
            else if (t.Type == TimerType.BackTime)
            {
                nextdt = new DateTime(t.BTKStartDate.Year, t.BTKStartDate.Month,
                                                t.BTKStartDate.Day, t.Hour, t.Min, 0);
                if (DateTime.Now > nextdt.AddMinutes(t.BKTMin))
                    return;
                strs[3] = "BTK";
                DateTime dt = enable
                    ? new DateTime(t.BTKStartDate.Year, t.BTKStartDate.Month,
                    t.BTKStartDate.Day, t.Hour, t.Min, 0).AddMinutes(t.BKTMin)
                    : System.DateTime.MinValue;
                nextdt = dt;
            }
            else if (!t.State || t.Hour < DateTime.Now.Hour || (t.Hour == DateTime.Now.Hour && t.Min <= DateTime.Now.Minute))
            {
                return;
            }
            else
            {
                strs[3] = "temp";
                DateTime dt = enable
                    ? new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, t.Hour, t.Min, 0)
                    : System.DateTime.MinValue;
                nextdt = dt;
            }
            if (creator != null)
            {
                creator.AddSchedule(t, nextdt);
                return;
            }

            try
            {
                MobileNative.MyNotify.RunAppAtTime(exeName, strs, nextdt);
            }
            catch { }
            SettingFile.WriteLog(strs[2] + " " + strs[3] + " " + nextdt.ToShortTimeString());
        }

        /// <summary>
        /// Runs ScheduleTimer for every timer with no creator; disabled timers are skipped inside
        /// ScheduleTimer and a null array does nothing.
        /// </summary>
        public static void ScheduleTodayTimer(TimerStruct[] ts, bool enable)
        {
            if (ts == null)
                return;

            foreach (TimerStruct t in ts)
            {
                ScheduleTimer(t, enable);
            }
        }


        // 设置次日清晨重新排程 157 用 ScheduleTommorrowInitApp
        public static void ScheduleTommorrowInitApp155(bool enable)
        {
            // The program path is taken from the application folder, unlike
            // ScheduleTommorrowInitApp, which uses the bare file name.
            string exeName = Path.Combine(GetAppPath(), "FMCtrl.exe");
            if (enable)
            {
                // One second past midnight at the start of tomorrow.
                DateTime dt = new DateTime(DateTime.Now.AddDays(1).Year, DateTime.Now.AddDays(1).Month, DateTime.Now.AddDays(1).Day, 0, 0, 1);
                // Only the enabling call is outside try, so its exceptions reach the caller; the
                // clearing call below swallows them.
                MobileNative.MyNotify.RunAppAtTime(exeName, new string[] { "-init", "-zero" }, dt);
            }
            else
            {
                try
                {
                    MobileNative.MyNotify.RunAppAtTime(exeName, new string[] { "-init", "-zero" }, System.DateTime.MinValue);
                }
                catch
                {
                }
            }
        }

        // 设置时间改变时重新排程 157 用 ScheduleTimeChangeInitApp
        public static void ScheduleTimeChangeInitApp155(bool enable)
        {
            string exeName = Path.Combine(GetAppPath(), "FMCtrl.exe");
            if (enable)
            {
                // Registers a run with -init -timechange whenever the system time changes; passing
                // NotificationEvent.None is used to clear it.
                MobileNative.MyNotify.RunAppAtEvent(exeName, new string[] { "-init", "-timechange" }, MobileNative.MyNotify.NotificationEvent.EventSystemTimeChanged);
            }
            else
            {
                try
                {
                    MobileNative.MyNotify.RunAppAtEvent(exeName, new string[] { "-init", "-timechange" }, MobileNative.MyNotify.NotificationEvent.None);
                }
                catch
                {
                }
            }
        }


        // 设置次日清晨重新排程  155 用 ScheduleTommorrowInitApp155
        public static void ScheduleTommorrowInitApp(bool enable)
        {
            // Passes the bare name, whereas ShortcutStartupInitApp copies the same program into
            // \Windows.
            string exeName = "FMShell.exe";
            if (enable)
            {
                // Same moment as ScheduleTommorrowInitApp155, tomorrow at 00:00:01, with the same
                // -init -zero arguments.
                DateTime dt = new DateTime(DateTime.Now.AddDays(1).Year, DateTime.Now.AddDays(1).Month, DateTime.Now.AddDays(1).Day, 0, 0, 1);
                MobileNative.MyNotify.RunAppAtTime(exeName, new string[] { "-init", "-zero" }, dt);
            }
            else
            {
                try
                {
                    MobileNative.MyNotify.RunAppAtTime(exeName, new string[] { "-init", "-zero" }, System.DateTime.MinValue);
                }
                catch
                {
                }
            }
        }


        // 设置时间改变时重新排程 155 用 ScheduleTimeChangeInitApp155
        public static void ScheduleTimeChangeInitApp(bool enable)
        {
            string exeName = "FMShell.exe";
            if (enable)
            {
                // Same event registration as ScheduleTimeChangeInitApp155, pointed at FMShell.exe.
                MobileNative.MyNotify.RunAppAtEvent(exeName, new string[] { "-init", "-timechange" }, MobileNative.MyNotify.NotificationEvent.EventSystemTimeChanged);
            }
            else
            {
                try
                {
                    MobileNative.MyNotify.RunAppAtEvent(exeName, new string[] { "-init", "-timechange" }, MobileNative.MyNotify.NotificationEvent.None);
                }
                catch
                {
                }
            }
        }


        // 设置开机启动重新排程
        public static void ShortcutStartupInitApp(bool enable)
        {

            // Source copy in the application folder; modulePath is the copy the start-up shortcut
            // points at.
            string exeName = Path.Combine(GetAppPath(), "FMShell.exe");
            
            string modulePath = "\\Windows\\FMShell.exe";
            var lnk = System.Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\addintimer.lnk";


            if (enable)
            {
                if (File.Exists(modulePath))
                {
                    // Replaces the \Windows copy when its last-write time differs from the source
                    // in either direction.
                    if (File.GetLastWriteTime(modulePath) != File.GetLastWriteTime(exeName))
                    {
                        File.Delete(modulePath);
                        File.Copy(exeName, modulePath);
                    }
                }
                else
                {
                    File.Copy(exeName, modulePath);
                }

                // An existing shortcut is left as it is, with whatever target and arguments it
                // already has.
                if (!File.Exists(lnk))
                {
                    MobileNative.Shortcut.CreateShortcut(lnk, modulePath, new string[] { "-init", "-startup" });
                }
            }
            else
            {

                // Disabling removes both the copied program and the shortcut when present.
                if (File.Exists(modulePath))
                {
                    File.Delete(modulePath);
                }
                if (File.Exists(lnk))
                {
                    File.Delete(lnk);
                }
            }
        }

        /// <summary>
        /// Converts DayOfWeek to a Monday-first index 0..6, so Sunday reads days[6]; days needs at
        /// least seven entries.
        /// </summary>
        private static bool TimerTodayState(bool[] days, DayOfWeek dayOfWeek)
        {
            int index = 0;
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday:
                    index = 0;
                    break;
                case DayOfWeek.Tuesday:
                    index = 1;
                    break;
                case DayOfWeek.Wednesday:
                    index = 2;
                    break;
                case DayOfWeek.Thursday:
                    index = 3;
                    break;
                case DayOfWeek.Friday:
                    index = 4;
                    break;
                case DayOfWeek.Saturday:
                    index = 5;
                    break;
                case DayOfWeek.Sunday:
                    index = 6;
                    break;
            }
            return days[index];
        }

        /// <summary>
        /// Returns the folder of the executing assembly, from its Location: CodeBase can be a
        /// file:/// URI with no backslash in it.
        /// </summary>
        public static string GetAppPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        #region Timer Settring

        /// <summary>
        /// Builds the display text from all timers, stores it as PluginDisplayText, then posts
        /// ADDINTIMER_UPDATE to the plugin; storing first means the text is already saved when the
        /// message is posted.
        /// </summary>
        public static void ModifyPluginText(TimerStruct[] ts)
        {
            ScheduleTimerCtrl.PluginTextCreator ptc = new PluginTextCreator(ts);
            SettingFile.SetSettingString("PluginDisplayText", ptc.CreatePluginText());
            TodayPluginCtrl.PostTodayWindowMessage(PluginName, ADDINTIMER_UPDATE);
        }
        

        #endregion

        #region Install & Delete Timer.dll
        /// <summary>
        /// Shows a message and stops when the plugin is already registered; otherwise copies the
        /// DLL from the application folder into \Windows, overwriting any old copy, registers it
        /// and refreshes the Today screen.
        /// </summary>
        public static void InstallTimerPlugin()
        {
            if (TodayPluginCtrl.IsInstallPlugin(ScheduleTimerCtrl.PluginName))
            {
                System.Windows.Forms.MessageBox.Show("桌面插件已经安装！", "信息");
                return;
            }
            string tempDLLName = System.IO.Path.Combine(GetAppPath(), ScheduleTimerCtrl.PluginDLLName);
            string tempDestPath = System.IO.Path.Combine(@"\Windows", ScheduleTimerCtrl.PluginDLLName);
            File.Copy(tempDLLName, tempDestPath, true);
            TodayPluginCtrl.InstallPlugin(ScheduleTimerCtrl.PluginName, ScheduleTimerCtrl.PluginDLLName, 4, 10, 2, 1);
            TodayPluginCtrl.PostTodayScreenUpdate();
        }

        /// <summary>
        /// Unregisters the plugin and refreshes the screen before deleting the DLL; throws if the
        /// file still exists after DeleteFile's retries.
        /// </summary>
        public static void UninstallTimersPlugin()
        {
            TodayPluginCtrl.UninstallPlugin(ScheduleTimerCtrl.PluginName);
            TodayPluginCtrl.PostTodayScreenUpdate();
            string tempDLLName = System.IO.Path.Combine(@"\Windows", PluginDLLName);
            if (!DeleteFile(tempDLLName))
            {
                throw new Exception("File not Deleted!");
            }
        }

        /// <summary>
        /// Tries up to 8000 / 500 = 16 times, sleeping 500 ms after each failure, about eight
        /// seconds in all; true as soon as the file is gone or deleted, with exceptions swallowed.
        /// </summary>
        private static bool DeleteFile(string dllName)
        {
            int nTimesOut = 8;
            bool result = false;
            for (int i = 0; i < (nTimesOut * 1000) / 500; i++)
            {
                try
                {
                    if (File.Exists(dllName))
                        File.Delete(dllName);
                    result = true;

                    break;
                }
                catch { }

                System.Threading.Thread.Sleep(500);
            }
            return result;
        }

        #endregion


    }
}
