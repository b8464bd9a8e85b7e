// Stand-in for the device's window messages, not the device itself: no device window exists
// here, so a message is written to standard output.
using System;

namespace MobileNative
{
    public class MessageProcessor
    {
        public static void PostMessage(string windowName, int msg)
        {
            Console.WriteLine("PostMessage {0} {1}", windowName, msg);
        }
    }
}
