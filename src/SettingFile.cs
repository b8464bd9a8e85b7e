/*
 * Keeps the add-in's settings and timers in the registry under HKEY_LOCAL_MACHINE. Loose settings
 * are values of a Settings key, and each timer is a subkey of a Timers key named after its class
 * and identity. Typed Read and Write helpers store ints, bools, dates and seven-day masks, mostly
 * as strings, and read them back with a default for each missing value. ReadSettings and ReadTimer
 * rebuild the timer subclasses, choosing fields by the key-name prefix, and WriteTimer mirrors
 * them. AddTimer, ModifyTimer, ModifyTimerState and GetTimer pair storage with ScheduleTimerCtrl
 * scheduling, and GetTimer retires one-shot timers once they fire. A size-capped log file and a
 * few XML node helpers sit alongside.
 */
using System.Text;
using System.IO;
using System.Collections;
using System;
using System.Reflection;
using MobileNative;
using System.Xml;

namespace TimerStructs
{
    /// <summary>
    /// All members are static, and lastTimerIdentity is the only shared state. Most public methods
    /// open the key they need from HKEY_LOCAL_MACHINE and close it before returning. The internal
    /// Read and Write helpers instead take a key that is already open and leave closing it to the
    /// caller.
    /// </summary>
    public class SettingFile
    {
        #region 每步执行结果的保存设置(LogFile)

