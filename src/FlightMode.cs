/*
 * Has the same fields as the Bluetooth timer: TurnState, IsWaitingForm and WaitingSec (default 8).
 * Clone builds a new FlightMode, applies the inherited SetTimerProperties, then copies those three
 * fields.
 */
namespace TimerStructs
{
    public class FlightMode : TimerStruct 
    {
        public bool TurnState = true;

        public bool IsWaitingForm = true;
        public int WaitingSec = 8;

        public override TimerStruct Clone()
            {
                FlightMode fms = new FlightMode();
                SetTimerProperties(fms);
                fms.TurnState = this.TurnState;
                fms.IsWaitingForm = this.IsWaitingForm;
                fms.WaitingSec = this.WaitingSec;

                return fms;
            }
    }
}
