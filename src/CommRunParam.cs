/*
 * Static helpers for a program started by a timer. GetIdentity takes an ID from the command-line
 * arguments. JudgeTimeInterval checks whether the run started within two minutes of a given hour
 * and minute today, and logs through SettingFile when it is later. ShowArgs shows the arguments in
 * a message box.
 */
using System;
using System.Reflection;


namespace TimerStructs
{
    public class CommRunParam
    {
       static string AppName
        {
            get
            {
                string strPath = System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase;
                // Keeps the text after the last backslash, then drops the extension at the last
                // dot, so a path ending in "\Timer.exe" gives "Timer".
                strPath = strPath.Substring(strPath.LastIndexOf( "\\" )+1);
                strPath = strPath.Substring(0, strPath.LastIndexOf('.'));
                return strPath;
            }
        }
 

       /// <summary>
       /// 获得指针的ID
       /// </summary>
        public static string  GetIdentity(string[] args)
        {
            // For {"5", "x", "AppRunAtTime"} the result is "5"; fewer than three arguments, or a
            // different last argument, give an empty string.
            if (args == null || args.Length <3)
                return "";
            string lastArg = args[args.Length - 1];
            if ( lastArg.Trim() != "AppRunAtTime")
            {
                return "";
            }
            return args[0];
        }

         private static bool JudgeTimeInterval(int hour, int min) 
         {
            // A time later today gives a negative span and passes; for 08:00 checked at 08:03 the
            // span is 3 minutes, so it logs and returns false.
            TimeSpan ts = DateTime.Now - new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day,hour,min,0);
            if( ts.TotalMinutes > 2)
            {
                SettingFile.WriteLog(string.Format("{0} {1} {2}",DateTime.Now.ToShortDateString(),DateTime.Now.ToShortTimeString(),AppName + "(Supper 2MIN)"));
                return false;
            }
            return true;
        }


        /// <summary>
        /// 用于参数控制
        /// </summary>
        public static void ShowArgs(string[] args)
        {
            if (args == null)
                return;
            // With two arguments "a" and "b" the message reads "count=2;a;b".
            string strmsg = string.Concat("count=", args.Length);
            foreach (string tempstr in args)
            {
                strmsg += ";" + tempstr;
            }
            System.Windows.Forms.MessageBox.Show(strmsg);
        }
    }
}
