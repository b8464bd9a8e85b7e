// Stand-in for the device's home-screen ("Today") plugins, not the device itself: a plugin is
// installed when its key Software\Microsoft\Today\Items\<name> exists under HKEY_LOCAL_MACHINE in
// the registry stand-in; the screen's messages are written to standard output.
using System;

namespace MobileNative
{
    public class TodayPluginCtrl
    {
        private const string ItemsKeyPath = @"Software\Microsoft\Today\Items";

        public static bool IsInstallPlugin(string name)
        {
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), ItemsKeyPath + @"\" + name);
            if (key == IntPtr.Zero)
                return false;
            Registry.CloseKey(key);
            return true;
        }

        public static void InstallPlugin(string name, string dll, int type, int order, int selectability, int enabled)
        {
            IntPtr key = Registry.CreateKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), ItemsKeyPath + @"\" + name);
            Registry.SetValue(key, "DLL", dll);
            Registry.SetValue(key, "Type", type);
            Registry.SetValue(key, "Order", order);
            Registry.SetValue(key, "Selectability", selectability);
            Registry.SetValue(key, "Enabled", enabled);
            Registry.CloseKey(key);
        }

        public static void UninstallPlugin(string name)
        {
            IntPtr key = Registry.OpenKey(Registry.GetRootKey(Registry.HKey.HKEY_LOCAL_MACHINE), ItemsKeyPath);
            if (key == IntPtr.Zero)
                return;
            Registry.DeleteKey(key, name);
            Registry.CloseKey(key);
        }

        public static void PostTodayScreenUpdate()
        {
            Console.WriteLine("PostTodayScreenUpdate");
        }

        public static void PostTodayWindowMessage(string name, int msg)
        {
            Console.WriteLine("PostTodayWindowMessage {0} {1}", name, msg);
        }
    }
}
