/*
 * Models scheduled entries as a common schedule (time of day, on/off state, seven Days flags, once
 * date, interval and BKT fields) plus per-action data for Reset, RunApp and SMS. Each subclass
 * clones by building a fresh instance, filling the shared fields through SetTimerProperties, then
 * copying its own.
 */
using System;

namespace TimerStructs
{
	public abstract class TimerStruct
	{
		public string Identity = "";
		public int Order=0;
		public string Title="";
		/// <summary>
		/// Time and date fields default to the moment each object is constructed, not a fixed
		/// value.
		/// </summary>
		public int Hour=DateTime.Now.Hour;
		public int Min=DateTime.Now.Minute;
		public bool State = true;
		public bool [] Days = { true, true, true, true, true, true, true};
		public DateTime OnceDate = DateTime.Now;

		public TimerType Type=TimerType.Once;
		public int Interval=1;
		public DateTime IntervalStartDate = DateTime.Now;

		public int BKTMin=5;
		public bool IsBKTStartNow=false;
		public DateTime BTKStartDate = DateTime.Now;
		public abstract TimerStruct Clone();

		/// <summary>
		/// Copies this object's shared fields into ts, not the reverse; a null target is ignored.
		/// </summary>
		public void SetTimerProperties( TimerStruct ts )
		{
			if ( ts == null ) return ;
			ts.Identity = Identity ;
			ts.Order = Order;
			ts.Title = Title;
			ts.Hour = Hour;
			ts.Min = Min;
			ts.State = State;
			ts.Type = Type;
			// Days is copied element by element into the target's existing array, so the clone
			// never shares this one; the target array must be at least as long as this one.
			for( int i = 0; i < Days.Length; ++i )
			{
				ts.Days[i] = Days[i];
			}
			
			ts.OnceDate = OnceDate;
			ts.Interval = Interval;
			ts.IntervalStartDate = IntervalStartDate;

			ts.BKTMin = BKTMin;
			ts.IsBKTStartNow = IsBKTStartNow;

			ts.BTKStartDate = BTKStartDate;
		}
	}

	public class Reset : TimerStruct
	{
		public bool IsWaitingForm = true;
		public int WaitingSec = 8;
		
		public override TimerStruct Clone()
		{
			Reset r = new Reset();
			SetTimerProperties( r);
			r.IsWaitingForm = IsWaitingForm;
			r.WaitingSec = WaitingSec;
			return r;
		}
	}

	public class RunApp : TimerStruct
	{
		public string AppFileName;
		public string Param;
		public bool IsRunAtBack=true;

		public override TimerStruct Clone()
		{
			RunApp runApp = new RunApp();
			SetTimerProperties( runApp );
			runApp.AppFileName = AppFileName;
			runApp.Param = Param;
			runApp.IsRunAtBack = IsRunAtBack;
			return runApp;
		}
	}
	public class SMS : TimerStruct
	{
		public string[] Phones ;
		public string Message ;
		public bool IsRequireReturn = false;

		public override TimerStruct Clone()
		{
			SMS sms = new SMS();
			SetTimerProperties( sms);
			// Phones gets a fresh array so editing the clone's list leaves this one unchanged; a
			// null list stays null in the clone.
			if( Phones != null )
			{
				sms.Phones = new string[this.Phones.Length];
				for ( int i = 0 ; i < this.Phones.Length ; ++i)
				{
					sms.Phones[i] = Phones[i];
				}
			}
			sms.Message = Message;
			sms.IsRequireReturn = IsRequireReturn;
			return sms;
		}
		
	}
}
