/*
 * Reads one value from config.ini beside the executable by scanning it line by line and tracking
 * the last [section] header seen.
 */
using System;
using System.IO;

namespace gardeto
{
    class func
    {
        /// <summary>
        /// 读取exe旁 config.ini 的 [section] key=value；没有时返回 ""
        /// </summary>
        public static string IniReadConfValue(string section, string key)
        {
            try
            {
                string current = "";
                foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini")))
                {
                    string l = line.Trim();
                    if (l.StartsWith("[") && l.EndsWith("]"))
                    {
                        // Header text is trimmed, so "[ Model ]" is section "Model", and section
                        // and key names compare case-insensitively.
                        current = l.Substring(1, l.Length - 2).Trim();
                    }
                    else if (current.Equals(section, StringComparison.OrdinalIgnoreCase) && l.Contains("=")
                        && l.Substring(0, l.IndexOf('=')).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                    {
                        // The first matching key in the section wins, and the value is everything
                        // after the first '=', trimmed, so "key = a=b" gives "a=b".
                        return l.Substring(l.IndexOf('=') + 1).Trim();
                    }
                }
                return "";
            }
            catch (Exception)
            {
                // A missing or unreadable file gives "" just like a missing key, so callers cannot
                // tell the two apart.
                return "";
            }
        }
    }
}
