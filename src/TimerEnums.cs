/*
 * Enums for what a scheduled timer does and how its firing time repeats.
 */
namespace TimerStructs
{
    public enum TimerStyle
    {
        Alarm,
        FlightMode, 
        BlueTooth, 
        SMS, 
        Reset,  
        HourRing, 
        RunApp 
    }

    public enum TimerType
    {
        Week, 
        Once, 
        Interval, 
        BackTime 
    }//表示TIMER的时间间隔类型(每周，一次，间隔1，2，3.. 天，小时，分钟)
}
