// Stand-in for the device's shell shortcuts, not the device itself: the shortcut is a text file
// naming the target and its arguments.
using System;
using System.IO;

namespace MobileNative
{
    public class Shortcut
    {
        public static void CreateShortcut(string lnk, string target, string[] args)
        {
            File.WriteAllText(lnk, "\"" + target + "\" " + String.Join(" ", args));
        }
    }
}
