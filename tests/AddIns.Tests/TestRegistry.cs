using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace AddIns.Tests
{
    /// <summary>
    /// Registry keys a test fills (HKLM lies under /etc/mono/registry on Mono, root needed) or lets the code write:
    /// Dispose removes the keys that did not exist before and gives keys that did their former values back.
    /// </summary>
    public sealed class TestRegistry : IDisposable
    {
        private readonly List<Action> m_undo = new List<Action>();

        public void Set(RegistryKey a_root, string a_path, string a_name, object a_value, RegistryValueKind a_kind = RegistryValueKind.String)
        {
            Track(a_root, a_path);
            using (var key = a_root.CreateSubKey(a_path))
                key.SetValue(a_name, a_value, a_kind);
        }

        public void CreateKey(RegistryKey a_root, string a_path)
        {
            Track(a_root, a_path);
            a_root.CreateSubKey(a_path).Dispose();
        }

        /// <summary>Remembers a key the code under test writes, before it runs.</summary>
        public void Track(RegistryKey a_root, string a_path)
        {
            var parts = a_path.Split('\\');
            for (var i = 1; i <= parts.Length; i++)
            {
                var path = string.Join("\\", parts, 0, i);
                using (var key = a_root.OpenSubKey(path))
                    if (key == null)
                    {
                        m_undo.Insert(0, () => a_root.DeleteSubKeyTree(path, false));
                        return;
                    }
            }
            Dictionary<string, object> values;
            using (var key = a_root.OpenSubKey(a_path))
                values = key.GetValueNames().ToDictionary(x => x, x => key.GetValue(x));
            m_undo.Insert(0, () =>
            {
                using (var key = a_root.CreateSubKey(a_path))
                {
                    foreach (var name in key.GetValueNames().Where(x => !values.ContainsKey(x)))
                        key.DeleteValue(name);
                    foreach (var value in values)
                        key.SetValue(value.Key, value.Value);
                }
            });
        }

        public static object Get(RegistryKey a_root, string a_path, string a_name)
        {
            using (var key = a_root.OpenSubKey(a_path))
                return key?.GetValue(a_name);
        }

        public void Dispose()
        {
            var errors = new List<Exception>();
            foreach (var undo in m_undo)
                try { undo(); } catch (Exception e) { errors.Add(e); }
            if (errors.Count > 0) throw new AggregateException(errors);
        }
    }
}
