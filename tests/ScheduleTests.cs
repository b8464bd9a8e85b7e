/*
 * Checks what ScheduleTimerCtrl puts in the device's notification queue: runs for today's timers,
 * countdown end times, one run per remaining chime hour, and hooks that restart the program at
 * midnight, on a clock change and at startup. As used here, Device.Queued finds the entry for a
 * program and argument list and gives its stamp, an event name, or null when none is queued.
 * QueueLength counts all entries. Each test starts from Device.Reset, so the queue never carries
 * over between tests.
 */
using System;
using System.IO;
using Xunit;

namespace TimerStructs.Tests
{
    public class ScheduleTests
    {
        public ScheduleTests()
        {
            Device.Reset();
        }

        private static string QueuedFor(TimerStruct t)
        {
            // A current-style run is queued for FMShell.exe with the identity, the kind's name and
            // temp as its arguments.
            return Device.Queued("FMShell.exe", t.Identity, t.GetType().Name, "temp");
        }

        [Fact]
        public void TodaysRunsAreRegisteredAndStopped()
        {
            Alarm alarm = Device.At<Alarm>(2);
            alarm.Identity = "1";
            BlueTooth blueTooth = Device.At<BlueTooth>(3);
            blueTooth.Identity = "2";

            ScheduleTimerCtrl.ScheduleTodayTimer(new TimerStruct[] { alarm, blueTooth }, true);

            Assert.Equal(Device.Stamp(Device.Today(alarm)), QueuedFor(alarm));
            Assert.Equal(Device.Stamp(Device.Today(blueTooth)), QueuedFor(blueTooth));
            // StopAllTimer removes every run the list registered, leaving the queue empty.
            ScheduleTimerCtrl.StopAllTimer(new TimerStruct[] { alarm, blueTooth });
            Assert.Equal(0, Device.QueueLength());

            // The older registration form runs AlmCtrl.exe from the program folder, passing hour,
            // minute, kind and temp in place of an identity.
            ScheduleTimerCtrl.ScheduleTimerV155(alarm, true, null);

            Assert.Equal(Device.Stamp(Device.Today(alarm)),
                Device.Queued(Path.Combine(Device.AppPath, "AlmCtrl.exe"), alarm.Hour.ToString(), alarm.Min.ToString(), "Alarm", "temp"));
        }

        [Fact]
        public void OnlyTimersDueTodayAreRegistered()
        {
            // DayOfWeek counts Sunday as 0, while Days starts on Monday. Adding 6 modulo 7 maps
            // Wednesday's 3 to 2 and Sunday's 0 to 6.
            int today = ((int)DateTime.Now.DayOfWeek + 6) % 7;
            Alarm todayOnly = Device.At<Alarm>(2), notToday = Device.At<Alarm>(2);
            todayOnly.Identity = "1";
            todayOnly.Days = new bool[7];
            todayOnly.Days[today] = true;
            notToday.Identity = "2";
            notToday.Days[today] = false;
            Alarm onceToday = Device.At<Alarm>(2), onceTomorrow = Device.At<Alarm>(2);
            onceToday.Identity = "3";
            onceToday.Type = onceTomorrow.Type = TimerType.Once;
            onceTomorrow.Identity = "4";
            onceTomorrow.OnceDate = DateTime.Now.AddDays(1);
            Alarm everyThird = Device.At<Alarm>(2), everyThirdOff = Device.At<Alarm>(2), notStarted = Device.At<Alarm>(2);
            // Interval 2 leaves two days between runs, so a run falls every third day from the
            // start date. Six days back gives 6 mod 3 = 0 and runs today; four days back gives 1
            // and does not run; a start date still ahead does not run at all.
            everyThird.Type = everyThirdOff.Type = notStarted.Type = TimerType.Interval;
            everyThird.Interval = everyThirdOff.Interval = notStarted.Interval = 2;
            everyThird.Identity = "5";
            everyThird.IntervalStartDate = DateTime.Now.AddDays(-6);
            everyThirdOff.Identity = "6";
            everyThirdOff.IntervalStartDate = DateTime.Now.AddDays(-4);
            notStarted.Identity = "7";
            notStarted.IntervalStartDate = DateTime.Now.AddDays(3);

            ScheduleTimerCtrl.ScheduleTodayTimer(new TimerStruct[] { todayOnly, notToday, onceToday, onceTomorrow, everyThird, everyThirdOff, notStarted }, true);

            Assert.NotNull(QueuedFor(todayOnly));
            Assert.Null(QueuedFor(notToday));
            Assert.NotNull(QueuedFor(onceToday));
            Assert.Null(QueuedFor(onceTomorrow));
            Assert.NotNull(QueuedFor(everyThird));
            Assert.Null(QueuedFor(everyThirdOff));
            Assert.Null(QueuedFor(notStarted));
        }

