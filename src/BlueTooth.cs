/*
 * Stores a Bluetooth timer's TurnState, IsWaitingForm and WaitingSec (default 8). Clone applies
 * the inherited SetTimerProperties to a new instance, then copies these three fields.
 */
namespace TimerStructs
{
    public class BlueTooth : TimerStruct
    {
        public bool TurnState = true;
        public bool IsWaitingForm = true;
        public int WaitingSec = 8;

        public override TimerStruct Clone()
        {
            BlueTooth bts = new BlueTooth();
            SetTimerProperties(bts);
            bts.TurnState = this.TurnState;
            bts.IsWaitingForm = this.IsWaitingForm;
            bts.WaitingSec = this.WaitingSec;

            return bts;
        }
    }
}
