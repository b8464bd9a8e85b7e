/*
 * Covers standalone helpers: the size-capped log file, the file-based ProcessMutex and whether
 * only one holder gets it under a race, CommRunParam.ShowArgs on null, and SettingFile's XML
 * builder methods. These tests never call Device.Reset; each works on its own file, lock name or
 * document.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using Xunit;

namespace TimerStructs.Tests
{
    public class MiscTests
    {
        [Fact]
        public void WriteLogAppendsAndRestartsPast10000Bytes()
        {
            string log = Path.Combine(Device.AppPath, "Log.txt");
            // Deleting first makes the log start empty, so the two writes are its only lines.
            File.Delete(log);

            SettingFile.WriteLog("first");
            SettingFile.WriteLog("second");
            Assert.Equal(new[] { "first", "second" }, File.ReadAllLines(log));

            // The 10000-character line is still appended. Only the next write finds the file past
            // 10000 bytes and starts it over, which is why third ends up alone.
            SettingFile.WriteLog(new string('x', 10000));
            SettingFile.WriteLog("third");
            Assert.Equal(new[] { "third" }, File.ReadAllLines(log));
        }

        [Fact]
        public void AFileLockIsHeldUntilReleased()
        {
            // The lock is a .tmp file in the application-data folder, and that folder must exist
            // before a ProcessMutex can use it.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            using (ProcessMutex first = new ProcessMutex("TimerStructsTest"))
            using (ProcessMutex second = new ProcessMutex("TimerStructsTest"))
            {
                Assert.True(first.WaitOne(100));
                // Two instances with one name exclude each other even inside one process. second
                // times out while first holds the lock and gets it once first releases.
                Assert.False(second.WaitOne(200));
                first.ReleaseMutex();
                Assert.True(second.WaitOne(100));
            }
            // Disposing both instances leaves no lock file behind.
            Assert.False(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TimerStructsTest.tmp")));
        }

        [Fact]
        public void OnlyOneOfLocksTakenAtOnceHoldsIt()
        {
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            // Twenty rounds give a race many chances to show. In each round the eight threads wait
            // on one event, so their WaitOne calls start together. No holder ever releases, so
            // exactly one must succeed within 100 ms.
            for (int round = 0; round < 20; round++)
            {
                ProcessMutex[] locks = new ProcessMutex[8];
                Thread[] threads = new Thread[locks.Length];
                ManualResetEvent go = new ManualResetEvent(false);
                int holders = 0;
                for (int i = 0; i < locks.Length; i++)
                {
                    ProcessMutex mutex = locks[i] = new ProcessMutex("TimerStructsRace");
                    threads[i] = new Thread(() => { go.WaitOne(); if (mutex.WaitOne(100)) Interlocked.Increment(ref holders); });
                    threads[i].Start();
                }
                go.Set();
                foreach (Thread thread in threads)
                    thread.Join();
                // Disposing frees the lock, so the next round starts with it unheld.
                foreach (ProcessMutex mutex in locks)
                    mutex.Dispose();
                Assert.Equal(1, holders);
            }
        }

        [Fact]
        public void ShowArgsShowsNothingWithoutArguments()
        {
            // Passes as long as a null argument list throws nothing.
            CommRunParam.ShowArgs(null);
        }

        [Fact]
        public void XmlHelpersAddChildrenAndAttributes()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<timers/>");

            XmlNode timer = SettingFile.AddChildXmlNodeWithAttribute(doc.DocumentElement, "timer", "id", "1");
            // The existing id is overwritten rather than added twice, and an empty inner text
            // yields a self-closing element.
            SettingFile.AddOrReplaceXmlNodeAttribute(timer, "id", "2");
            SettingFile.AddChildXmlNodeWithInnerText(timer, "title", "Wake up");
            SettingFile.AddChildXmlNodeWithInnerText(timer, "empty", "");

            Assert.Equal("<timers><timer id=\"2\"><title>Wake up</title><empty /></timer></timers>", doc.OuterXml);
            // Passing the document, which already has its root element, gives null instead of
            // adding a second root.
            Assert.Null(SettingFile.AddChildXmlNodeWithInnerText(doc, "orphan", "x"));
        }
    }
}
