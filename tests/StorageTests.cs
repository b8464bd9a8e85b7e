using System;
using System.Threading;
using MobileNative;
using Xunit;

namespace TimerStructs.Tests
{
    public class StorageTests
    {
        public StorageTests()
        {
            Device.Reset();
        }

        [Fact]
        public void AddTimerStoresItUnderItsIdentityAndRegistersTodaysRun()
        {
            Alarm alarm = Device.At<Alarm>(2);

            SettingFile.AddTimer(alarm);

            // AddTimer assigns an eleven-digit identity, and the stored key is named from the kind
            // plus that identity, as Alarm-<identity>.
            Assert.Matches("^[0-9]{11}$", alarm.Identity);
            Assert.True(Device.KeyExists(@"Software\ValdaNix\AddinTimer\Timers\Alarm-" + alarm.Identity));
            Assert.Equal(Device.Stamp(Device.Today(alarm)), Device.Queued("FMShell.exe", alarm.Identity, "Alarm", "temp"));
        }

        [Fact]
        public void ReadSettingsGivesEveryFieldOfEveryKindInOrder()
        {
            TimerStruct[] kinds = { new Alarm(), new FlightMode(), new BlueTooth(), new SMS(), new Reset(), new HourRing(), new RunApp() };
            for (int i = 0; i < kinds.Length; i++)
            {
                // Orders run from 7 down to 1, so ReadSettings, which sorts by Order, returns the
                // kinds reversed. RunApp, with Order 1, comes first.
                Device.Vary(kinds[i]).Order = kinds.Length - i;
                SettingFile.AddTimer(kinds[i]);
            }

            TimerStruct[] timers = SettingFile.ReadSettings();

            Assert.Equal(kinds.Length, timers.Length);
            for (int i = 0; i < kinds.Length; i++)
                Device.AssertSameFields(kinds[kinds.Length - 1 - i], timers[i]);
        }

        [Fact]
        public void AnOlderEntryReadsItsTimeFromItsName()
        {
            Alarm alarm = Device.At<Alarm>(2);
            // An identity of the form HH:mm marks an entry from an older version. Reading takes
            // hour 7 and minute 30 from it and leaves the identity empty.
            alarm.Identity = "07:30";
            SettingFile.WriteSettings(new TimerStruct[] { alarm });

            TimerStruct read = SettingFile.ReadSettings()[0];

            Assert.Equal(7, read.Hour);
            Assert.Equal(30, read.Min);
            Assert.Equal("", read.Identity);
        }

        [Fact]
        public void ModifyingATimerChangesTheStoredEntryAndItsRegistration()
        {
            Alarm alarm = Device.At<Alarm>(2);
            SettingFile.AddTimer(alarm);
            Alarm changed = (Alarm)alarm.Clone();
            DateTime later = DateTime.Now.AddMinutes(3);
            changed.Title = "Changed";
            changed.Hour = later.Hour;
            changed.Min = later.Minute;

            // ModifyTimer takes the new timer and then the old one. The registration moves to the
            // new time but keeps the old identity.
            SettingFile.ModifyTimer(changed, alarm);
            SettingFile.ModifyTimerOrder(changed, 5);

            TimerStruct read = SettingFile.ReadSettings()[0];
            Assert.Equal("Changed", read.Title);
            Assert.Equal(5, read.Order);
            Assert.Equal(Device.Stamp(Device.Today(changed)), Device.Queued("FMShell.exe", alarm.Identity, "Alarm", "temp"));

            // Switching a timer off also removes its queued run.
            SettingFile.ModifyTimerState(changed, false);

            Assert.False(SettingFile.ReadSettings()[0].State);
            Assert.Null(Device.Queued("FMShell.exe", alarm.Identity, "Alarm", "temp"));
        }