        [Fact]
        public void APastTimeIsSkippedAndACountDownEndsBKTMinAfterItsStart()
        {
            Alarm past = Device.At<Alarm>(-1), disabled = Device.At<Alarm>(2);
            past.Identity = "1";
            disabled.Identity = "2";
            disabled.State = false;
            Alarm countDown = Device.At<Alarm>(0), countedDown = Device.At<Alarm>(-6);
            countDown.Type = countedDown.Type = TimerType.BackTime;
            countDown.Identity = "3";
            countDown.BKTMin = countedDown.BKTMin = 5;
            countedDown.Identity = "4";

            // Of the four timers, only countDown is queued. past has already gone by, disabled has
            // State false, and countedDown started six minutes ago, so its five-minute end is past
            // too.
            ScheduleTimerCtrl.ScheduleTodayTimer(new TimerStruct[] { past, disabled, countDown, countedDown }, true);

            Assert.Equal(1, Device.QueueLength());
            // A countdown is queued for its start time plus BKTMin minutes, with the argument BTK
            // instead of temp.
            Assert.Equal(Device.Stamp(Device.Today(countDown).AddMinutes(5)), Device.Queued("FMShell.exe", "3", "Alarm", "BTK"));
        }

        [Fact]
        public void AChimeIsRegisteredForEachHourStillToCome()
        {
            HourRing chime = new HourRing();
            chime.Type = TimerType.Week;
            chime.Identity = "1";
            chime.Hour = 0;
            chime.EndHour = 23;
            int hour = DateTime.Now.Hour;

            // A weekly chime from 0 to 23 queues one run for each whole hour after the current
            // one, with that hour as its last argument. At 20:xx that means 21, 22 and 23, so 23 -
            // 20 = 3 runs.
            ScheduleTimerCtrl.ScheduleTimer(chime, true);

            Assert.Equal(23 - hour, Device.QueueLength());
            for (int h = hour + 1; h <= 23; h++)
                Assert.Equal(Device.Stamp(DateTime.Today.AddHours(h)), Device.Queued("FMShell.exe", "1", "HourRing", h.ToString()));

            chime.Identity = "2";
            chime.Hour = 23;
            chime.EndHour = 21;
            // An end hour before the start hour queues nothing, so the count stays the same.
            ScheduleTimerCtrl.ScheduleTimer(chime, true);
            Assert.Equal(23 - hour, Device.QueueLength());
        }

        [Fact]
        public void RescheduleHooksAreRegisteredAndRemoved()
        {
            string fmCtrl = Path.Combine(Device.AppPath, "FMCtrl.exe");
            // The midnight hook fires one second into tomorrow.
            string tomorrow = Device.Stamp(DateTime.Today.AddDays(1).AddSeconds(1));

            // The plain forms register FMShell.exe, and the 155 forms register FMCtrl.exe from the
            // program folder. Both get -init -zero at midnight and -init -timechange on the system
            // time-change event.
            ScheduleTimerCtrl.ScheduleTommorrowInitApp(true);
            ScheduleTimerCtrl.ScheduleTimeChangeInitApp(true);
            ScheduleTimerCtrl.ScheduleTommorrowInitApp155(true);
            ScheduleTimerCtrl.ScheduleTimeChangeInitApp155(true);
            ScheduleTimerCtrl.ShortcutStartupInitApp(true);

            Assert.Equal(tomorrow, Device.Queued("FMShell.exe", "-init", "-zero"));
            Assert.Equal("EventSystemTimeChanged", Device.Queued("FMShell.exe", "-init", "-timechange"));
            Assert.Equal(tomorrow, Device.Queued(fmCtrl, "-init", "-zero"));
            Assert.Equal("EventSystemTimeChanged", Device.Queued(fmCtrl, "-init", "-timechange"));
            Assert.Equal("FMShell", File.ReadAllText("/Windows/FMShell.exe"));
            // The startup shortcut needs FMShell.exe copied into the Windows folder, and the
            // shortcut's target is that copy run with -init -startup.
            Assert.Equal("\"\\Windows\\FMShell.exe\" -init -startup", File.ReadAllText("/addintimer.lnk"));

            // Passing false undoes each call: the queue empties and both files are removed.
            ScheduleTimerCtrl.ScheduleTommorrowInitApp(false);
            ScheduleTimerCtrl.ScheduleTimeChangeInitApp(false);
            ScheduleTimerCtrl.ScheduleTommorrowInitApp155(false);
            ScheduleTimerCtrl.ScheduleTimeChangeInitApp155(false);
            ScheduleTimerCtrl.ShortcutStartupInitApp(false);

            Assert.Equal(0, Device.QueueLength());
            Assert.False(File.Exists("/Windows/FMShell.exe"));
            Assert.False(File.Exists("/addintimer.lnk"));
        }
    }
}
