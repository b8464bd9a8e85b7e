/*
 * Holds an end time (23:30 by default), a fixed-file flag and a ring path and file name. RingPath
 * and RingFile start null. Clone copies all five onto a new HourRing after the inherited
 * SetTimerProperties call.
 */
using System;

namespace TimerStructs
{
    public class HourRing : TimerStruct
    {
        public Int32 EndHour = 23;
        public Int32 EndMin = 30;
        
        //是否固定文件
        public bool IsFixFile = false;
        public string RingPath;
        public string RingFile;

        public override TimerStruct Clone()
        {
            HourRing hourRing = new HourRing();
            SetTimerProperties(hourRing);
            hourRing.EndHour = EndHour;
            hourRing.EndMin = EndMin;
            hourRing.IsFixFile = IsFixFile;
            hourRing.RingPath = RingPath;
            hourRing.RingFile = RingFile;
            return hourRing;
        }
    }
}