        [Fact]
        public void DeleteTimerRemovesOneAndDeleteAllTimerTheRest()
        {
            SettingFile.AddTimer(new Alarm());
            FlightMode flightMode = new FlightMode();
            SettingFile.AddTimer(flightMode);

            SettingFile.DeleteTimer(flightMode);

            Assert.IsType<Alarm>(Assert.Single(SettingFile.ReadSettings()));
            SettingFile.DeleteAllTimer();
            // With no timers stored, ReadSettings gives null rather than an empty array.
            Assert.Null(SettingFile.ReadSettings());
        }

        [Fact]
        public void WrittenTimersAreReadBack()
        {
            Alarm alarm = new Alarm();
            alarm.Identity = "1";
            Reset reset = new Reset();
            reset.Identity = "2";
            SettingFile.WriteSettings(new TimerStruct[] { alarm });
            // WriteTimer adds to what WriteSettings stored rather than replacing it. The read
            // order is not relied on, hence Contains.
            SettingFile.WriteTimer(IntPtr.Zero, reset);

            TimerStruct[] timers = SettingFile.ReadSettings();

            Assert.Equal(2, timers.Length);
            Assert.Contains(timers, t => t is Reset && t.Identity == "2");
            Assert.Contains(timers, t => t is Alarm && t.Identity == "1");
        }

        [Fact]
        public void UpgradeBelow156MovesOlderEntriesToNewIdentitiesAndSchedulesThem()
        {
            Alarm first = Device.At<Alarm>(2), second = Device.At<Alarm>(3);
            first.Identity = String.Format("{0:d2}:{1:d2}", first.Hour, first.Min);
            second.Identity = String.Format("{0:d2}:{1:d2}", second.Hour, second.Min);
            SettingFile.WriteSettings(new TimerStruct[] { first, second });
            // Below 1.5.6, HH:mm entries get new identities counted up from 60000000000 in stored
            // order, and their runs are queued under those identities.
            PublicSettings.Instance.TimerVersion = "1.5.5.0";

            SettingFile.UpgradeTimer(SettingFile.ReadSettings());

            TimerStruct[] timers = SettingFile.ReadSettings();
            Assert.Equal(new[] { "60000000000", "60000000001" }, new[] { timers[0].Identity, timers[1].Identity });
            Assert.Equal(Device.Stamp(Device.Today(first)), Device.Queued("FMShell.exe", "60000000000", "Alarm", "temp"));
            Assert.Equal(Device.Stamp(Device.Today(second)), Device.Queued("FMShell.exe", "60000000001", "Alarm", "temp"));
        }

        [Fact]
        public void UpgradeBelow203ClearsRegistrationsAndShortcutAndReinstallsThePlugin()
        {
            ScheduleTimerCtrl.ScheduleTimeChangeInitApp155(true);
            ScheduleTimerCtrl.ShortcutStartupInitApp(true);
            ScheduleTimerCtrl.InstallTimerPlugin();
            // The DLL is deleted so that finding it afterwards shows that the upgrade reinstalled
            // the plugin.
            System.IO.File.Delete("/Windows/" + ScheduleTimerCtrl.PluginDLLName);
            PublicSettings.Instance.TimerVersion = "2.0.2.9";

            SettingFile.UpgradeTimer(new TimerStruct[0]);

            Assert.Equal(0, Device.QueueLength());
            Assert.False(System.IO.File.Exists("/Windows/FMShell.exe"));
            Assert.True(System.IO.File.Exists("/Windows/" + ScheduleTimerCtrl.PluginDLLName));
        }

        [Fact]
        public void UpgradeFromTheCurrentVersionChangesNothing()
        {
            Alarm alarm = new Alarm();
            alarm.Identity = "07:30";
            SettingFile.WriteSettings(new TimerStruct[] { alarm });
            ScheduleTimerCtrl.ScheduleTommorrowInitApp(true);
            PublicSettings.Instance.TimerVersion = "2.0.3.0";

            SettingFile.UpgradeTimer(SettingFile.ReadSettings());

            Assert.Equal("", SettingFile.ReadSettings()[0].Identity);
            Assert.Equal(1, Device.QueueLength());
        }
    }
}
