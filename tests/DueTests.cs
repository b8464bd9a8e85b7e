/*
 * Tests what happens when a queued run comes due. The program's start arguments are read from the
 * notification queue file, and CommRunParam.GetIdentity turns them into an identity.
 * SettingFile.GetTimer then looks the timer up, may refuse it for being late, and retires or
 * deletes one-off timers. Each test starts from Device.Reset, which the constructor calls because
 * xUnit builds a new instance for every test. GetIntervalHours, which hourly chimes rely on, is
 * checked against the current hour.
 */
using System;
using System.IO;
using MobileNative;
using Xunit;

namespace TimerStructs.Tests
{
    public class DueTests
    {
        public DueTests()
        {
            Device.Reset();
        }

        /// <summary>
        /// The arguments the queued entry for t starts its program with.
        /// </summary>
        private static string[] StartArgs(TimerStruct t)
        {
            // Each queue line is tab-separated, with the argument string in its third field. The
            // first line that holds the identity as a substring wins, and null comes back when no
            // line does.
            foreach (string line in File.ReadAllLines(MyNotify.QueueFileName))
            {
                if (line.Contains(t.Identity))
                    return line.Split('\t')[2].Split(' ');
            }
            return null;
        }

        [Fact]
        public void ADueOneOffTimerIsReadAndRetired()
        {
            Alarm alarm = Device.At<Alarm>(2);
            alarm.Type = TimerType.Once;
            SettingFile.AddTimer(alarm);
            ScheduleTimerCtrl.InstallTimerPlugin();

            // Reading the identity back out of the queued arguments checks the round trip from
            // AddTimer's registration to GetTimer.
            string identity = CommRunParam.GetIdentity(StartArgs(alarm));
            TimerStruct due = SettingFile.GetTimer("Alarm", identity, true, true);

            Assert.Equal(alarm.Identity, due.Identity);
            // A due one-off timer is kept but switched off. The saved plugin text falls to the
            // lone terminator "|" because no timer is left to show.
            Assert.False(SettingFile.ReadSettings()[0].State);
            Assert.Equal("|", SettingFile.GetSettingString("PluginDisplayText", null));
        }

        [Fact]
        public void GetIdentityWantsThreeArgumentsEndingInAppRunAtTime()
        {
            // A null list, a two-argument list or a third argument other than AppRunAtTime all
            // give an empty string, not null. In the last case the spaces around AppRunAtTime
            // still match, and the first argument comes back.
            Assert.Equal("", CommRunParam.GetIdentity(null));
            Assert.Equal("", CommRunParam.GetIdentity(new[] { "1", "AppRunAtTime" }));
            Assert.Equal("", CommRunParam.GetIdentity(new[] { "1", "Alarm", "temp" }));
            Assert.Equal("1", CommRunParam.GetIdentity(new[] { "1", "Alarm", " AppRunAtTime " }));
        }

        [Fact]
        public void ATimerMoreThanTwoMinutesLateIsRefusedAndKept()
        {
            Alarm late = Device.At<Alarm>(-3), onTime = Device.At<Alarm>(-1);
            late.Type = onTime.Type = TimerType.Once;
            late.Identity = "1";
            onTime.Identity = "2";
            SettingFile.WriteSettings(new TimerStruct[] { late, onTime });

            // With the last argument true, GetTimer refuses late (passed -3) by giving null, but
            // it finds onTime (passed -1). The late timer stays enabled, so a refused run does not
            // retire it.
            Assert.Null(SettingFile.GetTimer("Alarm", "1", true, true));
            Assert.NotNull(SettingFile.GetTimer("Alarm", "2", true, false));
            Assert.True(SettingFile.ReadSettings()[0].State);
        }

        [Fact]
        public void OneOffAndCountDownTimersAreDeletedWhenSetSoAndOthersStay()
        {
            Alarm weekly = new Alarm(), once = new Alarm(), countDown = new Alarm();
            weekly.Type = TimerType.Week;
            weekly.Identity = "1";
            once.Type = TimerType.Once;
            once.Identity = "2";
            countDown.Type = TimerType.BackTime;
            countDown.Identity = "3";
            SettingFile.WriteSettings(new TimerStruct[] { weekly, once, countDown });
            ScheduleTimerCtrl.InstallTimerPlugin();
            // With IsDirectDeleteOnceTimer set, a due Once or BackTime timer is removed from
            // storage instead of being switched off. The weekly timer is asked for last, to show
            // that it stays and stays enabled.
            PublicSettings.Instance.IsDirectDeleteOnceTimer = true;

            SettingFile.GetTimer("Alarm", "2", false, true);
            SettingFile.GetTimer("Alarm", "3", false, true);
            SettingFile.GetTimer("Alarm", "1", false, true);

            TimerStruct kept = Assert.Single(SettingFile.ReadSettings());
            Assert.Equal("1", kept.Identity);
            Assert.True(kept.State);
            // Deleting the only stored timer this way leaves the plugin text at "|", the same as
            // retiring it does.
            SettingFile.DeleteAllTimer();
            SettingFile.WriteSettings(new TimerStruct[] { once });
            SettingFile.GetTimer("Alarm", "2", false, true);
            Assert.Equal("|", SettingFile.GetSettingString("PluginDisplayText", null));
        }

        [Fact]
        public void AOneOffChimeIsRetiredOnlyAtTheEndOfItsSpan()
        {
            // starting spans hour to hour+2 and ending spans hour-2 to hour, so only ending has
            // reached the end of its span. At 14:xx, starting covers 14 to 16 and stays on, while
            // ending covers 12 to 14 and is switched off.
            int hour = DateTime.Now.Hour;
            HourRing starting = new HourRing(), ending = new HourRing();
            starting.Type = ending.Type = TimerType.Once;
            starting.Identity = "1";
            starting.Hour = hour;
            starting.EndHour = hour + 2;
            ending.Identity = "2";
            ending.Hour = hour - 2;
            ending.EndHour = hour;
            SettingFile.WriteSettings(new TimerStruct[] { starting, ending });

            SettingFile.GetTimer("HourRing", "1", false, true);
            SettingFile.GetTimer("HourRing", "2", false, true);

            TimerStruct[] timers = SettingFile.ReadSettings();
            Assert.True(Array.Find(timers, t => t.Identity == "1").State);
            Assert.False(Array.Find(timers, t => t.Identity == "2").State);
        }

        [Fact]
        public void GetIntervalHoursGivesTheHoursStillToCome()
        {
            int hour = DateTime.Now.Hour;

            // Only hours after the current one, up to the end hour, count. At 10:xx a span of 9 to
            // 12 gives 11 and 12 and skips 10 itself.
            Assert.Equal(new[] { hour + 1, hour + 2 }, SettingFile.GetIntervalHours(hour - 1, hour + 2));
        }

        [Fact]
        public void GetIntervalHoursAtTheEdgesOfTheSpan()
        {
            int hour = DateTime.Now.Hour;

            // The end hour is included while it is still to come. When no hour of the span lies
            // after the current one, the result is null rather than an empty array.
            Assert.Equal(new[] { hour + 1 }, SettingFile.GetIntervalHours(hour, hour + 1));
            Assert.Null(SettingFile.GetIntervalHours(hour - 1, hour));
            Assert.Null(SettingFile.GetIntervalHours(hour - 2, hour - 1));
        }
    }
}
