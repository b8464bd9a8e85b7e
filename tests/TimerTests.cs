/*
 * Checks that Clone on each of the seven timer kinds copies every field and gives the copy its own
 * Days array, so flipping the copy's first day leaves the original unchanged.
 */
using System;
using Xunit;

namespace TimerStructs.Tests
{
    public class TimerTests
    {
        [Fact]
        public void CloneCopiesEveryFieldIntoAnIndependentCopy()
        {
            TimerStruct[] kinds = { new Alarm(), new FlightMode(), new BlueTooth(), new SMS(), new Reset(), new HourRing(), new RunApp() };
            foreach (TimerStruct t in kinds)
            {
                Device.Vary(t);
                TimerStruct copy = t.Clone();

                Device.AssertSameFields(t, copy);
                copy.Days[0] = !copy.Days[0];
                Assert.NotEqual(copy.Days[0], t.Days[0]);
            }
        }
    }
}
