using System;
using TimerStructs;
using Xunit;

namespace TimerStructs.Tests
{
    public class StorageTests
    {
        [Fact]
        public void AddedTimerIsReadBack()
        {
            SettingFile.DeleteAllTimer();
            Alarm alarm = new Alarm();
            alarm.Title = "Wake up";
            SettingFile.AddTimer(alarm);

            TimerStruct[] timers = SettingFile.ReadSettings();

            Assert.Single(timers);
            Assert.Equal("Wake up", timers[0].Title);
            Assert.Equal(alarm.Identity, timers[0].Identity);
        }
    }
}
