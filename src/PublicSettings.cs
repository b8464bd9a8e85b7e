/*
 * Keeps the program's global settings in one shared PublicSettings object: plugin switches, plugin
 * display options, a version string, timer behaviour flags and vibrate and LED counts. The
 * Instance getter creates that object on first use and fills it from a fixed key under
 * HKEY_CURRENT_USER through SettingFile readers. WriteToRegistry stores the same values back under
 * the same value names, so a name changed in one place must change in the other. CompareVersion
 * and its two private helpers compare dotted four-part version strings numerically. They log and
 * return early when either string is empty or cannot be parsed.
 */
using System;
using Microsoft.Win32;
using System.Drawing;

namespace TimerStructs
{
    public class PublicSettings
    {
        /// <summary>
        /// Null until Instance is first read; after that, every caller of Instance gets this same
        /// object.
        /// </summary>
        private static PublicSettings instance = null;

        /// <summary>
        /// Reads the registry only on the access that finds instance null. Later reads return the
        /// cached object and ignore any registry changes made since.
        /// </summary>
        public static PublicSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PublicSettings();
                    string tempKey = @"Software\ValdaNix\AddinTimer\Settings";
                    IntPtr key = MobileNative.Registry.OpenKey(MobileNative.Registry.GetRootKey(MobileNative.Registry.HKey.HKEY_CURRENT_USER), tempKey);
                    // A zero handle means the key could not be opened. The new object is still
                    // cached and keeps its field initializers, and no close is needed.
                    if (key != IntPtr.Zero)
                    {
                        instance.IsPluginAlarm = SettingFile.ReadBool(key, "PluginAlarm", true);
                        instance.IsPluginFly = SettingFile.ReadBool(key, "PluginFly", true);
                        instance.IsPluginBT = SettingFile.ReadBool(key, "PluginBT", true);
                        instance.ISPluginSMS = SettingFile.ReadBool(key, "PluginSMS", true);
                        instance.ISPluginRunApp = SettingFile.ReadBool(key, "PluginRunApp", true);
                        instance.ISPluginReset = SettingFile.ReadBool(key, "PluginReset", true);
                        instance.ISPluginHourRing = SettingFile.ReadBool(key, "PluginHourRing", true);

                        // Each read passes the value name that WriteToRegistry writes, plus a
                        // default argument for SettingFile. The names must match exactly for
                        // values to round-trip.
                        instance.PluginTimerNumOfLine = SettingFile.ReadPureInt(key, "PluginTimerNumOfLine", 1);
                        instance.PluginType = SettingFile.ReadPureInt(key, "PluginType", 0);
                        instance.PluginClickType = SettingFile.ReadPureInt(key, "PluginClickType", 0);
                        instance.PluginSortByTime = SettingFile.ReadBool(key, "PluginSortByTime", false);
                        instance.PluginTextMode = SettingFile.ReadString(key, "PluginTextMode", "[%Title%] %DateS% %Time%");
                        instance.PluginIconColorType = SettingFile.ReadPureInt(key, "PluginIconColorType", 0);
                        Int32 iR = SettingFile.ReadPureInt(key, "PluginIconCustomColorR", 0);
                        Int32 iG = SettingFile.ReadPureInt(key, "PluginIconCustomColorG", 0);
                        Int32 iB = SettingFile.ReadPureInt(key, "PluginIconCustomColorB", 0);
                        // The colour is rebuilt from three separately stored components.
                        // Color.FromArgb with three arguments sets alpha to 255 and throws
                        // ArgumentException if any component lies outside 0 to 255. For example,
                        // R=0, G=0, B=255 gives opaque blue.
                        instance.PluginIconCustomColor = Color.FromArgb(iR, iG, iB);
                        instance.PluginDisplayAppIcon = SettingFile.ReadPureInt(key, "PluginDisplayAppIcon", 1);

                        instance.TimerVersion = SettingFile.ReadString(key, "TimerVersion", "1.0.0.1");
                        instance.IsDirectDeleteOnceTimer = SettingFile.ReadBool(key, "IsDirectDeleteOnceTimer", false);
                        instance.IsStartWelcome = SettingFile.ReadBool(key, "IsStartWelcome", true);
                        instance.IsNoPowerOnWhenExeTimer = SettingFile.ReadBool(key, "IsNoPowerOnWhenExeTimer", true);

                        instance.VibrateNum = SettingFile.ReadPureInt(key, "VibrateNum", 1);

                        instance.LedNum = SettingFile.ReadPureInt(key, "LedNum", 0);

                        // Closed inside the branch because only a non-zero handle was opened.
                        MobileNative.Registry.CloseKey(key);
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// 将配置写入到注册表
        /// </summary>
        public void WriteToRegistry()
        {
            // Every value below comes from the static instance field, not from this object, so
            // Instance must have been read at least once beforehand. The key is opened, created if
            // opening gives a zero handle, written, then closed.
            string tempKey = @"Software\ValdaNix\AddinTimer\Settings";
            IntPtr key = MobileNative.Registry.OpenKey(MobileNative.Registry.GetRootKey(MobileNative.Registry.HKey.HKEY_CURRENT_USER), tempKey);
            if (key == IntPtr.Zero)
            {
                key = MobileNative.Registry.CreateKey(MobileNative.Registry.GetRootKey(MobileNative.Registry.HKey.HKEY_CURRENT_USER), tempKey);
            }
            SettingFile.WriteBool(key, "PluginAlarm", instance.IsPluginAlarm);
            SettingFile.WriteBool(key, "PluginFly", instance.IsPluginFly);
            SettingFile.WriteBool(key, "PluginBT", instance.IsPluginBT);
            SettingFile.WriteBool(key, "PluginSMS", instance.ISPluginSMS);
            SettingFile.WriteBool(key, "PluginRunApp", instance.ISPluginRunApp);
            SettingFile.WriteBool(key, "PluginReset", instance.ISPluginReset);
            SettingFile.WriteBool(key, "PluginHourRing", instance.ISPluginHourRing);
            SettingFile.WritePureInt(key, "PluginTimerNumOfLine", instance.PluginTimerNumOfLine);
            SettingFile.WritePureInt(key, "PluginType", instance.PluginType);
            SettingFile.WritePureInt(key, "PluginClickType", instance.PluginClickType);
            SettingFile.WriteBool(key, "PluginSortByTime", instance.PluginSortByTime);
            SettingFile.WriteString(key, "PluginTextMode", instance.PluginTextMode);
            SettingFile.WritePureInt(key, "PluginIconColorType", instance.PluginIconColorType);
            // Only R, G and B are stored, so alpha is not kept, and a reload through Instance
            // comes back fully opaque.
            SettingFile.WritePureInt(key, "PluginIconCustomColorR", instance.PluginIconCustomColor.R);
            SettingFile.WritePureInt(key, "PluginIconCustomColorG", instance.PluginIconCustomColor.G);
            SettingFile.WritePureInt(key, "PluginIconCustomColorB", instance.PluginIconCustomColor.B);
            SettingFile.WritePureInt(key, "PluginDisplayAppIcon", instance.PluginDisplayAppIcon);
            SettingFile.WriteString(key, "TimerVersion", instance.TimerVersion.ToString());
            SettingFile.WriteBool(key, "IsDirectDeleteOnceTimer", instance.IsDirectDeleteOnceTimer);
            SettingFile.WriteBool(key, "IsStartWelcome", instance.IsStartWelcome);
            SettingFile.WriteBool(key, "IsNoPowerOnWhenExeTimer", instance.IsNoPowerOnWhenExeTimer);

            SettingFile.WritePureInt(key, "VibrateNum", instance.VibrateNum);

            SettingFile.WritePureInt(key, "LedNum", instance.LedNum);

            MobileNative.Registry.CloseKey(key);
        }
        //插件设置
        public bool IsPluginAlarm = true;
        public bool IsPluginFly = true;
        public bool IsPluginBT = true;
        public bool ISPluginSMS = true;
        public bool ISPluginRunApp = true;
        public bool ISPluginReset = true;
        public bool ISPluginHourRing = true;

        public int PluginTimerNumOfLine = 1;
        public int PluginType = 0;
        public int PluginIconColorType = 0;
        public Color PluginIconCustomColor = Color.FromArgb(0, 0, 255);
        public int PluginClickType = 0;
        public bool PluginSortByTime = true;
        public string PluginTextMode = "[%Title%] %DateS% %Time%";
        public int PluginDisplayAppIcon = 1;              //插件是否显示应用程序图标, [1]:一直显示, [2]:仅有定时时显示, [0]不显示

        public bool IsDirectDeleteOnceTimer = false;                //是否忽略删除单次闹钟定时器的提示＝false:提示； ＝true:直接删除 

        /// <summary>
        /// 获取/设置插件版本
        /// </summary>
        public string TimerVersion = "1.0.0.1";

        /// <summary>
        /// 设置执行闹钟时是否关闭GPRS电源
        /// </summary>
        public bool IsNoPowerOnWhenExeTimer = true;

        /// <summary>
        /// 设置是否开机界面
        /// </summary>
        public bool IsStartWelcome = true;

        /// <summary>
        /// 闹铃时震动次数, 一次为永久震动, 两次为两个循环
        /// </summary>
        public int VibrateNum = 1;

        /// <summary>
        /// 闹铃时灯闪次数, 一次为永久震动
        /// </summary>
        public int LedNum = 0;


        /// <summary>
        /// Does no registry work. An object made here holds only the field initializers and is
        /// separate from the shared object returned by Instance.
        /// </summary>
        public PublicSettings()
        {
        }

        /// <summary>
        /// Returns 1 when v1 is newer, -1 when older and 0 when equal. The empty checks come first,
        /// so two empty strings give -1. A string that is not four dot-separated integers is logged
        /// and yields 0, whatever the other string is.
        /// </summary>
        public static Int32 CompareVersion(string v1, string v2)
        {
            if (null == v1 || v1.Length == 0)
            {
                SettingFile.WriteLog("CompareVersion: v1 is NULL!");
                return -1;
            }

            if (null == v2 || v2.Length == 0)
            {
                SettingFile.WriteLog("CompareVersion: v2 is NULL!");
                return 1;
            }


            Int32 major1 = 0, minor1 = 0, build1 = 0, revision1 = 0;
            if (!GetVersionInt(v1, out major1, out minor1, out build1, out revision1))
            {
                SettingFile.WriteLog("CompareVersion: " + v1 + " is invoid!");
                return 0;
            }
            Int32 major2 = 0, minor2 = 0, build2 = 0, revision2 = 0;
            if (!GetVersionInt(v2, out major2, out minor2, out build2, out revision2))
            {
                SettingFile.WriteLog("CompareVersion: " + v2 + " is invoid!");
                return 0;
            }

            if (major1 != major2)
            {
                if (major1 > major2)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            if (minor1 != minor2)
            {
                if (minor1 > minor2)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            if (build1 != build2)
            {
                if (build1 > build2)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            if (revision1 != revision2)
            {
                if (revision1 > revision2)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Succeeds only when the string splits on '.' into exactly four parsable parts. "1.0.0"
        /// has three parts and "1.0.0.1.2" has five, so both return false. The outputs are zeroed
        /// first so that each one holds a value on every return path.
        /// </summary>
        private static bool GetVersionInt(string version, out Int32 i1, out Int32 i2, out Int32 i3, out Int32 i4)
        {
            i1 = i2 = i3 = i4 = 0;
            string[] tempArray = version.Split('.');
            if (tempArray.Length != 4)
            {
                return false;
            }
            if (!GetIntFromVersionStr(tempArray[0], out i1))
            {
                return false;
            }
            if (!GetIntFromVersionStr(tempArray[1], out i2))
            {
                return false;
            }
            if (!GetIntFromVersionStr(tempArray[2], out i3))
            {
                return false;
            }
            if (!GetIntFromVersionStr(tempArray[3], out i4))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Int32.Parse throws on an empty part (as in "1..0.0"), on non-digits and on values beyond
        /// Int32 range. The catch turns any of these into false, with i left at 0. Surrounding
        /// white space and a leading sign are accepted, so " 2" and "-1" parse.
        /// </summary>
        private static bool GetIntFromVersionStr(string verStr, out Int32 i)
        {
            i = 0;
            try
            {
                i = Int32.Parse(verStr);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