        public static string ExeFilePath
        {
            get
            {
                // The folder that holds the executing assembly, without a trailing backslash.
                // CodeBase can be a file:/// URI with no backslash in it, so Location is used.
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        /// <summary>
        /// Built by plain concatenation onto ExeFilePath with a backslash separator, so
        /// settings.xml lives beside the executing assembly.
        /// </summary>
        public static string SettingFileName
        {
            get { return ExeFilePath + @"\settings.xml"; }
        }

        public static string LogFileName
        {
            get { return ExeFilePath + @"\Log.txt"; }
        }

        /// <summary>
        /// Appends one line to Log.txt in the program folder. Once the file is over 10000 bytes it
        /// is deleted first, so the log starts again from this line instead of growing. Any I/O
        /// error is swallowed, so logging never throws to the caller.
        /// </summary>
        public static void WriteLog(string log)
        {
            StreamWriter sw = null;
            try
            {
                if (File.Exists(LogFileName))
                {
                    FileInfo fi = new FileInfo(LogFileName);
                    if (fi.Length > 10000)
                        File.Delete(LogFileName);
                }
                sw = new StreamWriter(LogFileName, true);
                sw.WriteLine(log);
                sw.Close();
            }
            catch
            {
            }
            finally
            {
                if (sw != null)
                    sw.Close();
            }
        }

        #endregion

        #region 私有方法

        #region 读方法
        /// <summary>
        /// 取字符串配置在Registry中
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        internal static string ReadString(IntPtr key, string propertyName, string defaultValue)
        {
            // A missing value, or one whose text is empty, gives defaultValue. Otherwise the
            // stored value must be a string, as WriteString stores it, or the cast throws.
            object obj = Registry.GetValue(key, propertyName);
            if (obj == null || obj.ToString().Length == 0)
                return defaultValue;
            return (string)obj;
        }
        /// <summary>
        /// 读取字符串数组（多个字符串组装成的，用字符表示分隔，读回后进行拆包）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        internal static string[] ReadStrings(IntPtr key, string propertyName, char separator)
        {
            // A missing or empty value gives null, not an empty array, so callers such as the SMS
            // reader must allow a null result. With ';' as separator, a stored "a;b" gives
            // {"a","b"}.
            object oStrs = Registry.GetValue(key, propertyName);
            if (oStrs == null || oStrs.ToString().Length == 0)
                return null;
            return ((string)oStrs).Split(separator);
        }
        /// <summary>
        /// 取Int值（已经转换为Int，不返回object）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        internal static int ReadInt(IntPtr key, string propertyName, int defaultValue)
        {
            // Parses the value's text, so it reads both the string form WriteInt stores and a raw
            // int from WritePureInt. Non-numeric text makes int.Parse throw.
            object obj = Registry.GetValue(key, propertyName);
            if (obj == null || obj.ToString().Length == 0)
                return defaultValue;
            return int.Parse(obj.ToString());
        }
        /// <summary>
        /// 取Int值（取回的就是惑空物，将其转换为int）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        internal static int ReadPureInt(IntPtr key, string propertyName, int defaultValue)
        {
            // The stored value must already be a boxed int, as WritePureInt writes it. A string
            // such as WriteInt stores makes this cast throw.
            object obj = Registry.GetValue(key, propertyName);
            if (obj == null || obj.ToString().Length == 0)
                return defaultValue;
            return (int)obj;
        }
        /// <summary>
        /// 取DateTime值（是用GetDateTimeString将DateTime值转换后再按字符形式存储的）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        internal static DateTime ReadDateTime(IntPtr key, string propertyName, DateTime defaultValue)
        {
            // Expects the comma-separated form from GetDateTimeString. Callers pass DateTime.Now
            // as the default, so a missing date reads as the moment of reading.
            object obj = Registry.GetValue(key, propertyName);
            if (obj == null || obj.ToString().Length == 0)
                return defaultValue;
            return GetDateTime((string)obj);
        }
        /// <summary>
        /// 取bool值（已经转换为bool了，不返回object）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        internal static bool ReadBool(IntPtr key, string propertyName, bool defaultValue)
        {
            // bool.Parse accepts "True" or "False" in any case, which is what WriteBool stores
            // through bool.ToString. The value must be a string for the cast.
            object obj = Registry.GetValue(key, propertyName);
            if (obj == null || obj.ToString().Length == 0)
                return defaultValue;
            return bool.Parse((string)obj);
        }
        /// <summary>
        /// 取一周7天的设置情况（true/false）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        internal static bool[] ReadBools(IntPtr key, string propertyName)
        {
            // Every day defaults to true, so a timer with no WeekDays value runs on all seven
            // days. When a value exists, SetDays overwrites this array in place.
            bool[] defaultValue = new bool[7] { true, true, true, true, true, true, true };
            object obj = Registry.GetValue(key, propertyName);
            if (obj == null || obj.ToString().Length == 0)
                return defaultValue;
            SetDays((string)obj, ref defaultValue);
            return defaultValue;
        }

        #endregion

        #region 写方法

        /// <summary>
        /// 写入字符串数组（需要组装）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        /// <param name="strs"></param>
        /// <param name="separator"></param>
        internal static void WriteStrings(IntPtr key, string propertyName, string[] strs, char separator)
        {
            string pstrs = "";
            foreach (string s in strs ?? new string[0])
            {
                // Every element gets a separator and the last one is trimmed off below, so
                // {"a","b"} with ';' becomes "a;b". A null or empty array is stored as an empty
                // string, which ReadStrings gives back as null.
                pstrs += s + separator;
            }
            Registry.SetValue(key, propertyName, pstrs.Length == 0 ? "" : pstrs.Substring(0, pstrs.Length - 1));
        }
        /// <summary>
        /// 写入字符串
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        internal static void WriteString(IntPtr key, string propertyName, string value)
        {
            Registry.SetValue(key, propertyName, value);
        }
        /// <summary>
        /// 写入Int（已经是int值）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        internal static void WriteInt(IntPtr key, string propertyName, int value)
        {
            // Stores the number as text, which ReadInt parses back. ReadPureInt cannot read this
            // form.
            Registry.SetValue(key, propertyName, value.ToString());
        }
        /// <summary>
        /// 写入Int（已将int转换为惑空物）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        internal static void WritePureInt(IntPtr key, string propertyName, int value)
        {
            // Stores a raw int, which both ReadPureInt and ReadInt can read back.
            Registry.SetValue(key, propertyName, value);
        }
        /// <summary>
        /// 写入Bool（已经是bool）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        internal static void WriteBool(IntPtr key, string propertyName, bool value)
        {
            // bool.ToString gives "True" or "False", which matches bool.Parse in ReadBool.
            Registry.SetValue(key, propertyName, value.ToString());
        }
        /// <summary>
        /// 写入一周7天的设置情况
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        internal static void WriteBools(IntPtr key, string propertyName, bool[] value)
        {
            // Seven flags become "True,False,…," with a trailing comma. SetDays tolerates this
            // because it reads only as many entries as its array holds.
            Registry.SetValue(key, propertyName, GetDaysString(value));
        }
        /// <summary>
        /// 写入DateTime（DateTime值进行了转换，因为不直接支持）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        internal static void WriteDateTime(IntPtr key, string propertyName, DateTime value)
        {
            // The date is stored as six comma-separated numbers by GetDateTimeString, so
            // milliseconds are lost on the round trip.
            Registry.SetValue(key, propertyName, GetDateTimeString(value));
        }
        #endregion

        #endregion

        #region 设置属性取值

        /// <summary>
        /// Copies the common fields from an XML timer element. Its children title, hour, min, state
        /// and days must all exist, because a missing child makes SelectSingleNode return null and
        /// the InnerText access throw. Days is updated in place from the comma list, as ReadBools
        /// does.
        /// </summary>
        private static void SetTimerStructProperty(XmlNode tsNode, TimerStruct ts)
        {
            ts.Title = tsNode.SelectSingleNode("title").InnerText;
            ts.Hour = int.Parse(tsNode.SelectSingleNode("hour").InnerText);
            ts.Min = int.Parse(tsNode.SelectSingleNode("min").InnerText);
            ts.State = bool.Parse(tsNode.SelectSingleNode("state").InnerText);
            SetDays(tsNode.SelectSingleNode("days").InnerText, ref ts.Days);
        }

        #endregion

        #region Setting
        /// <summary>
        /// Opens the Settings key only for this read and closes it before converting. A missing key
        /// or value gives defaultValue. Any stored type comes back through ToString, so an int
        /// written by SetSettingInt reads back as its digits.
        /// </summary>
        public static string GetSettingString(string settingName, string defaultValue)
        {
            String timerKeyPath = @"Software\ValdaNix\AddinTimer\Settings";
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
            if (key == IntPtr.Zero)
                return defaultValue;
            object settingObject = Registry.GetValue(key, settingName);
            Registry.CloseKey(key);
            if (settingObject == null)
                return defaultValue;
            return settingObject.ToString();
        }
        /// <summary>
        /// Creates the Settings key on first use, then stores the text unchanged.
        /// </summary>
        public static void SetSettingString(string settingName, string value)
        {
            String timerKeyPath = @"Software\ValdaNix\AddinTimer\Settings";
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
            if (key == IntPtr.Zero)
                key = Registry.CreateKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
            Registry.SetValue(key, settingName, value);
            Registry.CloseKey(key);
        }

        /// <summary>
        /// Casts the raw value, so it pairs with SetSettingInt, which stores a raw int. A value
        /// written by SetSettingString makes the cast throw.
        /// </summary>
        public static int GetSettingInt(string settingName, int defaultValue)
        {
            String timerKeyPath = @"Software\ValdaNix\AddinTimer\Settings";
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
            if (key == IntPtr.Zero)
                return defaultValue;
            object settingObject = Registry.GetValue(key, settingName);
            Registry.CloseKey(key);
            if (settingObject == null)
                return defaultValue;
            return (int)settingObject;
        }
        /// <summary>
        /// Parses the text form, so it reads "True" or "False" stored with SetSettingString.
        /// </summary>
        public static bool GetSettingBool(string settingName, bool defaultValue)
        {
            String timerKeyPath = @"Software\ValdaNix\AddinTimer\Settings";
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
            if (key == IntPtr.Zero)
                return defaultValue;
            object settingObject = Registry.GetValue(key, settingName);
            Registry.CloseKey(key);
            if (settingObject == null)
                return defaultValue;
            return bool.Parse(settingObject.ToString());
        }
        /// <summary>
        /// Returns true when the Settings key does not exist, since there is nothing to delete. It
        /// returns false only when a registry call throws.
        /// </summary>
        public static bool DeleteSetting(string settingName)
        {
            try
            {
                String timerKeyPath = @"Software\ValdaNix\AddinTimer\Settings";
                IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
                if (key == IntPtr.Zero)
                    return true;
                // A setting is a value of the Settings key, as SetSettingString and SetSettingInt
                // store it. The Settings key stays open if DeleteValue throws.
                Registry.DeleteValue(key, settingName);
                Registry.CloseKey(key);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Stores a raw int, the form GetSettingInt casts back.
        /// </summary>
        public static void SetSettingInt(string settingName, int value)
        {
            String timerKeyPath = @"Software\ValdaNix\AddinTimer\Settings";
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
            if (key == IntPtr.Zero)
                key = Registry.CreateKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
            Registry.SetValue(key, settingName, value);
            Registry.CloseKey(key);
        }

        #endregion

        #region Timer

        /// <summary>
        /// 取Timer的KeyName名称（)
        /// </summary>
        /// <param name="style"></param>
        /// <param name="identity"></param>
        /// <returns></returns>
        private static String GetTimerKeyName(String style, String identity)
        {
            // A subkey name under Timers is the style, a dash and the identity, for example
            // Alarm-12345678901. GetTimerStyle and GetTimerIdentity split the name at the first
            // dash.
            return String.Format("{0}-{1}", style, identity);
        }
        /// <summary>
        /// Uses the runtime class name as the style. That name must be one of the cases ReadTimer
        /// switches on, or the timer cannot be read back.
        /// </summary>
        private static String GetTimerKeyName(TimerStruct ts)
        {
            return String.Format("{0}-{1}", ts.GetType().Name, ts.Identity);
        }
        /// <summary>
        /// 从Timer的KeyName名称分析出类型style
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private static string GetTimerStyle(string timerKeyName)
        {
            // Only the first dash counts, so the identity part may contain dashes but the style
            // may not.
            return timerKeyName.Substring(0, timerKeyName.IndexOf(@"-"));
        }

        /// <summary>
        /// 从Timer的KeyName名称分析出timer创建标识identity
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private static string GetTimerIdentity(string timerKeyName)
        {
            // With no dash, IndexOf gives -1, and the +1 makes this return the whole name.
            return timerKeyName.Substring(timerKeyName.IndexOf(@"-") + 1);
        }

        /// <summary>
        /// The last identity CreateTimerIdentity handed out in this process. It starts at 0, so the
        /// first call takes the ticks prefix unchanged. It is not stored anywhere, so it does not
        /// carry over to a new process.
        /// </summary>
        private static long lastTimerIdentity = 0;
        /// <summary>
        /// 创建一个新的Identity
        /// </summary>
        /// <returns></returns>
        private static string CreateTimerIdentity()
        {
            // The identity is the first 11 digits of DateTime.Now.Ticks. With ticks at 18 digits,
            // the 11-digit prefix changes about every 10^7 ticks, which is roughly once a second.
            // A timer added within the same second as the last one takes the next number up, so
            // that it gets a key name of its own.
            long identity = long.Parse(DateTime.Now.Ticks.ToString().Substring(0,11));
            // If two calls in the same second both see the prefix 63800000000, the first returns
            // 63800000000 and the second returns 63800000001.
            lastTimerIdentity = Math.Max(identity, lastTimerIdentity + 1);
            return lastTimerIdentity.ToString();
        }

        /// <summary>
        /// 取所有Timer配置（配置已经按从小到大放序了）
        /// </summary>
        /// <returns></returns>
        public static TimerStruct[] ReadSettings()
        {
            // Returns null, not an empty array, when the Timers key is missing or has no subkeys.
            String timerKeyPath = @"Software\ValdaNix\AddinTimer\Timers";
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
            if (key == IntPtr.Zero)
                return null;
            ArrayList keys = Registry.GetSubKeyNames(key);
            if (keys == null || keys.Count == 0)
            {
                Registry.CloseKey(key);
                return null;
            }
            ArrayList timerList = new ArrayList();
            ArrayList timerOrderList = new ArrayList();
            TimerStruct ts=null;
            foreach (String timerKeyName in keys)
            {
                // Each subkey name must start with a known timer class name. Otherwise ReadTimer
                // throws, and nothing here catches it, so the whole read throws.
                ts = ReadTimer(key, timerKeyName);
                if (ts != null)
                {
                    timerList.Add(ts);
                    timerOrderList.Add(ts.Order);
                }
            }
            Registry.CloseKey(key);
            // Only the Order numbers are sorted, then matched back to timers, so the result is in
            // ascending Order. With orders {3,1,3}, the sorted list is {1,3,3}. Slot 0 takes the
            // Order 1 timer and slot 1 the first Order 3 timer left in timerList. Removing that
            // timer lets slot 2 take the other one, so duplicate orders are all kept. Timers with
            // no stored Order read -1 and come first.
            timerOrderList.Sort();
            TimerStruct[] timers = new TimerStruct[timerOrderList.Count];
            for (int i = 0; i < timerOrderList.Count; i++)
            {
                foreach (TimerStruct tts in timerList)
                {
                    if (tts.Order == (int)timerOrderList[i])
                    {
                        timers[i] = tts;
                        // Removing an item inside the foreach works here only because the break
                        // leaves that loop at once.
                        timerList.Remove(tts);
                        break;
                    }
                }
            }
            return timers;
        }
        /// <summary>
        /// 读取时钟设置
        /// </summary>
        /// <param name="style"></param>
        /// <param name="identity">原来是用hour+min作为分类标示符，现在已经用identity作为标识符代替</param>
        /// <returns></returns>
        private static TimerStruct ReadTimer(String style, String identity)
        {
            // Opens Timers just for this lookup. Any exception, including an unknown style or a
            // malformed stored value, is swallowed and gives null, which GetTimer treats as no
            // timer.
            TimerStruct ts = null;
            try
            {
                String timerKeyPath = @"Software\ValdaNix\AddinTimer\Timers";
                IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
                if (key == IntPtr.Zero)
                    return null;
                ts = ReadTimer(key, GetTimerKeyName(style, identity));
                Registry.CloseKey(key);
            }
            catch
            {
            }
            return ts;
        }
        /// <summary>
        /// 读取时钟设置
        /// </summary>
        /// <param name="rootKey"></param>
        /// <param name="timerName">时钟KeyName,格式是TypeName-Hour:Min</param>
        /// <returns></returns>
        private static TimerStruct ReadTimer(IntPtr rootKey, string timerName)
        {
            IntPtr key = Registry.OpenKey(rootKey, timerName);
            TimerStruct ts = null;
            //KeyName中取出类型
            // The prefix before the first dash must equal the timer class name written by
            // GetTimerKeyName(TimerStruct). A name with no dash makes IndexOf return -1, and
            // Substring then throws.
            switch (GetTimerStyle(timerName))
            {
                // Each default applies to a single missing value, so a subkey that lacks newer
                // fields still loads. For example, RingRepeat becomes 3 and VibrateOpenMisec
                // becomes 600.
                case "Alarm":
                    Alarm alarm = new Alarm();
                    ts = alarm;
                    alarm.IsRing = ReadBool(key, "IsRing", true);
                    alarm.RingFileName = ReadString(key, "RingFileName", "");
                    alarm.RingRepeat = ReadInt(key, "RingRepeat", 3);
                    alarm.RingRepeatInterval = ReadInt(key, "RingRepeatInterval", 3);
                    alarm.IsRingSlow = ReadBool(key, "IsRingSlow", false);
                    alarm.RingSlowSec = ReadInt(key, "RingSlowSec", 3);
                    alarm.IsUseCustomVolume = ReadBool(key, "IsUseCustomVolume", false);
                    alarm.RingVolume = ReadInt(key, "RingVolume", 0);
                    alarm.IsDisableDeviceSleep = ReadBool(key, "IsDisableDeviceSleep", true);
                    alarm.IsVibrate = ReadBool(key, "IsVibrate", false);
                    alarm.VibrateType = ReadInt(key, "VibrateType", 0);
                    alarm.VibrateFixSec = ReadInt(key, "VibrateFixSec", 5);
                    alarm.VibrateFirstSec = ReadInt(key, "VibrateFirstSec", 5);
                    alarm.VibrateOpenMisec = ReadInt(key, "VibrateOpenMisec", 600);
                    alarm.VibrateStopMisec = ReadInt(key, "VibrateStopMisec", 400);
                    alarm.IsLed = ReadBool(key, "IsLed", false);
                    alarm.LedSec = ReadInt(key, "LedSec", 5);
                    alarm.NapTimeMin = ReadInt(key, "NapTimeMin", 5);
                    alarm.IsAutoClose = ReadBool(key, "IsAutoClose", true);
                    alarm.IsDisableClose = ReadBool(key, "IsDisableClose", true);
                    alarm.IsMaxMin = ReadBool(key, "IsMaxMin", false);
                    alarm.MaxMin = ReadInt(key, "MaxMin", 5);
                    break;
                case "FlightMode":
                    FlightMode flightMode = new FlightMode();
                    ts = flightMode;
                    flightMode.TurnState = ReadBool(key, "TurnState", true);
                    flightMode.IsWaitingForm = ReadBool(key, "IsWaitingForm", true);
                    flightMode.WaitingSec = ReadInt(key, "WaitingSec", 8);
                    break;
                case "BlueTooth":
                    BlueTooth bluetooth = new BlueTooth();
                    ts = bluetooth;
                    bluetooth.TurnState = ReadBool(key, "TurnState", true);
                    bluetooth.IsWaitingForm = ReadBool(key, "IsWaitingForm", true);
                    bluetooth.WaitingSec = ReadInt(key, "WaitingSec", 8);
                    break;
                case "SMS":
                    SMS sms = new SMS();
                    ts = sms;
                    // Phones is null when no numbers were stored.
                    sms.Phones = ReadStrings(key, "Phones", ';');
                    sms.Message = ReadString(key, "Message", "");
                    sms.IsRequireReturn = ReadBool(key, "IsRequireReturn", false);
                    break;
                case "Reset":
                    Reset reset = new Reset();
                    ts = reset;
                    reset.IsWaitingForm = ReadBool(key, "IsWaitingForm", true);
                    reset.WaitingSec = ReadInt(key, "WaitingSec", 8);
                    break;
                case "HourRing":
                    HourRing hourRing = new HourRing();
                    ts = hourRing;
                    hourRing.IsFixFile = ReadBool(key, "IsFixFile", true);
                    hourRing.RingFile = ReadString(key, "RingFile", "");
                    hourRing.RingPath = ReadString(key, "RingPath", "");
                    hourRing.EndHour = ReadInt(key, "EndHour", 0);
                    hourRing.EndMin = ReadInt(key, "EndMin", 0);
                    break;
                case "RunApp":
                    RunApp runApp = new RunApp();
                    ts = runApp;
                    runApp.AppFileName = ReadString(key, "AppFileName", "");
                    runApp.Param = ReadString(key, "Param", "");
                    runApp.IsRunAtBack = ReadBool(key, "IsRunAtBack", true);
                    break;
            }
            // Reached with ts null only when the prefix matched no case. The style and identity
            // overload swallows this exception, but ReadSettings does not.
            if (ts == null)
                throw new Exception("...");

            // A missing Order reads as -1, which ReadSettings sorts ahead of every stored order.
            ts.Order = ReadInt(key, "Order", -1);
            int typeIndex = timerName.IndexOf("-");
            // Older key names carried the time instead of an identity. For Alarm-07:30, typeIndex
            // is 5 and hourIndex is 8, so Hour comes from the two characters at index 6, giving 7,
            // and Min from the text after the colon, giving 30. Such timers get an empty Identity.
            // A name without a colon takes Hour and Min from stored values and uses the text after
            // the dash as Identity.
            int hourIndex = timerName.IndexOf(@":");
            //兼容以前的版本
            if (hourIndex > 0)
            {
                ts.Hour = int.Parse(timerName.Substring(typeIndex + 1, hourIndex - typeIndex - 1));
                ts.Min = int.Parse(timerName.Substring(hourIndex + 1));
                ts.Identity = "";
            }
            else
            {
                ts.Hour = ReadInt(key, "Hour", 0);
                ts.Min = ReadInt(key, "Min", 0);
                ts.Identity = GetTimerIdentity(timerName);
            }

            ts.State = ReadBool(key, "State", true);
            ts.Title = ReadString(key, "Title", "");
            // A missing Type, or one GetTimerType does not know, falls back to Week.
            ts.Type = GetTimerType(ReadString(key, "Type", "Week"));
            ts.Days = ReadBools(key, "WeekDays");
            // Dates default to the moment of reading, so a timer saved without them behaves as if
            // its date were now.
            ts.OnceDate = ReadDateTime(key, "OnceDate", DateTime.Now);
            ts.Interval = ReadInt(key, "IntervalDays", 1);
            ts.IntervalStartDate = ReadDateTime(key, "IntervalStartDate", DateTime.Now);
            ts.BKTMin = ReadInt(key, "BKTMin", 0);
            ts.IsBKTStartNow = ReadBool(key, "BKTStartNow", false);
            ts.BTKStartDate = ReadDateTime(key, "BTKStartDate", DateTime.Now);
            Registry.CloseKey(key);

            return ts;
        }

        private static TimerType GetTimerType(string typeStr)
        {
            // Matching is on the trimmed lower-case text, so enum names written by
            // TimerType.ToString, such as BackTime, map back regardless of case. Anything else
            // becomes Week.
            typeStr = typeStr.Trim().ToLower();
            switch (typeStr)
            {
                case "week":
                    return TimerType.Week;
                case "once":
                    return TimerType.Once;
                case "interval":
                    return TimerType.Interval;
                case "backtime":
                    return TimerType.BackTime;
            }
            return TimerType.Week;
        }
        /// <summary>
        /// 刪除所有TIEMR项
        /// </summary>
        public static void DeleteAllTimer()
        {
            // Removes the Timers subkey from its parent. A later ReadSettings then returns null,
            // and the next WriteTimer creates the key again. Nothing here unschedules the timers.
            String keyPath = @"Software\ValdaNix\AddinTimer";
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), keyPath);
            if (key == IntPtr.Zero)
                return;
            Registry.DeleteKey(key, "Timers");
            Registry.CloseKey(key);
        }
        /// <summary>
        /// 删除指定TIMER
        /// </summary>
        /// <param name="ts"></param>
        public static void DeleteTimer(TimerStruct ts)
        {
            // The key name comes from the class name and Identity, so ts must carry the identity
            // it was stored under. Scheduling is left to the caller.
            String timerKeyPath = @"Software\ValdaNix\AddinTimer\Timers";
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
            if (key == IntPtr.Zero)
                return;
            Registry.DeleteKey(key, GetTimerKeyName(ts));
            Registry.CloseKey(key);
        }

        /// <summary>
        /// 升级以前的Timer（由用Hour:Min作为Timers名称主键到用Style+Identity作为主键）
        /// </summary>
        public static void UpgradeTimer(TimerStruct[] tss)
        {
            // The stored program version decides which steps run, and CompareVersion returning -1
            // means the stored version is older than the one named. The two blocks are
            // independent, so a very old install runs the plugin step first and the key migration
            // after it.
            String version = PublicSettings.Instance.TimerVersion;

            //升级用作防止误报的进程名
            if (PublicSettings.CompareVersion(version, "2.0.3.0") == -1)
            {
                // Drops notifications registered for these process names before startup handling
                // and the plugin are redone.
                MyNotify.RemoveNotificationsByApplicationName(new string[]{
                    "FMShell.exe", "FMCtrl.exe","AlmCtrl.exe"});

                //先取消开机启动，再恢复，以便升级过程之文件
                ScheduleTimerCtrl.ShortcutStartupInitApp(false);

                //升级插入式插件（插件文件名启用随机版本号，因为以前插件文件总是被占用，无法删除）
                try
                {
                    // The plugin is reinstalled only if it is already installed. Any error is
                    // ignored so the rest of the upgrade still runs.
                    if (TodayPluginCtrl.IsInstallPlugin(ScheduleTimerCtrl.PluginName))
                    {
                        ScheduleTimerCtrl.UninstallTimersPlugin();
                        ScheduleTimerCtrl.InstallTimerPlugin();
                    }
                }
                catch
                {
                }
            }


            if (PublicSettings.CompareVersion(version, "1.5.6.0") == -1)
            {
                // Moves each timer from its old time-based key name to a style-plus-identity name.
                // The old name is rebuilt with a two-digit hour and minute, for example
                // FlightMode-07:05, and deleted. The timer is then written again under a fresh
                // identity and rescheduled. tss must hold the timers as read before the move, with
                // Hour and Min taken from the old names.
                String timerKeyPath = @"Software\ValdaNix\AddinTimer\Timers";
                IntPtr rootKey = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
                foreach (TimerStruct ts in tss)
                {
                    String deletekeyName = String.Format(@"{0}-{1:d2}:{2:d2}", ts.GetType().Name, ts.Hour, ts.Min);
                    Registry.DeleteKey(rootKey, deletekeyName);
                    // Identities are found by probing, and each timer is written before the next
                    // probe, so no two timers get the same number.
                    ts.Identity = GetNextNewTimerIdentity(rootKey, ts.GetType().Name);
                    WriteTimer(rootKey, ts);
                    ScheduleTimerCtrl.ScheduleTimer(ts, true, null);
                }
                Registry.CloseKey(rootKey);
            }

        }
        /// <summary>
        ///持久升级方案，取得一个尚未被占用的Identity
        /// </summary>
        /// <returns></returns>
        private static string GetNextNewTimerIdentity(IntPtr rootKey, string style)
        {
            // Scans upward from a fixed 11-digit start until no subkey named style-id exists, then
            // returns that id. The loop ends only when it finds a free name. If 60000000000 and
            // 60000000001 are taken, it returns 60000000002.
            long id = 60000000000;
            while (true)
            {
                String keyName = style + "-" + id.ToString();
                IntPtr key = Registry.OpenKey(rootKey, keyName);
                if (key == IntPtr.Zero)
                    return id.ToString();
                Registry.CloseKey(key);
                id++;
            }
        }
        /// <summary>
        /// 更改TIMER顺序
        /// </summary>
        /// <param name="ts"></param>
        /// <param name="order"></param>
        public static void ModifyTimerOrder(TimerStruct ts, int order)
        {
            // Opens the timer's own subkey by its full path and rewrites only Order, leaving the
            // other stored fields and the schedule alone. The subkey must already exist, because
            // it is not created here.
            String timerKeyPath = @"Software\ValdaNix\AddinTimer\Timers\" + GetTimerKeyName(ts);
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
            WriteInt(key, "Order", order);
            Registry.CloseKey(key);
        }
        /// <summary>
        /// 添加一个新的TIMER项
        /// </summary>
        /// <param name="ts"></param>
        public static void AddTimer(TimerStruct ts)
        {
            // The identity is set first because WriteTimer builds the subkey name from it. Only
            // after writing is the timer scheduled as on.
            ts.Identity = CreateTimerIdentity();
            WriteTimer(ts);
            ScheduleTimerCtrl.ScheduleTimer(ts,true);
        }

        /// <summary>
        /// 修改指定TIMER的项
        /// </summary>
        /// <param name="ts"></param>
        public static void ModifyTimer(TimerStruct ts, TimerStruct oldts)
        {
            // The new settings are written to the subkey named by ts. oldts is used only to cancel
            // the old schedule before ts is scheduled, so the two should share class and Identity,
            // or the old subkey stays in the registry.
            WriteTimer(ts);
            ScheduleTimerCtrl.ScheduleTimer(oldts, false);
            ScheduleTimerCtrl.ScheduleTimer(ts, true);
        }
        /// <summary>
        /// 修改指定TIMER的状态
        /// </summary>
        /// <param name="ts"></param>
        public static void ModifyTimerState(TimerStruct ts, bool state)
        {
            // Unschedules using the current state before changing it. Then only the State value is
            // written, and the timer is scheduled again with the new state.
            ScheduleTimerCtrl.ScheduleTimer(ts, false);
            ts.State = state;
            string timerKeyPath = @"Software\ValdaNix\AddinTimer\Timers\" + GetTimerKeyName(ts);
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
            WriteBool(key, "State", ts.State);
            Registry.CloseKey(key);
            ScheduleTimerCtrl.ScheduleTimer(ts, true);
        }
        /// <summary>
        /// 写入一个TIMER
        /// </summary>
        /// <param name="ts"></param>
        private static void WriteTimer(TimerStruct ts)
        {
            // IntPtr.Zero tells WriteTimer to open and close the Timers key itself.
            WriteTimer(IntPtr.Zero, ts);
        }
        /// <summary>
        /// 写入一个时钟设置
        /// </summary>
        /// <param name="rootKey"></param>
        /// <param name="ts"></param>
        public static void WriteTimer(IntPtr rootKey, TimerStruct ts)
        {
            if (ts == null)
                return;
            // needClose records that this call opened rootKey, and only then is it closed. A key
            // passed in, as WriteSettings and UpgradeTimer do, stays open for the caller.
            bool needClose = false;
            //开头不等于0，说明是FALSE，也就是说之前明确用到根键
            if (rootKey == IntPtr.Zero)
            {
                String timerKeyPath = @"Software\ValdaNix\AddinTimer\Timers";
                rootKey = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
                if (rootKey == IntPtr.Zero)
                    rootKey = Registry.CreateKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
                needClose = true;
            }

            String timerKeyName = GetTimerKeyName(ts);
            // An existing subkey is written over value by value, so any value not written below
            // keeps what it held.
            IntPtr key = Registry.OpenKey(rootKey, timerKeyName);
            if (key == IntPtr.Zero)
                key = Registry.CreateKey(rootKey, timerKeyName);

            // The class name picks which fields are written, mirroring the cases in ReadTimer. A
            // class not listed gets only the common values.
            switch (ts.GetType().Name)
            {
                case "Alarm":
                    Alarm alarm = ts as Alarm;
                    WriteBool(key, "IsRing", alarm.IsRing);
                    WriteString(key, "RingFileName", alarm.RingFileName);
                    WriteInt(key, "RingRepeat", alarm.RingRepeat);
                    WriteInt(key, "RingRepeatInterval", alarm.RingRepeatInterval);
                    WriteBool(key, "IsRingSlow", alarm.IsRingSlow);
                    WriteInt(key, "RingSlowSec", alarm.RingSlowSec);
                    WriteBool(key, "IsUseCustomVolume", alarm.IsUseCustomVolume);
                    WriteInt(key, "RingVolume", alarm.RingVolume);
                    WriteBool(key, "IsDisableDeviceSleep", alarm.IsDisableDeviceSleep);
                    WriteBool(key, "IsVibrate", alarm.IsVibrate);
                    WriteInt(key, "VibrateType", alarm.VibrateType);
                    WriteInt(key, "VibrateFixSec", alarm.VibrateFixSec);
                    WriteInt(key, "VibrateFirstSec", alarm.VibrateFirstSec);
                    WriteInt(key, "VibrateOpenMisec", alarm.VibrateOpenMisec);
                    WriteInt(key, "VibrateStopMisec", alarm.VibrateStopMisec);
                    WriteBool(key, "IsLed", alarm.IsLed);
                    WriteInt(key, "LedSec", alarm.LedSec);
                    WriteInt(key, "NapTimeMin", alarm.NapTimeMin);
                    WriteBool(key, "IsAutoClose", alarm.IsAutoClose);
                    WriteBool(key, "IsDisableClose", alarm.IsDisableClose);
                    WriteBool(key, "IsMaxMin", alarm.IsMaxMin);
                    WriteInt(key, "MaxMin", alarm.MaxMin);
                    break;
                case "FlightMode":
                    FlightMode fm = ts as FlightMode;
                    WriteBool(key, "TurnState", fm.TurnState);
                    WriteBool(key, "IsWaitingForm", fm.IsWaitingForm);
                    WriteInt(key, "WaitingSec", fm.WaitingSec);
                    break;
                case "BlueTooth":
                    BlueTooth ble = ts as BlueTooth;
                    WriteBool(key, "TurnState", ble.TurnState);
                    WriteBool(key, "IsWaitingForm", ble.IsWaitingForm);
                    WriteInt(key, "WaitingSec", ble.WaitingSec);
                    break;
                case "SMS":
                    SMS sms = ts as SMS;
                    WriteStrings(key, "Phones", sms.Phones, ';');
                    WriteString(key, "Message", sms.Message);
                    WriteBool(key, "IsRequireReturn", sms.IsRequireReturn);
                    break;
                case "Reset":
                    Reset reset = ts as Reset;
                    WriteBool(key, "IsWaitingForm", reset.IsWaitingForm);
                    WriteInt(key, "WaitingSec", reset.WaitingSec);
                    break;
                case "HourRing":
                    HourRing hourRing = ts as HourRing;
                    WriteBool(key, "IsFixFile", hourRing.IsFixFile);
                    WriteString(key, "RingFile", hourRing.RingFile);
                    WriteString(key, "RingPath", hourRing.RingPath);
                    WriteInt(key, "EndHour", hourRing.EndHour);
                    WriteInt(key, "EndMin", hourRing.EndMin);
                    break;
                case "RunApp":
                    RunApp runApp = ts as RunApp;
                    WriteString(key, "AppFileName", runApp.AppFileName);
                    WriteString(key, "Param", runApp.Param);
                    WriteBool(key, "IsRunAtBack", runApp.IsRunAtBack);
                    break;
            }

            // Hour and Min are always stored as values, and ReadTimer uses them for identity-style
            // names.
            WriteInt(key, "Hour", ts.Hour);
            WriteInt(key, "Min", ts.Min);
            WriteInt(key, "Order", ts.Order);
            WriteBool(key, "State", ts.State);
            WriteString(key, "Title", ts.Title);
            // Type is stored as the enum name, which GetTimerType maps back.
            WriteString(key, "Type", ts.Type.ToString());
            WriteBools(key, "WeekDays", ts.Days);
            WriteDateTime(key, "OnceDate", ts.OnceDate);
            WriteInt(key, "IntervalDays", ts.Interval);
            WriteDateTime(key, "IntervalStartDate", ts.IntervalStartDate);
            WriteInt(key, "BKTMin", ts.BKTMin);
            WriteBool(key, "BKTStartNow", ts.IsBKTStartNow);
            WriteDateTime(key, "BTKStartDate", ts.BTKStartDate);

            Registry.CloseKey(key);
            if (needClose)
                Registry.CloseKey(rootKey);
        }

        /// <summary>
        /// 保存TIMER设置
        /// </summary>
        /// <param name="objs"></param>
        /// <returns></returns>
        public static void WriteSettings(TimerStruct[] objs)
        {
            // Opens or creates Timers once and passes it to each WriteTimer, which then leaves it
            // open. Every timer in objs is written, but nothing is deleted, so subkeys for timers
            // not in objs remain.
            String timerKeyPath = @"Software\ValdaNix\AddinTimer\Timers";
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
            if (key == IntPtr.Zero)
                key = Registry.CreateKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), timerKeyPath);
            foreach (TimerStruct ts in objs)
                WriteTimer(key, ts);
            Registry.CloseKey(key);
        }

