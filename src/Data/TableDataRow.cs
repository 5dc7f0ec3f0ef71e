using System.Collections.Generic;
using System.Globalization;

namespace Data
{
    /// <summary>
    /// One data row of a table, its cells read by column name.
    /// </summary>
    public class TableDataRow
    {
        private readonly Dictionary<string, string> cells;

        public TableDataRow(string[] keys, string[] values)
        {
            cells = new Dictionary<string, string>(keys.Length);
            for (int i = 0; i < keys.Length; i++)
            {
                // The first of two columns with the same name wins; missing trailing cells read
                // as empty.
                if (!cells.ContainsKey(keys[i]))
                    cells.Add(keys[i], i < values.Length ? values[i] : string.Empty);
            }
            id = GetInt("id", -1);
        }

        /// <summary>
        /// The "id" cell, or -1 when the table has no such column or the cell is not a number.
        /// </summary>
        public int id { get; private set; }

        /// <summary>
        /// The default when the column is missing or the cell is empty or not a whole number.
        /// </summary>
        public int GetInt(string column, int defaultValue)
        {
            string cell;
            int result;
            if (cells.TryGetValue(column, out cell) && int.TryParse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }

        /// <summary>
        /// The default only when the column is missing; an empty cell reads as "".
        /// </summary>
        public string GetString(string column, string defaultValue)
        {
            string cell;
            return cells.TryGetValue(column, out cell) ? cell : defaultValue;
        }
    }
}
