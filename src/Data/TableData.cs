using System.Linq;

namespace Data
{
    /// <summary>
    /// A whole table as text cells: the header cells and every data row.
    /// </summary>
    public class TableData
    {
        public TableData(string[] keys, TableDataRow[] rows)
        {
            this.keys = keys;
            this.rows = rows;
        }

        /// <summary>
        /// The header cells, in file order.
        /// </summary>
        public string[] keys { get; private set; }

        public TableDataRow[] rows { get; private set; }

        /// <summary>
        /// The first row whose "id" cell holds the id, or null.
        /// </summary>
        public TableDataRow GetRowById(int id)
        {
            return rows.FirstOrDefault(row => row.id == id);
        }

        /// <summary>
        /// One value per row, in row order; a missing or non-numeric cell gives 0.
        /// </summary>
        public int[] ColumnToArrayOfInt(string column)
        {
            return rows.Select(row => row.GetInt(column, 0)).ToArray();
        }
    }
}