        #endregion

        #region 辅助数据格式转换

        //字符串转换为时间对象DateTime,使用“,”分隔。
        private static DateTime GetDateTime(string dateTimeString)
        {
            // Expects the six comma-separated numbers GetDateTimeString writes, year first. Fewer
            // parts, non-numbers or an impossible date throw, and only callers that catch are
            // protected.
            string[] timestr = dateTimeString.Split(',');
            int year = int.Parse(timestr[0]);
            int month = int.Parse(timestr[1]);
            int day = int.Parse(timestr[2]);
            int hour = int.Parse(timestr[3]);
            int minute = int.Parse(timestr[4]);
            int second = int.Parse(timestr[5]);
            return new DateTime(year, month, day, hour, minute, second);
        }
        //时间对象转字符串，使用“，”分隔
        private static string GetDateTimeString(DateTime dt)
        {
            // No zero padding and no milliseconds, so a time of 9:05:03 ends in 9,5,3.
            StringBuilder tss = new StringBuilder();
            tss.Append(dt.Year).Append(",");
            tss.Append(dt.Month).Append(",");
            tss.Append(dt.Day).Append(",");
            tss.Append(dt.Hour).Append(",");
            tss.Append(dt.Minute).Append(",");
            tss.Append(dt.Second);
            return tss.ToString();
        }
        //取每星期几的值保存到字符串（由存储框架的类型假设引发）
        private static string GetDaysString(bool[] days)
        {
            // Every flag is followed by a comma, the last one included, so seven days give eight
            // parts on Split, with an empty last part.
            StringBuilder tss = new StringBuilder();
            foreach (bool b in days)
            {
                tss.Append(b.ToString() + ",");
            }
            return tss.ToString();
        }
        //设置每星期几的值从字符串（由存储框架的类型假设引发）
        private static void SetDays(string str, ref bool[] days)
        {
            // Only the exact text "True" sets a day, and any other part, such as "true" or an
            // empty one, clears it. Entries are taken by position, so the string must hold at
            // least days.Length parts.
            string[] strs = str.Split(',');
            for (int i = 0; i < days.Length; i++)
            {
                if (strs.Length != 0)
                {
                    days[i] = strs[i].Equals("True");
                }
            }
        }
        #endregion

