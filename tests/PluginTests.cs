/*
 * Checks the text shown by the home-screen plugin. PluginTextCreator turns timers into entries,
 * each the kind's number followed by the template filled in for that timer; entries are joined by
 * semicolons and closed by "|". The tests change PublicSettings to alter the sorting, the days
 * covered, the kinds shown and the template. They also check that ModifyPluginText saves the text,
 * and that the plugin is installed into and removed from the registry and the Windows folder.
 */
using System;
using System.IO;
using Xunit;

namespace TimerStructs.Tests
{
    public class PluginTests
    {
        public PluginTests()
        {
            Device.Reset();
        }

        private static string Text(params TimerStruct[] timers)
        {
            return new ScheduleTimerCtrl.PluginTextCreator(timers).CreatePluginText();
        }

        private static string Time(TimerStruct t)
        {
            // Times are two-digit hour and minute, so 7:05 becomes 07:05, the same form %Time%
            // gives.
            return String.Format("{0:d2}:{1:d2}", t.Hour, t.Min);
        }

        [Fact]
        public void PluginTextShowsTheNextTimerOfEachKindAndIsSaved()
        {
            Alarm alarm = Device.At<Alarm>(3);
            FlightMode flightMode = Device.At<FlightMode>(2);

            // With the default template each entry holds the title in brackets, the relative-day
            // word and the time. The flight mode is due earlier, so it comes first even though it
            // was passed second.
            ScheduleTimerCtrl.ModifyPluginText(new TimerStruct[] { alarm, flightMode });

            string expected = "1[FlightMode] 今天 " + Time(flightMode) + ";0[Alarm] 今天 " + Time(alarm) + ";|";
            Assert.Equal(expected, SettingFile.GetSettingString("PluginDisplayText", null));
        }

        [Fact]
        public void EachKindAndStateGetsOneEntryWithItsEarliestTime()
        {
            Alarm early = Device.At<Alarm>(2), late = Device.At<Alarm>(3);
            late.Title = "Late";
            BlueTooth on = Device.At<BlueTooth>(4), off = Device.At<BlueTooth>(5);
            off.TurnState = false;
            PublicSettings.Instance.PluginTextMode = "%Title%";

            // Timers of one kind and on/off state share a single entry. The two alarms give one
            // entry, titled from the earlier alarm rather than Late. BlueTooth on and off get
            // different numbers, 3 and 4, so both appear, in time order.
            Assert.Equal("0Alarm;3BlueTooth;4BlueTooth;|", Text(late, on, early, off));
        }

        [Fact]
        public void SortOrderTodayOnlyAndSwitchedOffKinds()
        {
            RunApp runApp = Device.At<RunApp>(2);
            SMS sms = Device.At<SMS>(3);
            Reset tomorrow = Device.At<Reset>(2);
            tomorrow.Type = TimerType.Once;
            tomorrow.OnceDate = DateTime.Now.AddDays(1);
            PublicSettings.Instance.PluginTextMode = "%Title%";

            // By default only today's timers show, sorted by time. Clearing PluginSortByTime sorts
            // by kind number instead. PluginType 1 brings in tomorrow's Reset, and setting
            // ISPluginSMS to false drops the SMS kind.
            Assert.Equal("7RunApp;5SMS;|", Text(runApp, sms, tomorrow));
            PublicSettings.Instance.PluginSortByTime = false;
            Assert.Equal("5SMS;7RunApp;|", Text(runApp, sms, tomorrow));
            PublicSettings.Instance.PluginType = 1;
            Assert.Equal("5SMS;6Reset;7RunApp;|", Text(runApp, sms, tomorrow));
            PublicSettings.Instance.ISPluginSMS = false;
            Assert.Equal("6Reset;7RunApp;|", Text(runApp, sms, tomorrow));
        }

        [Fact]
        public void TheTemplatesPlaceholdersAreFilled()
        {
            Alarm alarm = Device.At<Alarm>(2);
            alarm.Type = TimerType.Once;
            alarm.OnceDate = DateTime.Now.AddDays(2);
            DateTime dt = Device.Today(alarm).AddDays(2);
            HourRing chime = new HourRing();
            chime.Type = TimerType.Once;
            chime.OnceDate = DateTime.Now.AddDays(1);
            chime.Hour = 9;
            PublicSettings.Instance.PluginType = 1;
            PublicSettings.Instance.PluginTextMode = "%Title%/%Date%/%DATE%/%DateS%/%Time%/%Week%";

            // The chime is due tomorrow and the alarm in two days, so the chime's entry sorts
            // first.
            string[] entries = Text(alarm, chime).TrimEnd('|').Split(';');

            string[] weekdays = { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
            // %Date% is yy-MM-dd, and %DATE% spells out year, month and day with the month and day
            // unpadded. %DateS% gives the relative-day word, %Time% the hour and minute, and
            // %Week% the weekday name, counted from Sunday.
            Assert.Equal(String.Format("0Alarm/{0:yy-MM-dd}/{0:yy}年{1}月{2}日/后天/{3}/{4}", dt, dt.Month, dt.Day, Time(alarm), weekdays[(int)dt.DayOfWeek]), entries[1]);
            // The chime's entry has 8 followed directly by the separator, so its title is empty.
            // Its time is 09:00, from Hour 9.
            Assert.StartsWith("8/", entries[0]);
            Assert.EndsWith("/明天/09:00/" + weekdays[(int)DateTime.Now.AddDays(1).DayOfWeek], entries[0]);
        }

        [Fact]
        public void ThePluginIsInstalledAndRemoved()
        {
            string dll = "/Windows/" + ScheduleTimerCtrl.PluginDLLName;
            // Deleting the DLL first means that its presence afterwards comes from
            // InstallTimerPlugin, which writes it with the text plugin.
            File.Delete(dll);

            ScheduleTimerCtrl.InstallTimerPlugin();

            Assert.True(Device.KeyExists(@"Software\Microsoft\Today\Items\" + ScheduleTimerCtrl.PluginName));
            Assert.Equal("plugin", File.ReadAllText(dll));
            ScheduleTimerCtrl.UninstallTimersPlugin();
            Assert.False(Device.KeyExists(@"Software\Microsoft\Today\Items\" + ScheduleTimerCtrl.PluginName));
            Assert.False(File.Exists(dll));
        }
    }
}
