using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Common.Utils
{
    /// <summary>
    /// An INI file: "[Section]" lines and "Key=Value" lines below them; lines starting with ';'
    /// are comments. Section and key names are matched without regard to case.
    /// </summary>
    public class IniFile
    {
        public IniFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The value of the first matching key, or null when the file, section or key is missing.
        /// </summary>
        public string TryReadValue(string section, string key)
        {
            var dictionary = ParseSpecialIni();
            if (dictionary.TryGetValue(section, out var keys) && keys.TryGetValue(key, out var values))
            {
                return values.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Sets the first matching key of the section, adding the key (and the section) when
        /// missing; other lines are kept as they are.
        /// </summary>
        public void WriteValue(string section, string key, string value)
        {
            var lines = File.Exists(Path) ? File.ReadAllLines(Path, Encoding.UTF8).ToList() : new List<string>();
            var newLine = $"{key}={value}";

            string currentSection = null;
            var sectionEnd = -1;
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i].Trim();
                if (IsSectionLine(line))
                {
                    if (string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase))
                    {
                        break;
                    }
                    currentSection = line.Substring(1, line.Length - 2).Trim();
                    if (string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase))
                    {
                        sectionEnd = i + 1;
                    }
                    continue;
                }

                if (string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase))
                {
                    if (TrySplit(line, out var lineKey, out _) && string.Equals(lineKey, key, StringComparison.OrdinalIgnoreCase))
                    {
                        lines[i] = newLine;
                        File.WriteAllLines(Path, lines, Encoding.UTF8);
                        return;
                    }
                    if (line.Length > 0)
                    {
                        sectionEnd = i + 1;
                    }
                }
            }

            if (sectionEnd < 0)
            {
                lines.Add($"[{section}]");
                lines.Add(newLine);
            }
            else
            {
                lines.Insert(sectionEnd, newLine);
            }
            File.WriteAllLines(Path, lines, Encoding.UTF8);
        }

        /// <summary>
        /// Every section with every key; a key that stands more than once in a section keeps all
        /// its values, in file order. A missing file gives an empty dictionary.
        /// </summary>
        public Dictionary<string, Dictionary<string, List<string>>> ParseSpecialIni()
        {
            var result = new Dictionary<string, Dictionary<string, List<string>>>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(Path))
            {
                return result;
            }

            Dictionary<string, List<string>> current = null;
            foreach (var rawLine in File.ReadAllLines(Path))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }

                if (IsSectionLine(line))
                {
                    var name = line.Substring(1, line.Length - 2).Trim();
                    if (!result.TryGetValue(name, out current))
                    {
                        current = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                        result.Add(name, current);
                    }
                    continue;
                }

                if (current != null && TrySplit(line, out var key, out var value))
                {
                    if (!current.TryGetValue(key, out var values))
                    {
                        values = new List<string>();
                        current.Add(key, values);
                    }
                    values.Add(value);
                }
            }
            return result;
        }

        private static bool IsSectionLine(string line)
        {
            return line.StartsWith("[") && line.EndsWith("]");
        }

        private static bool TrySplit(string line, out string key, out string value)
        {
            var index = line.IndexOf('=');
            if (index <= 0)
            {
                key = value = null;
                return false;
            }
            key = line.Substring(0, index).Trim();
            value = line.Substring(index + 1).Trim();
            return true;
        }
    }
}