        #region 静态方法，第三方调用

        /// <summary>
        /// 取在当天时间内的还没有过的小时数
        /// </summary>
        /// <param name="startHour"></param>
        /// <param name="endHour"></param>
        /// <returns></returns>
        public static int[] GetIntervalHours(int startHour, int endHour)
        {
            int[] value = null;
            int nowHour = DateTime.Now.Hour;
            // The hours after the current one up to endHour, while the current hour is from
            // startHour up to before endHour. With startHour 8, endHour 12 and the current hour 8,
            // the result is {9, 10, 11, 12}, that is endHour - nowHour hours starting at the next
            // hour. Before startHour, or from endHour on, it returns null, meaning no hours are
            // left.
            if (nowHour >= startHour && nowHour < endHour)
            {
                value = new int[endHour - nowHour];
                for (int i = 0; i < value.Length; i++)
                {
                    value[i] = nowHour + 1 + i;
                }
            }
            return value;
        }

        /// <summary>
        /// 取某个时间的TIMER配置
        /// </summary>
        /// <param name="style"></param>
        /// <param name="identity"></param>
        /// <returns></returns>
        public static TimerStruct GetTimer(string style, string identity, bool isJudgeTimerInterval, bool isJudgeOnce)
        {
                // Reads the stored timer, then can reject it when more than two minutes late and
                // can retire it if it is one-shot. The object returned is the one that was read,
                // even if it has just been deleted or disabled, so the caller can still run it.
                TimerStruct ts = ReadTimer(style,identity);
                if (ts == null)
                    return null;
                //判断是否到了闹修时间
                if (isJudgeTimerInterval && !JudgeTimeInterval(ts.Hour, ts.Min))
                {
                    return null;
                }
                //判断是否一次性闹钟
                if (isJudgeOnce)
                {
                    // Once and BackTime timers are retired after firing. The
                    // IsDirectDeleteOnceTimer setting chooses between deleting them outright and
                    // writing them back with State false.
                    if (ts.Type == TimerType.Once || ts.Type == TimerType.BackTime)
                    {
                        //取消TIMER设置
                        if (ts is HourRing)
                        {
                            HourRing hr = ts as HourRing;
                            // An HourRing repeats hourly up to EndHour, so it is retired only when
                            // GetIntervalHours finds no later hour left today.
                            int[] hours = GetIntervalHours(hr.Hour, hr.EndHour);
                            //没有剩余时间了，才删除
                            if (hours == null)
                            {
                                if (PublicSettings.Instance.IsDirectDeleteOnceTimer)
                                    DeleteTimer(ts);
                                else
                                {
                                    ts.State = false;
                                    WriteTimer(ts);
                                }
                            }
                        }
                        else
                        {
                            if (PublicSettings.Instance.IsDirectDeleteOnceTimer)
                                DeleteTimer(ts);
                            else
                            {
                                ts.State = false;
                                WriteTimer(ts);
                            }
                        }

                    }
                    //修改Plugin文本
                    if (TodayPluginCtrl.IsInstallPlugin(ScheduleTimerCtrl.PluginName))
                    {
                        // The plugin text and the notify-window message are refreshed whenever
                        // isJudgeOnce is set, even if the timer was not retired. ReadSettings gives
                        // null once the last timer is deleted.
                        ScheduleTimerCtrl.ModifyPluginText(ReadSettings() ?? new TimerStruct[0]);
                    }
                    //刷新TimerWindow列表（不一定存在的）
                    MessageProcessor.PostMessage("AddinTimer_NotifyWindow", ScheduleTimerCtrl.ADDINTIMER_UPDATE);
                }
                return ts;
        }

