/*
 * ReadRecords turns a Resources text asset into records of cells, and record 0 is taken as the
 * header. Parse wraps each later record as a TableDataRow. The typed readers instead build a
 * RowMapper that binds header columns to members of a target type and creates one object per
 * record. The keyed readers put each object in a dictionary, with its key converted from one
 * column or built by a second RowMapper. Every public reader returns null when the asset is
 * missing, and it catches a failing row, logs it through LogRowError and goes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Data;
using UnityEngine;

namespace FileSystem
{
    /// <summary>
    /// Reads comma-separated tables from Resources text assets. The first record holds the column
    /// names. A cell starting with a quote runs to the closing quote ("A,B"); a doubled quote
    /// inside it is one quote.
    /// Typed reads fill public instance fields by column (the [CSVName] name, else the field name)
    /// and call one-argument methods marked [CSVName] with the cell; empty cells are skipped,
    /// columns no member reads are ignored, and a row that fails is logged and left out.
    /// </summary>
    public static class ParserCSV
    {
        public static TableData Parse(string path)
        {
            List<string[]> records = ReadRecords(path);
            if (records == null)
                return null;

            string[] keys = records.Count > 0 ? records[0] : new string[0];
            // Math.Max covers a table with no records at all, where Count - 1 would be -1; a
            // header-only table gives zero rows.
            TableDataRow[] rows = new TableDataRow[Math.Max(records.Count - 1, 0)];
            for (int i = 0; i < rows.Length; i++)
                rows[i] = new TableDataRow(keys, records[i + 1]);
            return new TableData(keys, rows);
        }

        public static T[] ParseToArray<T>(string path)
        {
            List<string[]> records = ReadRecords(path);
            if (records == null)
                return null;
            if (records.Count == 0)
                return new T[0];

            RowMapper mapper = new RowMapper(typeof(T), records[0]);
            List<T> result = new List<T>(records.Count - 1);
            for (int i = 1; i < records.Count; i++)
            {
                // A row that throws, such as a word in an int column or an unknown enum name, is
                // dropped, so the array may be shorter than the data rows.
                try
                {
                    result.Add((T)mapper.Create(records[i]));
                }
                catch (Exception e)
                {
                    // i counts the header as 0, so the first data row is reported as row 1.
                    LogRowError(path, i, e);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Keys come from the named column; a row whose key is empty, unreadable or already taken
        /// is logged and left out.
        /// </summary>
        public static Dictionary<K, V> ParseToDictionary<K, V>(string path, string keyColumn)
        {
            List<string[]> records = ReadRecords(path);
            if (records == null)
                return null;

            Dictionary<K, V> result = new Dictionary<K, V>();
            if (records.Count == 0)
                return result;

            // Array.IndexOf uses ordinary string equality, so the header cell must match keyColumn
            // exactly, case and spaces included.
            int keyIndex = Array.IndexOf(records[0], keyColumn);
            if (keyIndex < 0)
            {
                Debug.LogErrorFormat("Table \"{0}\" has no key column \"{1}\".", path, keyColumn);
                // A missing key column makes the whole result null, while a table with no records
                // gives an empty dictionary.
                return null;
            }

            RowMapper mapper = new RowMapper(typeof(V), records[0]);
            for (int i = 1; i < records.Count; i++)
            {
                try
                {
                    string[] cells = records[i];
                    // A row shorter than the key column reads its key as empty and is rejected
                    // like an empty cell.
                    string keyCell = keyIndex < cells.Length ? cells[keyIndex] : string.Empty;
                    if (keyCell.Length == 0)
                        throw new FormatException(string.Format("empty key column \"{0}\"", keyColumn));
                    K key = (K)ConvertCell(keyCell, typeof(K));
                    V value = (V)mapper.Create(cells);
                    // The check comes after both conversions, so the first row with a key is kept
                    // and each later one is logged, even when its value parsed.
                    if (result.ContainsKey(key))
                        throw new ArgumentException(string.Format("duplicate key \"{0}\"", key));
                    result.Add(key, value);
                }
                catch (Exception e)
                {
                    LogRowError(path, i, e);
                }
            }
            return result;
        }

        /// <summary>
        /// The key type is filled from the row the same way as the value type (its fields carry
        /// [CSVName] with their columns).
        /// </summary>
        public static Dictionary<K, V> ParseToDictionaryWithCompositeKey<K, V>(string path)
        {
            List<string[]> records = ReadRecords(path);
            if (records == null)
                return null;

            Dictionary<K, V> result = new Dictionary<K, V>();
            if (records.Count == 0)
                return result;

            // Both mappers read the same header, so one column may fill members of both key and
            // value. Duplicates are found through K's Equals and GetHashCode; a class key that
            // does not override them never collides.
            RowMapper keyMapper = new RowMapper(typeof(K), records[0]);
            RowMapper valueMapper = new RowMapper(typeof(V), records[0]);
            for (int i = 1; i < records.Count; i++)
            {
                try
                {
                    K key = (K)keyMapper.Create(records[i]);
                    V value = (V)valueMapper.Create(records[i]);
                    if (result.ContainsKey(key))
                        throw new ArgumentException(string.Format("duplicate key \"{0}\"", key));
                    result.Add(key, value);
                }
                catch (Exception e)
                {
                    LogRowError(path, i, e);
                }
            }
            return result;
        }

        private static void LogRowError(string path, int recordIndex, Exception e)
        {
            // Setter methods run through MethodInfo.Invoke, which wraps their exceptions;
            // unwrapping logs the setter's own message, such as Enum.Parse failing inside it.
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            // The index counts only kept records, and a quoted cell may span lines, so it is not a
            // line number when the file has blank lines or multi-line cells.
            Debug.LogErrorFormat("Table \"{0}\": data row {1} skipped: {2}", path, recordIndex, e.Message);
        }

        /// <summary>
        /// Null (logged) when the resource does not exist. Blank records are dropped.
        /// </summary>
        private static List<string[]> ReadRecords(string path)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            if (asset == null)
            {
                Debug.LogErrorFormat("Table \"{0}\" not found in resources.", path);
                return null;
            }

            string text = asset.text;
            List<string[]> records = new List<string[]>();
            List<string> cells = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            // A leading byte order mark is skipped so it does not become part of the first column
            // name.
            int i = (text.Length > 0 && text[0] == '\uFEFF') ? 1 : 0;
            while (i < text.Length)
            {
                char c = text[i];
                // Inside quotes, commas and line breaks are cell text, so a quoted cell can span
                // lines.
                if (quoted)
                {
                    if (c == '"')
                    {
                        // A doubled quote is one literal quote, so "a""b" reads as a"b.
                        if (i + 1 < text.Length && text[i + 1] == '"')
                        {
                            cell.Append('"');
                            i++;
                        }
                        else
                        {
                            // After the closing quote, later characters up to the comma are plain
                            // text, so "ab"c reads as abc.
                            quoted = false;
                        }
                    }
                    else
                    {
                        cell.Append(c);
                    }
                }
                else if (c == '"' && cell.Length == 0)
                {
                    // A quote opens quoting only as a cell's first character; elsewhere it is
                    // kept, so ab"c reads as ab"c, and a space before a quote leaves the quote
                    // literal.
                    quoted = true;
                }
                else if (c == ',')
                {
                    cells.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    cells.Add(cell.ToString());
                    cell.Clear();
                    AddRecord(records, cells);
                    cells = new List<string>();
                    // CRLF counts as one break; a lone CR or LF also ends a record, and the empty
                    // record from a blank line is dropped by AddRecord.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                }
                else
                {
                    cell.Append(c);
                }
                i++;
            }
            // Flushes the last record when the text does not end with a line break; after a final
            // break this yields one empty cell, which AddRecord drops.
            cells.Add(cell.ToString());
            AddRecord(records, cells);
            return records;
        }

        /// <summary>
        /// A record is kept only if at least one cell is non-empty, so a line such as ",,," is
        /// dropped too.
        /// </summary>
        private static void AddRecord(List<string[]> records, List<string> cells)
        {
            foreach (string cell in cells)
            {
                if (cell.Length > 0)
                {
                    records.Add(cells.ToArray());
                    return;
                }
            }
        }

        /// <summary>
        /// Strings as they are; numbers in the invariant culture; bool as true/false or a number
        /// (non-zero is true); enums by name, any case; TimeSpan as [d.]hh:mm:ss.
        /// </summary>
        private static object ConvertCell(string cell, Type type)
        {
            // Strings are kept untrimmed, while enum names, bool words and TimeSpans are trimmed
            // first; int.Parse with NumberStyles.Integer itself allows surrounding spaces and a
            // sign.
            if (type == typeof(string))
                return cell;
            if (type.IsEnum)
                return Enum.Parse(type, cell.Trim(), true);
            if (type == typeof(int))
                return int.Parse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture);
            // The invariant culture makes "1.5" read as 1.5 on every device.
            if (type == typeof(float))
                return float.Parse(cell, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (type == typeof(double))
                return double.Parse(cell, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (type == typeof(decimal))
                return decimal.Parse(cell, NumberStyles.Number, CultureInfo.InvariantCulture);
            if (type == typeof(bool))
            {
                bool flag;
                if (bool.TryParse(cell.Trim(), out flag))
                    return flag;
                // This is the fallback when the cell is not a bool word: "1" gives true, "0"
                // false, and a word such as "yes" throws a FormatException.
                return int.Parse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture) != 0;
            }
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(cell.Trim(), CultureInfo.InvariantCulture);
            // Any other type goes through Convert.ChangeType, which handles IConvertible types
            // such as long or byte and throws for the rest, dropping the row.
            return Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The members of one type bound to the columns of one header.
        /// </summary>
        private class RowMapper
        {
            private readonly Type type;
            /// <summary>
            /// Pairs of a header column index and a setter, in header order; one column may carry
            /// several setters.
            /// </summary>
            private readonly List<KeyValuePair<int, Action<object, string>>> setters = new List<KeyValuePair<int, Action<object, string>>>();

            public RowMapper(Type type, string[] keys)
            {
                this.type = type;
                Dictionary<string, List<Action<object, string>>> members = CollectMembers(type);
                // Columns no member names get no setter. A name repeated in the header binds its
                // members to each copy, so the later non-empty cell overwrites the earlier one.
                for (int i = 0; i < keys.Length; i++)
                {
                    List<Action<object, string>> columnSetters;
                    if (members.TryGetValue(keys[i], out columnSetters))
                    {
                        foreach (Action<object, string> setter in columnSetters)
                            setters.Add(new KeyValuePair<int, Action<object, string>>(i, setter));
                    }
                }
            }

            /// <summary>
            /// A struct is filled boxed and returned boxed.
            /// </summary>
            public object Create(string[] cells)
            {
                // Passing true allows a non-public parameterless constructor. Field initializers
                // run here, so a Cost built in its declaration exists before setter methods change
                // it.
                object target = Activator.CreateInstance(type, true);
                foreach (KeyValuePair<int, Action<object, string>> setter in setters)
                {
                    string cell = setter.Key < cells.Length ? cells[setter.Key] : string.Empty;
                    // An empty cell leaves the member at its initializer value; for example, an
                    // empty price_type keeps CoinsOnly.
                    if (cell.Length == 0)
                        continue;
                    setter.Value(target, cell);
                }
                return target;
            }

            private static Dictionary<string, List<Action<object, string>>> CollectMembers(Type type)
            {
                Dictionary<string, List<Action<object, string>>> members = new Dictionary<string, List<Action<object, string>>>();

                // Only public instance fields, inherited public ones included, are bound; private
                // fields are reached only through setter methods, and a field marked with an empty
                // name is skipped.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    CSVNameAttribute attribute = field.GetCustomAttribute<CSVNameAttribute>();
                    string column = attribute != null ? attribute.name : field.Name;
                    if (string.IsNullOrEmpty(column))
                        continue;
                    FieldInfo target = field;
                    Add(members, column, (obj, cell) => target.SetValue(obj, ConvertCell(cell, target.FieldType)));
                }

                // Using DeclaredOnly on each level of the base chain finds private setter methods
                // of base classes, which GetMethods on the derived type alone would not return.
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        CSVNameAttribute attribute = method.GetCustomAttribute<CSVNameAttribute>();
                        if (attribute == null || string.IsNullOrEmpty(attribute.name))
                            continue;
                        ParameterInfo[] parameters = method.GetParameters();
                        // Marked methods with any other parameter count are skipped without a log.
                        if (parameters.Length != 1)
                            continue;
                        MethodInfo target = method;
                        Type parameterType = parameters[0].ParameterType;
                        Add(members, attribute.name, (obj, cell) => target.Invoke(obj, new object[] { ConvertCell(cell, parameterType) }));
                    }
                }

                return members;
            }

            /// <summary>
            /// Keeps every setter for a column: fields come first, then methods from the type
            /// itself up through its bases, and Create runs them in that order.
            /// </summary>
            private static void Add(Dictionary<string, List<Action<object, string>>> members, string column, Action<object, string> setter)
            {
                List<Action<object, string>> list;
                if (!members.TryGetValue(column, out list))
                {
                    list = new List<Action<object, string>>();
                    members.Add(column, list);
                }
                list.Add(setter);
            }
        }
    }
}
