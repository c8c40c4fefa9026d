// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): the data that a data link hands
// to its table: a grid of text.
using System.Collections.Generic;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public partial class LinkedData : DBObject
    {
    }

    public partial class TableContent : LinkedData
    {
        private readonly List<List<string>> m_rows = new List<List<string>>();
        private int m_columns;

        public int NumberOfRows
        {
            get { return m_rows.Count; }
        }

        public int NumberOfColumns
        {
            get { return m_columns; }
        }

        public int AppendRow(int count)
        {
            for (int i = 0; i < count; i++)
                m_rows.Add(new List<string>(new string[m_columns]));
            return m_rows.Count - 1;
        }

        public int AppendColumn(int count)
        {
            m_columns += count;
            foreach (var row in m_rows)
                row.AddRange(new string[count]);
            return m_columns - 1;
        }

        public void DeleteRow(int row, int count)
        {
            m_rows.RemoveRange(row, count);
        }

        public void DeleteColumn(int column, int count)
        {
            m_columns -= count;
            foreach (var row in m_rows)
                row.RemoveRange(column, count);
        }

        public void SetValue(int row, int column, string value)
        {
            m_rows[row][column] = value;
        }

        public string GetValue(int row, int column)
        {
            return m_rows[row][column];
        }
    }
}
