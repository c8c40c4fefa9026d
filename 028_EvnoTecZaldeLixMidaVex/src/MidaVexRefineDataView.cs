/*
 * Sorts a report table through its own position map layered over a DataView. m_iList holds
 * base-view positions in sorted order, and the explicit IList indexer maps through it. Each base
 * index update triggers Resort, which rebuilds the map from the Sort string; when the report has a
 * subtotal row, the last row is left out of the sort so it stays last. Compare orders rows column
 * by column using the report's declared data type for each column rather than the column's storage
 * type. The indexer also rebuilds the map lazily when its length no longer matches the row count,
 * unless NotNeedResort is set.
 */
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Windows.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text.RegularExpressions;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary>Provides powerful sorting capabilities for MidaVexRefineDataTable.</summary>
    public class MidaVexRefineDataView : DataView, System.Collections.IList, ICollection, IEnumerable
    {
        /// <summary>
        /// A sort term is either a bracketed name, which may contain spaces, or a run of non-space
        /// characters, optionally followed by spaces and ASC or DESC in any case. For example,
        /// "[Block Name] desc" yields ColName "Block Name" and Order "desc", while "Count" yields
        /// only ColName. ExplicitCapture keeps the unnamed groups from capturing.
        /// </summary>
        private static Regex sSortRegex = new Regex("^((\\[(?<ColName>.+)\\])|(?<ColName>\\S+))([ ]+(?<Order>ASC|DESC))?$", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
        /// <summary>
        /// Parallel to m_sortDirs, index for index; both are refilled by Resort from
        /// ParseSortString.
        /// </summary>
        private DataColumn[] m_sortColumns;
        private ListSortDirection[] m_sortDirs;
        private MidaVexRefineDataTable m_dxReport;
        /// <summary>
        /// Entry k is the base-view position shown at sorted position k; the subtotal row is never
        /// included.
        /// </summary>
        private List<int> m_iList = new List<int>();
        private string m_strSort = string.Empty;
        /// <summary>
        /// When false, Resort leaves m_iList untouched and the indexer stops throwing on stale
        /// entries.
        /// </summary>
        private bool m_bEnableResort = true;
        private bool m_bNotNeedResort;

        /// <summary>Sort order for this view.</summary>
        public new string Sort
        {
            get
            {
                return this.m_strSort;
            }
            set
            {
                // Assigns base.Sort and stores the same string, so Resort and the getter compare
                // against the exact text that was given.
                string sort = base.Sort = value;
                this.m_strSort = sort;
            }
        }

        public bool ResortEnabled
        {
            get
            {
                return this.m_bEnableResort;
            }
            set
            {
                this.m_bEnableResort = value;
            }
        }

        public bool NotNeedResort
        {
            get
            {
                return this.m_bNotNeedResort;
            }
            set
            {
                this.m_bNotNeedResort = value;
            }
        }

        /// <summary>
        /// The expected map length is Count - 1 when the report has a subtotal row and Count
        /// otherwise; a mismatch triggers Resort first. For example, 10 rows with a subtotal row
        /// expect 9 entries.
        /// </summary>
        object IList.this[int i]
        {
            get
            {
                if (!this.NotNeedResort)
                {
                    if (this.m_dxReport.HasSubTotalRow)
                    {
                        if (this.m_iList.Count != this.Count - 1)
                            this.Resort();
                    }
                    else if (this.m_iList.Count != this.Count)
                        this.Resort();
                }
                // Positions past the end of the map pass through unmapped; in the 10-row example,
                // i = 9 reaches the subtotal row directly, which keeps it last under any sort.
                if (i < this.m_iList.Count)
                {
                    // A stale entry at or beyond Count throws while resorting is enabled; with
                    // resorting disabled the raw position i is used instead.
                    if (this.m_iList[i] >= this.Count)
                    {
                        if (this.m_bEnableResort)
                            throw new IndexOutOfRangeException("base[i] out of range");
                    }
                    else
                        i = this.m_iList[i];
                }
                return base[i];
            }
            set
            {
                throw new NotImplementedException("IList.this[int i] prop set not implemented for TypeDataView");
            }
        }

        public MidaVexRefineDataView(DataTable dt, MidaVexRefineDataTable rpt)
            : base(dt)
        {
            this.m_dxReport = rpt;
        }

        /// <summary>Internal sort helper.</summary>
        protected int Compare(int x, int y)
        {
            if (x == y)
                return 0;
            DataRowView dataRowView1 = this[x];
            DataRowView dataRowView2 = this[y];
            for (int index1 = 0; index1 < this.m_sortColumns.Length; ++index1)
            {
                DataColumn sortColumn = this.m_sortColumns[index1];
                int index2 = this.m_dxReport.IndexOf(sortColumn.ColumnName);
                Type type = (Type)null;
                DataType dataType = this.m_dxReport[index2].FormatInfo.DataType;
                switch (dataType)
                {
                    case DataType.Integer:
                        type = typeof(int);
                        break;
                    case DataType.Real:
                        type = typeof(double);
                        break;
                    default:
                        if (dataType == DataType.Text)
                        {
                            type = typeof(string);
                            break;
                        }
                        break;
                }
                // +1 for ascending and -1 for descending; every per-column result is multiplied by
                // this sign.
                int num1 = this.m_sortDirs[index1] == ListSortDirection.Ascending ? 1 : -1;
                object val1 = dataRowView1.Row[sortColumn];
                object val2 = dataRowView2.Row[sortColumn];
                if (type != (Type)null && type != sortColumn.DataType)
                {
                    try
                    {
                        if (val1 != DBNull.Value)
                            val1 = Convert.ChangeType(val1, type);
                    }
                    catch (Exception ex)
                    {
                        // A value that fails conversion becomes DBNull, so it sorts with the nulls
                        // for this column.
                        RibbonUpdataEngine.NetExceptionProcess(ex);
                        val1 = DBNull.Value;
                    }
                    try
                    {
                        if (val2 != DBNull.Value)
                            val2 = Convert.ChangeType(val2, type);
                    }
                    catch (Exception ex)
                    {
                        RibbonUpdataEngine.NetExceptionProcess(ex);
                        val2 = DBNull.Value;
                    }
                }
                // When both values are DBNull after conversion, the unconverted originals are
                // compared, so two values that both failed conversion still order by their raw
                // contents.
                if (val1 == DBNull.Value && val2 == DBNull.Value)
                {
                    int num2 = this.CompareTwoObjects(dataRowView1.Row[sortColumn], dataRowView2.Row[sortColumn]);
                    if (num2 != 0)
                        return num1 * num2;
                }
                else
                {
                    // When exactly one value is null, the non-null one ranks higher under
                    // ascending order and lower under descending.
                    if (val1 != DBNull.Value && val2 == DBNull.Value)
                        return num1;
                    if (val1 == DBNull.Value && val2 != DBNull.Value)
                        return -num1;
                    int num2 = this.CompareTwoObjects(val1, val2);
                    if (num2 != 0)
                        return num1 * num2;
                }
            }
            return 0;
        }

        /// <summary>
        /// DBNull orders before any value. Operands that are not IComparable, or a CompareTo that
        /// throws, for example on mixed types, are reported and treated as equal.
        /// </summary>
        protected int CompareTwoObjects(object obj1, object obj2)
        {
            try
            {
                if (obj1 != DBNull.Value && obj2 == DBNull.Value)
                    return 1;
                if (obj1 == DBNull.Value && obj2 != DBNull.Value)
                    return -1;
                if (obj1 == DBNull.Value && obj2 == DBNull.Value)
                    return 0;
                IComparable comparable = obj1 as IComparable;
                IComparable obj = obj2 as IComparable;
                if (comparable == null || obj == null)
                    throw new Exception("not comparable!");
                return comparable.CompareTo(obj);
            }
            catch (Exception ex)
            {
                RibbonUpdataEngine.NetExceptionProcess(ex);
                return 0;
            }
        }

        protected override void UpdateIndex(bool force)
        {
            // Runs the base index rebuild first so that Count reflects the new rows before Resort
            // rebuilds the map from it.
            base.UpdateIndex(force);
            this.Resort();
        }

        /// <summary>Re-sorts the table.</summary>
        public void Resort()
        {
            if (!this.m_bEnableResort)
                return;
            // Starts from identity order 0..Count-1 and drops the subtotal row, then sorts.
            // ParseSortString is called with rejectNoResult set, so it throws rather than
            // returning no columns.
            if (this.Sort != string.Empty)
            {
                this.m_iList.Clear();
                for (int index = 0; index < this.Count; ++index)
                    this.m_iList.Add(index);
                if (this.m_dxReport != null && this.m_dxReport.HasSubTotalRow && this.m_iList.Count > 0)
                    this.m_iList.RemoveAt(this.m_iList.Count - 1);
                this.m_sortColumns = MidaVexRefineDataView.ParseSortString(this.Table, this.Sort, out this.m_sortDirs, true);
                this.m_iList.Sort(new Comparison<int>(this.Compare));
            }
            else
            {
                // With no sort string the map is identity order, still without the subtotal row.
                this.m_iList.Clear();
                for (int index = 0; index < this.Count; ++index)
                    this.m_iList.Add(index);
                if (this.m_dxReport == null || !this.m_dxReport.HasSubTotalRow || this.m_iList.Count <= 0)
                    return;
                this.m_iList.RemoveAt(this.m_iList.Count - 1);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The enumerator yields rows through the public DataView indexer, not through the
            // explicit IList indexer above.
            return (IEnumerator)new MidaVexRefineDataView.TypeDVEnumerator(this);
        }

        public IEnumerator GetEnumerator()
        {
            return (IEnumerator)new MidaVexRefineDataView.TypeDVEnumerator(this);
        }

        public void notifyCountListChanged()
        {
            // Raises ItemChanged for the last position, for example position 9 of 10 rows.
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, this.Count - 1));
        }

        /// <summary>Internal sort helper.</summary>
        internal static DataColumn[] ParseSortString(DataTable table, string sort, out ListSortDirection[] sortDirections, bool rejectNoResult)
        {
            DataColumn[] dataColumnArray = new DataColumn[0];
            sortDirections = (ListSortDirection[])null;
            ArrayList arrayList1 = (ArrayList)null;
            ArrayList arrayList2 = (ArrayList)null;
            if (sort != null && !sort.Equals(""))
            {
                arrayList1 = new ArrayList();
                arrayList2 = new ArrayList();
                foreach (string input in sort.Trim().Split(','))
                {
                    string str1 = input.Trim();
                    Match match = MidaVexRefineDataView.sSortRegex.Match(str1);
                    CaptureCollection captureCollection = match.Groups["ColName"].Captures;
                    if (captureCollection.Count == 0)
                        throw new IndexOutOfRangeException("Could not find column: " + str1);
                    string str2 = captureCollection[0].Value;
                    DataColumn dataColumn = table.Columns[str2];
                    if (dataColumn == null)
                    {
                        try
                        {
                            // A FormatException means the text was neither a column name nor a
                            // number; any other failure is reported through RibbonUpdataEngine and
                            // is not rethrown.
                            dataColumn = table.Columns[int.Parse(str2)];
                        }
                        catch (FormatException)
                        {
                            throw new IndexOutOfRangeException("Cannot find column " + str2);
                        }
                        catch (Exception ex)
                        {
                            RibbonUpdataEngine.NetExceptionProcess(ex);
                        }
                    }
                    arrayList1.Add((object)dataColumn);
                    captureCollection = match.Groups["Order"].Captures;
                    // An absent Order capture, or one equal to ASC ignoring case, gives Ascending;
                    // the only other text the regex accepts is DESC.
                    if (captureCollection.Count == 0 || string.Compare(captureCollection[0].Value, "ASC", StringComparison.OrdinalIgnoreCase) == 0)
                        arrayList2.Add((object)ListSortDirection.Ascending);
                    else
                        arrayList2.Add((object)ListSortDirection.Descending);
                }
                dataColumnArray = (DataColumn[])arrayList1.ToArray(typeof(DataColumn));
                sortDirections = new ListSortDirection[arrayList2.Count];
                for (int index = 0; index < sortDirections.Length; ++index)
                    sortDirections[index] = (ListSortDirection)arrayList2[index];
            }
            if (rejectNoResult)
            {
                if (dataColumnArray == null)
                    throw new SystemException("sort expression result is null");
                if (dataColumnArray.Length == 0)
                    throw new SystemException("sort expression result is 0");
            }
            return dataColumnArray;
        }

        /// <summary>
        /// Begins at -1 so that the first MoveNext lands on 0, and stops once the position reaches
        /// Count.
        /// </summary>
        private class TypeDVEnumerator : IEnumerator
        {
            private int m_pos;
            private MidaVexRefineDataView m_dv;

            public object Current
            {
                get
                {
                    return (object)this.m_dv[this.m_pos];
                }
            }

            public TypeDVEnumerator(MidaVexRefineDataView dv)
            {
                this.m_dv = dv;
                this.Reset();
            }

            public bool MoveNext()
            {
                ++this.m_pos;
                return this.m_dv.Count > this.m_pos;
            }

            public void Reset()
            {
                this.m_pos = -1;
            }
        }
    }
}