        /// <summary>
        /// true表示是允许的时间范围
        /// </summary>
        /// <param name="hour"></param>
        /// <param name="min"></param>
        /// <returns></returns>
        private static bool JudgeTimeInterval(int hour, int min)
        {
            // Compares now with today's hour:min. A timer for 7:30 checked at 7:33 is 3 minutes
            // late, over the 2-minute limit, so it is logged and rejected. Checked at 7:31, or
            // before 7:30 when the span is negative, it passes.
            TimeSpan ts = DateTime.Now - new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, min, 0);
            if (ts.TotalMinutes > 2)
            {
                WriteLog(
                    string.Format("{0} {1} {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), "(Supper 2MIN)"));
                return false;
            }
            return true;
        }

        #endregion

        #region XML文件解释(已经取消)

        /// <summary>
        /// A missing attribute is created through the owner document and appended. An existing one
        /// keeps its place and only gets the new value. A null node is ignored.
        /// </summary>
        public static void AddOrReplaceXmlNodeAttribute(XmlNode xmlNode, string name, string valueStr)
        {
            if (xmlNode == null)
                return;
            XmlAttribute attr = xmlNode.Attributes[name];
            if (attr == null)
            {
                attr = xmlNode.OwnerDocument.CreateAttribute(name);
                attr.Value = valueStr;
                // Append returns the attribute now in the collection, and the final assignment
                // then updates that attribute.
                attr=xmlNode.Attributes.Append(attr);
            }
            attr.Value = valueStr;
        }
        /// <summary>
        /// 为父xmlNode添加子节点,并加属性
        /// </summary>
        /// <param name="parentNode">父节点</param>
        /// <param name="nodeName">添加的节点名称</param>
        /// <param name="attrName">添加的节点属性名称</param>
        /// <param name="attrValue">添加的节点属性值</param>
        /// <returns></returns>
        public static XmlNode AddChildXmlNodeWithAttribute(XmlNode parentNode, string nodeName, string attrName, string attrValue)
        {
            // Any failure, such as a null parent or an invalid nodeName, gives null instead of
            // throwing.
            try
            {
                //附加到父节点下
                XmlNode newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, nodeName, "");
                // The node AppendChild returns is the one added, so the attribute goes on the node
                // that is in the tree.
                newNode = parentNode.AppendChild(newNode);

                //节点属性
                AddOrReplaceXmlNodeAttribute(newNode, attrName, attrValue);

                return newNode;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 为父xmlNode添加子节点，并带内部文本
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="innerText"></param>
        /// <returns></returns>
        public static XmlNode AddChildXmlNodeWithInnerText(XmlNode parentNode, string name, string innerText)
        {
            // An empty innerText leaves the new element without a text child. Any failure, such as
            // a null parent, gives null.
            try
            {
                //附加到父节点下
                XmlNode newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, name, "");
                parentNode.AppendChild(newNode);
                if (innerText != "")
                    newNode.InnerText = innerText;
                return newNode;
            }
            catch
            {
                return null;
            }
        }

        #endregion

    }

}
