// Stand-in for the device's registry, not the device itself. Keys and values are kept in
// registry.xml beside this assembly, so that a second process (the program a notification
// starts) reads what the first one wrote. Names match whatever their case but keep the case
// they were written in.
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace MobileNative
{
    public class Registry
    {
        public enum HKey
        {
            HKEY_CURRENT_USER,
            HKEY_LOCAL_MACHINE
        }

        /// <summary>
        /// Open handles and the full key path each one stands for. The root keys are always open.
        /// </summary>
        private static Hashtable handles = new Hashtable();
        private static int nextHandle = 100;

        private static string StoreFileName
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(Registry).Assembly.Location), "registry.xml"); }
        }

        public static IntPtr GetRootKey(HKey root)
        {
            IntPtr handle = new IntPtr((int)root + 1);
            handles[handle] = root.ToString();
            return handle;
        }

        /// <summary>
        /// Gives IntPtr.Zero when the key is missing; path may name several levels.
        /// </summary>
        public static IntPtr OpenKey(IntPtr parent, string path)
        {
            string fullPath = GetPath(parent, path);
            if (fullPath == null || FindKey(Load(), fullPath, false) == null)
                return IntPtr.Zero;
            return NewHandle(fullPath);
        }

        /// <summary>
        /// Makes every missing level of path and gives a handle to the last one.
        /// </summary>
        public static IntPtr CreateKey(IntPtr parent, string path)
        {
            string fullPath = GetPath(parent, path);
            if (fullPath == null)
                return IntPtr.Zero;
            XmlDocument doc = Load();
            FindKey(doc, fullPath, true);
            Save(doc);
            return NewHandle(fullPath);
        }

        public static void CloseKey(IntPtr key)
        {
            if (key.ToInt64() >= 100)
                handles.Remove(key);
        }

        /// <summary>
        /// An int comes back as an int, anything else as a string; null when missing.
        /// </summary>
        public static object GetValue(IntPtr key, string name)
        {
            XmlElement value = FindValue(Load(), key, name, false);
            if (value == null)
                return null;
            if (value.GetAttribute("type") == "int")
                return int.Parse(value.InnerText);
            return value.InnerText;
        }

        public static void SetValue(IntPtr key, string name, object value)
        {
            XmlDocument doc = Load();
            XmlElement element = FindValue(doc, key, name, true);
            if (element == null)
                return;
            element.SetAttribute("type", value is int ? "int" : "string");
            element.InnerText = value == null ? "" : value.ToString();
            Save(doc);
        }

        public static void DeleteValue(IntPtr key, string name)
        {
            XmlDocument doc = Load();
            XmlElement element = FindValue(doc, key, name, false);
            if (element == null)
                return;
            element.ParentNode.RemoveChild(element);
            Save(doc);
        }

        public static ArrayList GetSubKeyNames(IntPtr key)
        {
            string path = handles[key] as string;
            XmlElement element = path == null ? null : FindKey(Load(), path, false);
            if (element == null)
                return null;
            ArrayList names = new ArrayList();
            foreach (XmlElement child in element.SelectNodes("key"))
                names.Add(child.GetAttribute("name"));
            return names;
        }

        /// <summary>
        /// Removes the subkey with everything below it; a missing one is no error.
        /// </summary>
        public static void DeleteKey(IntPtr key, string name)
        {
            string path = GetPath(key, name);
            if (path == null)
                return;
            XmlDocument doc = Load();
            XmlElement element = FindKey(doc, path, false);
            if (element == null)
                return;
            element.ParentNode.RemoveChild(element);
            Save(doc);
        }

        private static IntPtr NewHandle(string fullPath)
        {
            lock (handles)
            {
                IntPtr handle = new IntPtr(nextHandle++);
                handles[handle] = fullPath;
                return handle;
            }
        }

        private static string GetPath(IntPtr parent, string path)
        {
            string parentPath = handles[parent] as string;
            if (parentPath == null)
                return null;
            return parentPath + @"\" + path;
        }

        private static XmlElement FindKey(XmlDocument doc, string path, bool create)
        {
            XmlElement element = doc.DocumentElement;
            foreach (string name in path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                XmlElement child = FindChild(element, "key", name);
                if (child == null)
                {
                    if (!create)
                        return null;
                    child = doc.CreateElement("key");
                    child.SetAttribute("name", name);
                    element.AppendChild(child);
                }
                element = child;
            }
            return element;
        }

        private static XmlElement FindValue(XmlDocument doc, IntPtr key, string name, bool create)
        {
            string path = handles[key] as string;
            XmlElement element = path == null ? null : FindKey(doc, path, false);
            if (element == null)
                return null;
            XmlElement value = FindChild(element, "value", name);
            if (value == null && create)
            {
                value = doc.CreateElement("value");
                value.SetAttribute("name", name);
                element.AppendChild(value);
            }
            return value;
        }

        private static XmlElement FindChild(XmlElement parent, string kind, string name)
        {
            foreach (XmlElement child in parent.SelectNodes(kind))
            {
                if (String.Equals(child.GetAttribute("name"), name, StringComparison.OrdinalIgnoreCase))
                    return child;
            }
            return null;
        }

        private static XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            if (File.Exists(StoreFileName))
                doc.Load(StoreFileName);
            else
                doc.AppendChild(doc.CreateElement("registry"));
            return doc;
        }

        private static void Save(XmlDocument doc)
        {
            doc.Save(StoreFileName);
        }
    }
}
