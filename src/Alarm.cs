/*
 * Holds the settings of one alarm timer as public fields with defaults: ringing (sound file,
 * repeat count and interval, custom volume, gradual increase), vibration pattern, LED flashing,
 * sleep and call blocking, auto-close and nap length. Clone builds a new Alarm, runs the inherited
 * SetTimerProperties on it, then copies each field declared here, so the copy's Alarm fields can
 * be edited without touching the original.
 */
namespace TimerStructs
{
    public class Alarm : TimerStruct
    {
        public bool IsRing = true;
        public string RingFileName = "";
        public int RingRepeat = 1;               //重复响铃次数
        public int RingRepeatInterval = 1;       //响铃间隔，单位为分钟

        public bool IsUseCustomVolume = false;      //是否使用自定义音量
        public int RingVolume = 0;                 //铃声音量 [0=静音；1=小；2=中; 3=大]

        public bool IsRingSlow = false;             //是否渐强铃声
        public int RingSlowSec = 10;                //渐强铃声，单位秒

        public bool IsDisableDeviceSleep = true;    //禁止WM进入睡眠

        public bool IsVibrate = true;               //震动开启
        public int VibrateType = 1;                  //震动类型， [1]:一直震； [2]:停止固定时间; [3]停止固定时间第二次； [4]连续交替震
        public int VibrateFixSec = 10;               //震动类型为 [1]时，震动持续时间
        public int VibrateFirstSec = 5;             //震动类型为 [4]时，第一次震动持续时间
        public int VibrateOpenMisec = 600;           //震动类型为 [4]时，震动开启间隔
        public int VibrateStopMisec = 400;           //震动类型为 [4]时，震动暂停间隔

        public bool IsLed = true;                    //是否led闪烁
        public int LedSec = 5;                       //led闪烁的秒数( 新加 V1.0.8.2 )

        public bool IsDisableClose = true;          //禁止挂断电话及未接电话
        public bool IsAutoClose = true;            //是否自动关闭之前的提示窗口
        public bool IsMaxMin = false;               //自动关闭铃声和震动
        public int MaxMin = 5;                   //自动关闭之前的提示窗口的分钟数， [5]: 5分钟
        public int NapTimeMin = 5;                 //小憩时间， [5]: 5分钟

        /// <summary>
        /// Returns a new Alarm rather than this one. Every field here is a value type or an
        /// immutable string, so plain assignment gives the copy its own values. A field added to
        /// Alarm must also be copied here, or clones keep its declared default.
        /// </summary>
        public override TimerStruct Clone()
        {
            Alarm alarm = new Alarm();
            // The inherited helper runs on the new object before the assignments below, which then
            // set the fields this class declares.
            SetTimerProperties(alarm);
            alarm.IsRing		= IsRing;
            alarm.RingFileName = RingFileName;
            alarm.RingRepeat	= RingRepeat;
            alarm.RingRepeatInterval = RingRepeatInterval;
            alarm.IsUseCustomVolume = IsUseCustomVolume;
            alarm.RingVolume = RingVolume;
            alarm.IsRingSlow = IsRingSlow;
            alarm.RingSlowSec = RingSlowSec;
            alarm.IsDisableDeviceSleep = IsDisableDeviceSleep;
            alarm.IsVibrate		= IsVibrate;
            alarm.VibrateType = VibrateType;
            alarm.VibrateFixSec = VibrateFixSec;
            alarm.VibrateFirstSec = VibrateFirstSec;
            alarm.VibrateOpenMisec = VibrateOpenMisec;
            alarm.VibrateStopMisec = VibrateStopMisec;
            alarm.IsLed			= IsLed;
            alarm.LedSec         = LedSec;
            alarm.IsDisableClose = IsDisableClose;
            alarm.IsAutoClose	= IsAutoClose;
            alarm.IsMaxMin		= IsMaxMin;
            alarm.MaxMin		= MaxMin;
            alarm.NapTimeMin = NapTimeMin;

            return alarm;
        }
    }
}
