using System;
using TimerStructs;

namespace Example
{
    /// <summary>
    /// Uses the library as the phone's programs do: stores two timers, reads them back and builds
    /// the home-screen plugin's text from them.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            SettingFile.DeleteAllTimer();

            Alarm alarm = new Alarm();
            alarm.Title = "Wake up";
            alarm.Type = TimerType.Week;
            alarm.Hour = 7;
            alarm.Min = 30;
            SettingFile.AddTimer(alarm);

            FlightMode flightMode = new FlightMode();
            flightMode.Title = "Night";
            flightMode.Type = TimerType.Week;
            flightMode.Hour = 23;
            flightMode.Min = 0;
            flightMode.Order = 1;
            SettingFile.AddTimer(flightMode);

            TimerStruct[] timers = SettingFile.ReadSettings();
            foreach (TimerStruct ts in timers)
            {
                Console.WriteLine("{0}-{1} \"{2}\" {3:d2}:{4:d2} {5}", ts.GetType().Name, ts.Identity, ts.Title, ts.Hour, ts.Min, ts.Type);
            }

            // PluginType 0 would show today's entries only; 1 shows the next one of each kind.
            PublicSettings.Instance.PluginType = 1;
            Console.WriteLine(new ScheduleTimerCtrl.PluginTextCreator(timers).CreatePluginText());
        }
    }
}
