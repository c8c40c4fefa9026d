using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using MidaVex.Properties;
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Internal;
using EvnoTec.ZaldeLix.MidaVex;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Windows.Data;
using Exception = System.Exception;
using Application = EvnoTec.ZaldeLix.ApplicationServices.Core.Application;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary>
    /// Implements IList over its report columns, but public Add, Insert and Remove and the indexer
    /// setter throw. Columns enter m_colList directly through Populate, RefreshReportUse,
    /// Columns_CollectionChanged and ReadColList.
    /// </summary>
    public class MidaVexRefineDataTable : IList<MidaVexRefineDataColumn>, IXmlSerializable
    {
        /// <summary>
        /// Ordered report columns. The list is null until Populate or ReadXml creates it, and its
        /// order is the column order of the CreateTable output.
        /// </summary>
        private List<MidaVexRefineDataColumn> m_colList = null;
        private bool m_multiSorted = false;
        private string m_sortSpecification = "";
        private string m_filterExpression = "";
        /// <summary>
        /// Starts true, so Begin/End and CmChanged_EventHandler treat a freshly populated table as
        /// merged even before AggregateIdenticalRows has run.
        /// </summary>
        private bool m_inAggregateMode = true;
        private DataTable m_resultTable = null;
        /// <summary>
        /// Footer modes taken off by BeginDataTablePersistentOperation, held here until
        /// EndDataTablePersistentOperation re-adds them.
        /// </summary>
        private Hashtable m_tblFooter = null;
        /// <summary>
        /// Set between Begin and End. A second Begin while it is set returns false, so only the
        /// outermost caller ends the operation.
        /// </summary>
        private bool m_persistOpBegined = false;
        private DataTable m_dataTable = null;
        /// <summary>
        /// Column data types in m_colList order. WriteXml and ReadColTypes fill it, and OriData
        /// reads it to type the columns when it rebuilds the table after deserialization.
        /// </summary>
        private List<Type> m_colTypes = new List<Type>();
        private MidaVexRefineDataView m_dataView = null;
        /// <summary>
        /// Maps an incoming column name that needed renaming to the replacement name used as that
        /// column's global name. It persists across Populate calls and XML, so the same incoming
        /// name gets the same replacement each time.
        /// </summary>
        private Dictionary<string, string> m_invalidColumnNames = new Dictionary<string, string>();

        /// <summary>
        /// Static, so every instance shares the type definitions and lookup that
        /// InitTypePropertySet set last.
        /// </summary>
        private static List<IMidaVexObjectTypeDef> m_selectedTypeAndProperties = new List<IMidaVexObjectTypeDef>();
        /// <summary>
        /// Property definitions keyed by their GlobalName; SetFormatInfo reads them to pick a
        /// column's unit type.
        /// </summary>
        private static Dictionary<string, IMidaVexObjectPropertyDef> m_propNameDescriptor = new Dictionary<string, IMidaVexObjectPropertyDef>();

        /// <summary>
        /// Object type global name to display name; Update copies these values into the
        /// ZcDxObjectTypeName cells.
        /// </summary>
        private Dictionary<string, string> m_objectDisplayPair = new Dictionary<string, string>();

        public int SubTotalRowIndex 
        {
            get
            {
                // The subtotal row is kept as the last row of the view, so its index is the view
                // count minus one. The result is -1 when no column has a subtotal mode or no table
                // exists.
                if (!HasSubTotalRow) return -1;
                if (m_dataTable == null) return -1;
                return ReportView.Count - 1;
            }
        }

        public bool InAggregateMode
        {
            get
            {
                return m_inAggregateMode;
            }
        }

        public bool MultiSorted
        {
            get
            {
                return m_multiSorted;
            }
            set
            {
                m_multiSorted = value;
            }
        }

        public string SortSpecification 
        {
            get
            {
                return m_sortSpecification;
            }
            set
            {
                m_sortSpecification = value;
                // Touches the view only when the text differs ordinally; the view's sort is
                // cleared before the new value is assigned.
                if (string.Compare(m_sortSpecification, ReportView.Sort, StringComparison.Ordinal) != 0)
                {
                    ReportView.Sort = "";
                    ReportView.Sort = m_sortSpecification;
                }
            }
        }

        public string FilterExpression
        {
            get
            {
                return m_filterExpression;
            }
            set
            {
                m_filterExpression = value;
            }
        }

        public bool HasSubTotalRow 
        {
            get
            {
                // True as soon as any column has a subtotal mode. AddFooter and RemoveFooter use
                // this to decide whether the last view row is a footer row to create, reuse or
                // delete.
                foreach (MidaVexRefineDataColumn col in this)
                {
                    if (col.SubTotalMode != MidaVexSubTotalMode.None) return true;
                }
                return false;
            }
        }

        public DataTable OriData 
        {
            get
            {
                // Builds the table lazily when columns exist but no table does, as after ReadXml
                // restored m_colList. It adds one column per report column, typed from m_colTypes
                // only when both lists have equal length; otherwise each column keeps the
                // DataColumn default type of string.
                if (m_dataTable == null && Count > 0)
                {
                    CreateTableAndView();
                    foreach (MidaVexRefineDataColumn col in this)
                    {
                        DataColumn dataCol = m_dataTable.Columns.Add(col.GlobalName);
                        if (m_colTypes.Count == m_colList.Count)
                        {
                            dataCol.DataType = m_colTypes[IndexOf(col)];
                        }
                    }
                    // Accepted so the new schema starts with no pending changes for later
                    // RejectChanges calls.
                    m_dataTable.AcceptChanges();
                }
                return m_dataTable;
            }
        }

        public DataTable ResultTable 
        {
            get
            {
                return m_resultTable;
            }
            set
            {
                m_resultTable = value;
            }
        }

        public Dictionary<string, string> ObjectDisplayPair
        {
            get
            {
                return m_objectDisplayPair;
            }
            set
            {
                m_objectDisplayPair = value;
            }
        }

        public MidaVexRefineDataView ReportView 
        {
            get
            {
                return m_dataView;
            }
        }

        public Dictionary<string, string> GlobalNameColumnNamePair
        {
            get
            {
                return m_invalidColumnNames;
            }
            set
            {
                m_invalidColumnNames = value;
            }
        }

        public MidaVexRefineDataColumn this[int i]
        {
            get
            {
                return m_colList[i];
            }
            set
            {
                // Replacing a column by index is refused.
                throw new Exception();
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public int Count
        {
            get
            {
                return m_colList.Count;
            }
        }

        public bool HasHiddenCols
        {
            get
            {
                foreach (MidaVexRefineDataColumn col in this)
                {
                    if ((col.Flags & MidaVexColumnFlags.Hidden) != 0) return true;
                }
                return false;
            }
        }

        public bool HasDataInView()
        {
            // A single row while some column has a subtotal is the footer row alone, so it counts
            // as no data. Otherwise the view needs at least one visible column not flagged
            // InternalUse. Example: with 5 rows the method returns true at the first such column;
            // with 1 row it must scan every column to rule out subtotals first.
            if (ReportView.Count > 0)
            {
                bool bOnlyOneRow = 1 == ReportView.Count;
                bool bHasVisibleCol = false;
                foreach (MidaVexRefineDataColumn col in this)
                {
                    if (bOnlyOneRow && col.SubTotalMode != MidaVexSubTotalMode.None) return false;
                    if (!bHasVisibleCol && col.IsVisible && (col.Flags & MidaVexColumnFlags.InternalUse) == 0)
                    {
                        if (!bOnlyOneRow) return true;
                        bHasVisibleCol = true;
                    }
                }
                if (bOnlyOneRow && bHasVisibleCol) return true;
            }
            return false;
        }

        private MidaVexRefineDataColumn CreateDxColumn2()
        {
            // Every column created here is wired to this table's combine-mode handlers, so a mode
            // change can be vetoed or can trigger a new merge.
            MidaVexRefineDataColumn col = new MidaVexRefineDataColumn();
            col.CombineModeChanged += new MidaVexCombineModeChangedEventHandler(CmChanged_EventHandler);
            col.CombineModeChanging += new MidaVexCombineModeChangingEventHandler(CmChanging_EventHandler);
            return col;
        }

        public void Add(MidaVexRefineDataColumn value)
        {
            throw new InvalidOperationException();
        }

        public void Clear()
        {
            m_colList.Clear();
        }

        public bool Contains(MidaVexRefineDataColumn value)
        {
            return m_colList.Contains(value);
        }

        public int IndexOf(MidaVexRefineDataColumn value)
        {
            return m_colList.IndexOf(value);
        }

        public int IndexOf(string globalName)
        {
            // Ordinal, case-sensitive match on GlobalName; returns -1 when there is none.
            for (int i = 0; i < Count; i++)
            {
                if (string.Compare(this[i].GlobalName, globalName, StringComparison.Ordinal) == 0)
                    return i;
            }
            return -1;
        }

        public void Insert(int index, MidaVexRefineDataColumn value)
        {
            throw new InvalidOperationException();
        }

        public bool Remove(MidaVexRefineDataColumn value)
        {
            throw new InvalidOperationException();
        }

        public void RemoveAt(int index)
        {
            Remove(this[index]);
        }

        IEnumerator<MidaVexRefineDataColumn> IEnumerable<MidaVexRefineDataColumn>.GetEnumerator()
        {
            return m_colList.GetEnumerator();
        }

        public IEnumerator GetEnumerator()
        {
            return m_colList.GetEnumerator();
        }

        public void CopyTo(MidaVexRefineDataColumn[] array, int arrayindex)
        {
            m_colList.CopyTo(array, arrayindex);
        }

        public MidaVexRefineDataTable()
        {
        }

        public MidaVexRefineDataTable(DataTable extractedData, List<IMidaVexObjectTypeDef> selectedTypesAndProperties)
        {
            Init(extractedData, selectedTypesAndProperties);
        }

        private void Init(DataTable extractedData, List<IMidaVexObjectTypeDef> selectedTypesAndProperties)
        {
            // Both arguments are required. The property lookup is set before Populate because
            // SetFormatInfo reads it while columns are created.
            if (extractedData == null) throw new System.ArgumentNullException();
            if (selectedTypesAndProperties == null) throw new System.ArgumentNullException();
            InitTypePropertySet(selectedTypesAndProperties);
            Populate(extractedData);
        }

        private void InitTypePropertySet(List<IMidaVexObjectTypeDef> selectedTypesAndProperties)
        {
            // When the verify call fails, the current shared lists are kept (created if null) and
            // nothing is replaced.
            if (!DebugUtil.Verify(selectedTypesAndProperties != null))
            {
                if (m_selectedTypeAndProperties == null)
                {
                    m_selectedTypeAndProperties = new List<IMidaVexObjectTypeDef>();
                }

                if (m_propNameDescriptor == null)
                {
                    m_propNameDescriptor = new Dictionary<string,IMidaVexObjectPropertyDef>();
                }

                return;
            }

            // Replaces the shared list and rebuilds the lookup. A GlobalName defined under more
            // than one type keeps the definition met last.
            m_selectedTypeAndProperties = selectedTypesAndProperties;
            if (m_propNameDescriptor == null)
            {
                m_propNameDescriptor = new Dictionary<string, IMidaVexObjectPropertyDef>();
            }
            else
            {
                m_propNameDescriptor.Clear();
            }

            foreach (IMidaVexObjectTypeDef typedef in m_selectedTypeAndProperties)
            {
                foreach (KeyValuePair<string, IMidaVexObjectPropertyDef> kvp in typedef.PropertyMap)
                {
                    m_propNameDescriptor[kvp.Value.GlobalName] = kvp.Value;
                }
            }
        }

        private void CreateTableAndView()
        {
            // Table and view are created as a pair, so the view wraps the table now held in
            // m_dataTable.
            m_dataTable = new DataTable();
            m_dataView = new MidaVexRefineDataView(m_dataTable, this);
        }

        public string getFirstVisibleColGlobalName()
        {
            // Picks the column used for automatic sorting. The count column wins if visible; next
            // comes ZcDxObjectTypeName if not hidden; then the first visible column not flagged
            // InternalUse. If none qualifies, index 0 is used. Example: with count hidden and the
            // name column at index 2 not hidden, the result is "ZcDxObjectTypeName".
            int index = 0;
            int countindex = GetCountColIndex();
            int nameindex = GetNameColIndex();
            if (countindex >= 0 && this[countindex].IsVisible)
            {
                index = countindex;
            }
            else if (nameindex >= 0 && (this[nameindex].Flags &MidaVexColumnFlags.Hidden) == 0)
            {
                index = nameindex;
            }
            else
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].IsVisible &&
                        ( this[i].Flags &MidaVexColumnFlags.InternalUse) == 0)
                    {
                        index = i;
                        break;
                    }
                }
            }
            return this[index].GlobalName;
        }

        private void AutoSortReport()
        {
            // An explicit sort specification always wins. Without one, the view is sorted
            // ascending on the first visible column, e.g. "ZcDxCount ASC", and reassigned only
            // when that text differs.
            if (!string.IsNullOrEmpty(this.SortSpecification)) return;
            string sortstring = getFirstVisibleColGlobalName() + " ASC";
            if (string.Compare(ReportView.Sort, sortstring, StringComparison.Ordinal) != 0)
            {
                ReportView.Sort = sortstring;
            }
        }

        private DataType GetAcadDataType(Type t)
        {
            // Maps 8-, 16- and 32-bit integers to Long, float and double to Double, and string and
            // DateTime to their own kinds. Any other type, including long and decimal, gives
            // Unknown, which CanCombineSum and IsNumericColumn treat as non-numeric.
            if (t == typeof(string))
            {
                return DataType.String;
            }
            if (t == typeof(System.Int16) ||
                t == typeof(System.Int32) || t == typeof(int) ||
                t == typeof(System.UInt16) || t == typeof(System.UInt32) || t == typeof(uint) ||
                t == typeof(sbyte) || t == typeof(System.Byte) || t == typeof(byte))
            {
                return DataType.Long;
            }
            if (t == typeof(System.DateTime))
            {
                return DataType.Date;
            }
            if (t == typeof(System.Single) || t == typeof(double))
            {
                return DataType.Double;
            }

            return DataType.Unknown;
        }

        private void SetFlagForInternalColumn(MidaVexRefineDataColumn dxColumn)
        {
            // Marks the two bookkeeping columns InternalUse. That keeps them out of CreateTable
            // output, row keys, show-all/hide-all and the choice of the first visible column.
            if (dxColumn.GlobalName == "ZcDxHandleData" ||
                dxColumn.GlobalName == "ZcDxObjectTypeGlobalName")
            {
                dxColumn.Flags = MidaVexColumnFlags.InternalUse;
            }
        }

        private void HandleIdenticalRows(List<int> removelist, Dictionary<string, Hashtable> sumdict)
        {
            // Groups OriData rows by GetRowHashCode. Every row after the first of a group goes
            // into removelist, and each row of a group gets the group size in the count column.
            // For groups of two or more, sumdict gets the totals of the Sum-mode columns; single
            // rows get an empty table. Example: rows 0, 2 and 5 share a key, so 2 and 5 are listed
            // for removal and all three get count 3. Without a count column nothing is grouped.
            int countindex = GetCountColIndex();
            if (countindex == -1)
            {
                    return;
            }

            string countname = this[countindex].GlobalName;
            Hashtable sametable = new Hashtable(this.OriData.Rows.Count);
            for (int index = 0; index < this.OriData.Rows.Count; ++index)
            {
                DataRow dr = this.OriData.Rows[index];
                string key = GetRowHashCode(dr);
                if (!sametable.ContainsKey(key))
                {
                    sametable[key] = new List<int>();
                }
                else
                {
                    // The first index of each key is never listed, so that row survives and later
                    // receives the group's sums.
                    removelist.Add(index);
                }

                (sametable[key] as List<int>).Add(index);
            }

            foreach (string key in sametable.Keys)
            {
                if (!(sametable[key] is List<int>))
                {
                        continue;   
                }

                List<int> indexlist = sametable[key] as List<int>;
                if (indexlist.Count == 0)
                {
                    continue;
                }

                foreach(int i in indexlist)
                {
                    // Written before any deletion, so AggregateIdenticalRows commits these counts
                    // with the next AcceptChanges.
                    OriData.Rows[i][countname] = indexlist.Count;
                }
                if (sumdict != null)
                {
                    Hashtable ht = new Hashtable();
                    sumdict.Add(key, ht);
                    // A single row needs no sum; its empty table makes the later write-back loop
                    // do nothing.
                    if (indexlist.Count != 1)
                    {
                        foreach (int ind in indexlist)
                        {
                            AddOneRowToSum(ht, this.OriData.Rows[ind]);
                        }
                    }
                }
            }
        }

        private void RefreshReportUse(DataTable newTable)
        {
            // Reconciles the existing report with a fresh extraction. It finds added columns (in
            // newTable only) and deleted ones (in OriData only, except the count column), drops
            // deleted columns with their filter, footer and sort term, reloads every row from
            // newTable, and appends report columns for new data columns. User column settings on
            // surviving columns are kept.
            List<string> addedColumnNames = new List<string>();
            foreach (DataColumn column in newTable.Columns)
            {
                if (column == null) continue;
                if (OriData.Columns.Cast<DataColumn>().FirstOrDefault(c => c != null && c.ColumnName.Equals(column.ColumnName, StringComparison.Ordinal)) != null) continue;
                addedColumnNames.Add(column.ColumnName);
            }
            
            List<string> deletedColumnNames = new List<string>();
            foreach (DataColumn column in OriData.Columns)
            {
                int reportdatacolindex = IndexOf(column.ColumnName);
                // Every table column must have a report column; a mismatch throws before anything
                // is changed.
                if (reportdatacolindex < 0 || reportdatacolindex >= Count) throw new ArgumentException();
                MidaVexRefineDataColumn colReportUse = this[reportdatacolindex];
                if (colReportUse == null) throw new ArgumentException();
                // The count column is skipped because it is not expected in newTable.
                if (colReportUse.Flags.HasFlag(MidaVexColumnFlags.Count)) continue;
                if (newTable.Columns.Cast<DataColumn>().FirstOrDefault(c => c != null && c.ColumnName.Equals(column.ColumnName, StringComparison.Ordinal)) != null) continue;
                deletedColumnNames.Add(column.ColumnName);
            }

            // Returns false when the caller already began the operation, as Populate does; the
            // caller then ends it.
            bool bBegined = this.BeginDataTablePersistentOperation();

            if (deletedColumnNames.Count > 0)
            {
                // Columns are removed from a copy, and the copy then replaces the table together
                // with a new view on it.
                DataTable tableCloned = this.OriData.Copy();
                foreach (string deletedColumnName in deletedColumnNames)
                {
                    int nColIndex = this.IndexOf(deletedColumnName);
                    if (nColIndex < 0 || nColIndex >= this.Count) continue;
                    MidaVexRefineDataColumn col = this[nColIndex];
                    this.ValidateBeforeColDeleted(ref tableCloned, nColIndex);
                    m_colList.Remove(col);
                }
                this.m_dataTable = tableCloned;
                this.m_dataView = new MidaVexRefineDataView(m_dataTable, this);
            }

            // Rows are cleared first, because a DataColumn's DataType can only be changed while
            // its table holds no data.
            this.OriData.Rows.Clear();
            foreach (DataColumn column in newTable.Columns)
            {
                DataColumn validCol = this.OriData.Columns.Cast<DataColumn>().FirstOrDefault(c => c != null && c.ColumnName.Equals(column.ColumnName, StringComparison.Ordinal));
                if (validCol != null)
                {
                    validCol.DataType = column.DataType;
                    validCol.Caption = column.Caption;
                    int index = this.IndexOf(column.ColumnName);
                    if (index >= 0 && index < this.Count)
                    {
                        MidaVexRefineDataColumn reportDataCol = this[index];
                        if (reportDataCol != null)
                        {
                            // The ZcDxObjectTypeName column keeps a display name it already has;
                            // every other column takes the caption from newTable.
                            if (string.IsNullOrEmpty(reportDataCol.DisplayName) ||
                            string.Compare(reportDataCol.GlobalName, "ZcDxObjectTypeName", StringComparison.Ordinal) != 0)
                            {
                                reportDataCol.DisplayName = column.Caption;
                                if (validCol.DataType != column.DataType)
                                {
                                    SetFormatInfo(reportDataCol, validCol);
                                }
                            }
                        }
                    }
                }
            }
            //now add new columns
            foreach (string addedColumnName in addedColumnNames)
            {
                DataColumn columnNew = newTable.Columns.Cast<DataColumn>().FirstOrDefault(c => c != null && c.ColumnName.Equals(addedColumnName, StringComparison.Ordinal));
                DataColumn dataCol = OriData.Columns.Add(addedColumnName, columnNew.DataType);
                dataCol.Caption = columnNew.Caption;

                // New columns get the same setup as in Populate: caption or name for display,
                // format info, and the internal flag where it applies.
                MidaVexRefineDataColumn col = this.CreateDxColumn2();
                if (!string.IsNullOrEmpty(columnNew.Caption))
                {
                    col.DisplayName = columnNew.Caption;
                }
                else
                {
                    col.DisplayName = addedColumnName;
                }
                col.GlobalName = addedColumnName;
                SetFormatInfo(col, columnNew);
                SetFlagForInternalColumn(col);
                this.m_colList.Add(col);
            }

            // Use a temporal string col name for marking each row,
            // By this way, we can avoid data resort, which is very 
            // time-consuming process, while aggregation after data 
            // refreshing (or data updating, data extracting etc.) 
            // P.S. This can only works when Count col exists at first row.
            string strColNameTemp = string.Empty;
            // The count column is used only if the table really has it; otherwise rows are added
            // without a count value.
            int countCol = GetCountColIndex();
            if (countCol > -1 && countCol < Count)
            {
                if (OriData.Columns.IndexOf(this[countCol].GlobalName) >= 0)
                {
                    strColNameTemp = this[countCol].GlobalName;
                }
            }

            // NotNeedResort is set while rows are added and cleared before the explicit Resort, so
            // the view is sorted once after the bulk load.
            this.m_dataView.NotNeedResort = true;
            foreach (DataRow row in newTable.Rows)
            {
                DataRow newRow = OriData.NewRow();
                foreach (DataColumn validCol in newTable.Columns)
                {
                    newRow[validCol.ColumnName] = row[validCol];
                }
                if (strColNameTemp != string.Empty)
                {
                    // Each incoming row starts as a single object, count 1, before any merge.
                    newRow[strColNameTemp] = 1;
                }
                OriData.Rows.Add(newRow);
            }

            this.m_dataView.NotNeedResort = false;
            m_dataView.Resort();
            // Commits the reloaded rows as the baseline that later RejectChanges calls return to.
            OriData.AcceptChanges();

            if (bBegined)
            {
                this.EndDataTablePersistentOperation();
            }
        }

        private void Populate(MidaVexRefineDataTable report)
        {
            // Runs the other report's persistent operation around the load, so its footers and
            // merge state are restored only if this call began it.
            bool bSpecialOpBegined = report.BeginDataTablePersistentOperation();
            Populate(report.OriData);
            if (bSpecialOpBegined) report.EndDataTablePersistentOperation();
        }

        private void ValidateBeforeColDeleted(ref DataTable tableCloned, int nColIndex)
        {
            // The footer goes first, then the filter, which also reapplies the row filter without
            // the column, then the data column from the copy. Last, the column's term is cut from
            // the sort specification, e.g. "A ASC,B DESC" loses B to become "A ASC".
            MidaVexRefineDataColumn col = this[nColIndex];
            this.RemoveFooter(nColIndex);
            bool bBegined = this.BeginDataTablePersistentOperation();
            this.RemoveFilter(nColIndex);
            tableCloned.Columns.Remove(col.GlobalName);
            string sDeleteCol = col.GlobalName;
            this.SortSpecification = ReplaceColFromSortString(this.SortSpecification, sDeleteCol, "");
            if (bBegined)
            {
                this.EndDataTablePersistentOperation();
            }
        }

        private Hashtable RemoveAllColumnsFooter()
        {
            // Records every column's subtotal mode keyed by the column object, removing the footer
            // only when a table exists. RefreshAllFooters takes the same table to recompute the
            // footers.
            Hashtable tbl = new Hashtable();
            foreach (MidaVexRefineDataColumn col in this)
            {
                if (col.SubTotalMode != MidaVexSubTotalMode.None)
                {
                    tbl[col] = col.SubTotalMode;
                    if (m_dataTable != null)
                        this.RemoveFooter(IndexOf(col));
                }
            }
            return tbl;
        }

        public void RemoveAllColumnsFooterPublic()
        {
            // Clears every subtotal mode and blanks the matching cells of the last view row, then
            // deletes that row once no column has a subtotal.
            foreach (MidaVexRefineDataColumn col in this)
            {
                if (col.SubTotalMode != MidaVexSubTotalMode.None)
                {
                    if (m_dataTable != null)
                    {
                        col.SubTotalMode = MidaVexSubTotalMode.None;
                        if (ReportView.Count > 0)
                            ReportView[ReportView.Count - 1][col.GlobalName] = System.DBNull.Value;
                    }
                }
            }
            if (!HasSubTotalRow) ReportView.Delete(ReportView.Count - 1);
        }

        private void RefreshAllFooters(Hashtable tbl)
        {
            // Re-adds each recorded footer through AddFooter, so totals are recomputed from the
            // rows now in the view rather than copied.
            if (tbl.Count == 0) return;
            foreach (MidaVexRefineDataColumn col in this)
            {
                if (tbl.ContainsKey(col))
                {
                    this.AddFooter(IndexOf(col), (MidaVexSubTotalMode)tbl[col]);
                }
            }
        }

        private void UpdateRows(DataRow[] rows, Hashtable ht, string strKey, DataTable ExtractedDt, DataTable ExternalDt, DataRow row)
        {
            // For each matched row, copies every external column except the key into the extracted
            // column that ht maps it to, converted to that column's type. A failed conversion or a
            // null result stores DBNull.
            foreach (DataRow dr in rows)
            {
                foreach(DataColumn t in ExternalDt.Columns)
                {
                    if (string.Compare(t.ColumnName, strKey, StringComparison.Ordinal) == 0) continue;
                    // ht maps an external column name to the extracted table's column name.
                    string strColName = ht[t.ColumnName] as string;
                    object objval;
                    try
                    {
                        objval = Convert.ChangeType(row[t.ColumnName], ExtractedDt.Columns[strColName].DataType);
                    }
                    catch (Exception e)
                    {
                        RibbonUpdataEngine.NetExceptionProcess(e);
                        objval = DBNull.Value;
                    }
                    if (objval == null) objval = DBNull.Value;
                    dr[strColName] = objval;
                }
            }
        }

        private void Columns_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            // Adds a report column for a DataColumn carried by the event, with a display name made
            // unique by GetColDispName and format info from the data column.
            MidaVexRefineDataColumn col = this.CreateDxColumn2();
            DataColumn dataCol = e.Element as DataColumn;
            col.DisplayName = GetColDispName(dataCol.ColumnName);
            col.GlobalName = dataCol.ColumnName;
            this.SetFormatInfo(col, dataCol);
            m_colList.Add(col);
        }

        private string GetCountColDispName()
        {
            // Starts from the resource text and pads it with one space on each side until no
            // column shows that display name. Example: if the text is already used, the candidate
            // becomes the text with a space on each side, then two spaces on each side, and so on.
            string candidate = MidaVexRes.IDS_ZALDELIX_OBJECT_COUNT;
            while (true)
            {
                bool found = false;
                foreach (MidaVexRefineDataColumn c1 in this)
                {
                    if (String.Compare(c1.DisplayName, candidate, StringComparison.Ordinal) == 0)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    break;
                }
                else
                {
                    candidate = " " + candidate + " ";
                }
            }
            return candidate;
        }

        private bool BeginDataTablePersistentOperation()
        {
            // Opens a bulk change. Resorting is turned off, footers are taken off into
            // m_tblFooter, and the data is reset to a stable state. Returns true only for the call
            // that opened it.
            if (m_persistOpBegined) return false;
            // Reading OriData builds the table first if only the column list exists.
            DataTable table = OriData;
            if (ReportView != null) ReportView.ResortEnabled = false;
            m_persistOpBegined = true;
            // Remove all columns footer for ease of updating sum.
            // Store these footer'info at member varible m_tblFooter temporarily.
            m_tblFooter = RemoveAllColumnsFooter();
            if (m_inAggregateMode)
            {
                // Undoes uncommitted changes left by AggregateIdenticalRows, restoring the deleted
                // duplicates and the original sum values. Counts were committed earlier, so they
                // stay.
                table.RejectChanges();
            }
            else
            {
                // This is really important,
                // before any update process, accept all changed operation once first,
                // then data state of table won't be changed.
                // This will avoid column editing operation after data updating,
                // while data is incorrect in that case.
                table.AcceptChanges();
            }
            return true;
        }

        private void EndDataTablePersistentOperation()
        {
            if (m_persistOpBegined)
            {
                // Commits whatever the caller changed, so the merge below starts from it.
                OriData.AcceptChanges();
            }
            m_persistOpBegined = false;
            // Some operations cause automatically aggregation. (Window from extractint to Reporting, or Use Count Column when UI refreshed)
            // Considering that, there is no need for both beginning success and no aggregate.
            // So make these operations aggregated agin.
            if (m_inAggregateMode)
            {
                // Merges again after the change. AggregateIdenticalRows first runs
                // UnAggregateIdenticalRows because the mode flag is still set, which resets counts
                // to 1 before regrouping.
                this.AggregateIdenticalRows();
            }
            // Footers are re-added last, so their totals reflect the merged rows.
            this.RefreshAllFooters(m_tblFooter);
            if (ReportView != null) ReportView.ResortEnabled = true;
        }

        /// <summary>
        /// single quote's escape char should be 2 single quote chars
        /// </summary>
        /// <param name="s">original string</param>
        /// <returns>escaped string</returns>
        private static string EscapeSqlString(string s)
        {
            return s.Replace("'", "''");
        }

        public void Populate(DataTable extractedData)
        {
            // Renames invalid or duplicate incoming column names first, so the global names used
            // below match earlier runs.
            ValidateColumnNames(extractedData);

            // First population builds everything; later calls take the refresh path below.
            if (m_colList == null || m_colList.Count == 0)
            {
                CreateTableAndView();
                m_colList = new List<MidaVexRefineDataColumn>();

                // 1 -- Create Count column
                string globalName = "ZcDxCount";
                MidaVexRefineDataColumn col = CreateDxColumn2();
                col.Flags = MidaVexColumnFlags.Count;
                col.GlobalName = globalName;
                col.DisplayName = GetCountColDispName();
                MidaVexFormatInfo formatinfo = col.FormatInfo;
                formatinfo.DataType = GetAcadDataType(typeof(int));
                col.FormatInfo = formatinfo;

                m_colList.Add(col);
                OriData.Columns.Add(new DataColumn(globalName, typeof(int)));

                // 2 -- Create other columns
                DataTableReader reader = new DataTableReader(extractedData);
                // Load adds the extracted columns after ZcDxCount and copies all rows.
                OriData.Load(reader);

                foreach (DataColumn column in extractedData.Columns)
                {
                    // Captions do not come through the reader, so they are copied over by column
                    // name.
                    OriData.Columns[column.ColumnName].Caption = column.Caption;
                }

                foreach (DataColumn rawColumn in OriData.Columns)
                {
                    if (string.Compare(rawColumn.ColumnName, globalName, StringComparison.Ordinal) == 0)
                    {
                        continue;
                    }
                    MidaVexRefineDataColumn c = this.CreateDxColumn2();
                    if (rawColumn.Caption != null && rawColumn.Caption.Length > 0)
                    {
                        c.DisplayName = rawColumn.Caption;
                    }
                    else
                    {
                        c.DisplayName = rawColumn.ColumnName;
                    }
                    c.GlobalName = rawColumn.ColumnName;
                    this.SetFormatInfo(c, rawColumn);
                    this.SetFlagForInternalColumn(c);
                    m_colList.Add(c);
                }

                foreach (DataRow row in OriData.Rows)
                {
                    // Each loaded row stands for one object until rows are merged.
                    row[globalName] = 1;
                }
                // Commits the loaded rows as the baseline for later RejectChanges.
                OriData.AcceptChanges();
                return;
            }

            // Retain existing rows so that the user's display options are remembered, even if we re-extract data.
            BeginDataTablePersistentOperation();
            // RefreshReportUse finds the operation already open, so its own Begin returns false
            // and the operation is ended here.
            RefreshReportUse(extractedData);
            // Ends only if the flag is still set, which it is after the Begin above succeeded.
            if (m_persistOpBegined) EndDataTablePersistentOperation();
        }

        //
        // Data process to deliver to output data table
        //
        public DataTable CreateTable()
        {
            // Builds the output table from the view. Only columns that are neither InternalUse nor
            // Hidden are used, in report order, and rows are read in view order including the
            // footer row. A cell that fails to convert becomes DBNull.
            if (OriData == null) return null;

            // Part 1 -- Create table(columns only)
            m_resultTable = new DataTable();
            // Calls the view's Resort before reading rows, so row order follows the current sort.
            ReportView.Resort();
            // filter the columns in order at first
            foreach (MidaVexRefineDataColumn col in this)
            {
                if (((col.Flags & MidaVexColumnFlags.InternalUse) == 0) &&
                    ((col.Flags & MidaVexColumnFlags.Hidden) == 0))
                {
                    DataColumn dtCol = OriData.Columns[col.GlobalName];
                    DataColumn dataCol = m_resultTable.Columns.Add(dtCol.ColumnName, dtCol.DataType);
                    dataCol.Caption = col.DisplayName;
                    // A column with a format string, or one whose original type is Double,
                    // receives formatted text, so its output type is string.
                    if (!string.IsNullOrEmpty(col.FormatInfo.Format))
                    {
                        dataCol.DataType = typeof(string);
                    }
                    else if (DataType.Double == col.OriginalFormatInfo.DataType)
                    {
                        dataCol.DataType = typeof(string);
                    }
                }
            }

            IList views = ReportView;
            for (int j = 0; j < ReportView.Count; j++)
            {
                DataRowView drv = (DataRowView)views[j];
                // Rows marked Deleted, such as merged-away duplicates, are skipped.
                if (drv.Row.RowState == DataRowState.Deleted) continue;
                // Fill the data
                DataRow dr = m_resultTable.NewRow();
                foreach (DataColumn col in m_resultTable.Columns)
                {
                    try
                    {
                        int index = IndexOf(col.ColumnName);
                        MidaVexFormatInfo formatinfo = this[index].FormatInfo;
                        // Without a format string, ConvertValue renders the value by unit type;
                        // with one, ApplyFormat renders it and empty cells stay DBNull.
                        if (formatinfo.Format == null || formatinfo.Format.Length == 0 )
                        {
                            dr[col.ColumnName] = ConvertValue(drv.Row[col.ColumnName], this[index].OriginalFormatInfo);
                        }
                        else
                        {
                            object objval = drv.Row[col.ColumnName];
                            if (objval == null || objval == DBNull.Value)
                            {
                                dr[col.ColumnName] = DBNull.Value;
                            }
                            else
                            {
                                dr[col.ColumnName] = ApplyFormat(objval, formatinfo);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The error is reported and only this cell is blanked; the row is still
                        // added.
                        RibbonUpdataEngine.NetExceptionProcess(e);
                        dr[col.ColumnName] = DBNull.Value;
                    }
                }
                m_resultTable.Rows.Add(dr);
            }

            m_resultTable.AcceptChanges();
            return m_resultTable;
        }

        public static string ApplyFormat(object obj, MidaVexFormatInfo finfo)
        {
            // "%lu6" uses the working database's Lunits, while "%lu3" and "%lu4" fix the format
            // number at 3 and 4. All three go through GetFormatValue, which also honours a "%prN"
            // precision. Any other format is handed to Utils.ApplyZcValueFormat.
            if (finfo.Format.Contains("%lu6"))
            {
                int nLunits = HostApplicationServices.WorkingDatabase.Lunits;
                return GetFormatValue(obj, finfo, nLunits);
            }
            else if (finfo.Format.Contains("%lu3"))
            {
                return GetFormatValue(obj, finfo, 3);
            }
            else if (finfo.Format.Contains("%lu4"))
            {
                return GetFormatValue(obj, finfo, 4);
            }
            return Utils.ApplyZcValueFormat (obj, finfo.Format);
        }

        internal static DataRow[] GetMatchedRowsWithFormat(
            DataTable ExtractedDt, string strExtractedKey,
            string strExternalKey, DataRow externalRow, bool bTrimSpace, MidaVexRefineDataColumn dxcol)
        {
            // Matches rows by formatted text. It returns null when the external value is null or
            // DBNull, or when dxcol is null or has an empty format; otherwise it returns an array,
            // possibly empty.
            bool bStringType = (ExtractedDt.Columns[strExtractedKey].DataType == typeof(string));
            DataRow[] rows = null;
            object t = externalRow[strExternalKey];
            if (t == null || DBNull.Value == t) return rows;
            if (dxcol != null &&dxcol.FormatInfo.Format != string.Empty)
            {
                List<DataRow> tmprows = new List<DataRow>();
                foreach (DataRow dr in ExtractedDt.Rows)
                {
                    try
                    {
                        if (dr[strExtractedKey] == DBNull.Value) continue;
                        string strValue = ApplyFormat(dr[strExtractedKey], dxcol.FormatInfo);
                        if (strValue == null || strValue == "") continue;
                        // Compares the formatted text with the external value's text. For string
                        // keys with trimming on, a second compare ignores surrounding spaces, e.g.
                        // " A1 " matches "A1".
                        if (strValue == t.ToString())
                            tmprows.Add(dr);
                        else if (bStringType && bTrimSpace && strValue.Trim() == t.ToString().Trim())
                            tmprows.Add(dr);
                    }
                    catch (Exception e)
                    {
                        // A row whose value cannot be formatted is skipped, and the search goes
                        // on.
                        RibbonUpdataEngine.NetExceptionProcess(e);
                    }
                }
                rows = tmprows.ToArray();
            }
                return rows;
        }

        public static DataRow[] GetMatchedRows(
            DataTable ExtractedDt, string strExtractedKey,
            string strExternalKey, DataRow externalRow, bool bTrimSpace)
        {
            // Finds extracted rows whose key equals the external row's value through a
            // DataTable.Select filter, with single quotes doubled by EscapeSqlString. A null or
            // DBNull external value returns null.
            DataRow[] rows = null;
            string strFilter = "";
            bool bStringType = (ExtractedDt.Columns[strExtractedKey].DataType == typeof(string));
            object matchedValue = externalRow[strExternalKey];
            object expectedVal = null;
            if (matchedValue == null || DBNull.Value == matchedValue) return rows;
            if (!bStringType)
            {
                try
                {
                    // Non-string keys are first converted to the extracted column's type, so e.g.
                    // external text "7" matches an int key as [Key] = '7'. A failed conversion
                    // returns null.
                    expectedVal = Convert.ChangeType(matchedValue, ExtractedDt.Columns[strExtractedKey].DataType);
                    strFilter = string.Format("[{0}] = '{1}'", strExtractedKey, EscapeSqlString(expectedVal.ToString()));
                }
                catch (Exception e)
                {
                    RibbonUpdataEngine.NetExceptionProcess(e);
                    return rows;
                }
            }
            else
            {
                strFilter = string.Format("[{0}] = '{1}'", strExtractedKey, EscapeSqlString(matchedValue.ToString()));
            }

            rows = ExtractedDt.Select(strFilter);
            // Only for string keys with trimming on, and only when the exact filter found nothing,
            // a second filter compares trimmed values on both sides.
            if ((rows == null || rows.Length == 0) && (bTrimSpace && bStringType))
            {
                strFilter = string.Format("trim([{0}]) = '{1}'", strExtractedKey, EscapeSqlString(matchedValue.ToString().Trim()));
                rows = ExtractedDt.Select(strFilter);
            }
            return rows;
        }

        public DataTable Create(DataTable rawTable, List<IMidaVexObjectTypeDef> selectedTypesAndProperties)
        {
            // Init populates the table, or refreshes it if columns were restored by ReadXml, so
            // column settings survive re-extraction. Update with the stored pair applies object
            // display names and no property names; it returns early when the pair is empty.
            Init(rawTable, selectedTypesAndProperties);
            Update(m_objectDisplayPair, null);

            try
            {
                // A stored filter that no longer evaluates, for example one naming a dropped
                // column, makes the view throw; then all column filters are cleared instead.
                this.ReportView.RowFilter = this.FilterExpression;
            }
            catch (Exception)
            {
                this.ResetAllFilters();
            }
            this.ReportView.Sort = this.SortSpecification;
            // Runs after the stored sort is applied and does something only when that sort is
            // empty.
            AutoSortReport();

            // Taking footers off and re-adding them recomputes every subtotal for the filtered and
            // sorted rows.
            Hashtable tbl = this.RemoveAllColumnsFooter();
            RefreshAllFooters(tbl);
            return CreateTable();
        }

        public void CreateWithoutResult(System.Data.DataTable rawTable, List<IMidaVexObjectTypeDef> selectedTypesAndProperties)
        {
            // Same steps as Create, except the output table is not built.
            Init(rawTable, selectedTypesAndProperties);
            Update(m_objectDisplayPair, null);

            try
            {
                this.ReportView.RowFilter = this.FilterExpression;
            }
            catch (Exception)
            {
                this.ResetAllFilters();
            }
            this.ReportView.Sort = this.SortSpecification;
            AutoSortReport();

            Hashtable tbl = this.RemoveAllColumnsFooter();
            RefreshAllFooters(tbl);
        }

        private void ChangeNameFor(DataTable rawTable, string colName)
        {
            DataColumn col = rawTable.Columns[colName];
            // A name renamed before reuses its earlier replacement. First the same routine runs
            // for that replacement name, which moves aside any column already carrying it; then
            // this column takes it.
            if (m_invalidColumnNames.ContainsKey(colName))
            {
                ChangeNameFor(rawTable, m_invalidColumnNames[colName]);
                if (col != null)
                {
                    col.ColumnName = m_invalidColumnNames[colName];
                }
            }
            else if (col != null)
            {
                string baseName = "GlobalName";
                int nTemp = 1;
                string changedName;
                do
                {
                    // Picks the first GlobalNameN not used by the map or the table. Example: "Net
                    // Area" with GlobalName1 taken becomes GlobalName2, and the map records "Net
                    // Area" -> "GlobalName2".
                    changedName = baseName + nTemp++;
                } while (m_invalidColumnNames.ContainsValue(changedName) || rawTable.Columns[changedName] != null);

                m_invalidColumnNames[colName] = changedName;
                col.ColumnName = changedName;
            }
        }

        private void ValidateColumnNames(DataTable rawTable)
        {
            // Renames columns of rawTable in place so every name is usable as a global name. The
            // map is kept consistent with the columns present.
            if (m_invalidColumnNames == null)
                m_invalidColumnNames = new Dictionary<string, string>();

            // Get all existing column names
            List<string> rawColumnNames = new List<string>();
            foreach (DataColumn column in rawTable.Columns)
            {
                rawColumnNames.Add(column.ColumnName);
            }

            // 1 -- Change column names to be a valid format
            Regex reg = new Regex(@"[^a-zA-Z_0-9.]");
            // Any character outside letters, digits, underscore and dot triggers renaming, e.g.
            // "Net Area" because of the space.
            foreach (DataColumn column in rawTable.Columns)
            {
                if (reg.Match(column.ColumnName).Success)
                {
                    ChangeNameFor(rawTable, column.ColumnName);
                }
            }

            // 2 -- Remove unmatched name pairs with deleted columns
            List<string> colNamesDeleted = new List<string>();
            // For map entries whose column is gone, any column that now carries the old
            // replacement name is moved aside, so it is not mistaken for the vanished column.
            foreach (string key in m_invalidColumnNames.Keys)
            {
                if (!rawColumnNames.Contains(key))
                {
                    colNamesDeleted.Add(key);
                }
            }
            foreach (string colNameDeleted in colNamesDeleted)
            {
                if (reg.Match(colNameDeleted).Success)
                {
                    ChangeNameFor(rawTable, colNameDeleted);
                }
            }

            colNamesDeleted.Clear();
            foreach (string key in m_invalidColumnNames.Keys)
            {
                colNamesDeleted.Add(key);
            }
            // Then entries for columns no longer in the incoming table are dropped.
            foreach (string colNameDeleted in colNamesDeleted)
            {
                if (!rawColumnNames.Contains(colNameDeleted))
                {
                    m_invalidColumnNames.Remove(colNameDeleted);
                }
            }

            // 3 -- Change column names to avoid the same columns.
            rawColumnNames.Clear();
            // Names equal ignoring case are renamed after the first, e.g. "Layer" stays and a
            // later "LAYER" gets a replacement name.
            foreach (DataColumn column in rawTable.Columns)
            {
                string key = column.ColumnName.ToUpper();
                if (rawColumnNames.Contains(key))
                {
                    ChangeNameFor(rawTable, column.ColumnName);
                    continue;
                }
                rawColumnNames.Add(key);
            }
        }

        private void SetFormatInfo(MidaVexRefineDataColumn dxColumn, DataColumn col)
        {
            // Reads, updates and writes back the column's OriginalFormatInfo, leaving the
            // user-editable FormatInfo alone.
            MidaVexFormatInfo formatInfo = dxColumn.OriginalFormatInfo;
            this.SetFormatInfo(ref formatInfo, col); // Set format info never change format attributes in later op
            dxColumn.OriginalFormatInfo = formatInfo;
        }

        private void SetFormatInfo(ref MidaVexFormatInfo fi, DataColumn col)
        {
            // Set never change format attributes in later op
            fi.DataType = GetAcadDataType(col.DataType);
            MidaVexObjectPropertyDef propDef = null;
            IMidaVexObjectPropertyDef idef;
            // The column name is looked up directly first. Failing that, the incoming name that
            // maps to this replacement name is looked up; if neither has a definition, the unit
            // type is left as it was.
            if( m_propNameDescriptor.TryGetValue( col.ColumnName, out idef ) )
            {
                propDef = idef as MidaVexObjectPropertyDef;
                if (propDef != null)
                {
                    fi.UnitType = propDef.UnitType;
                }
            }
            else
            {
                if (GlobalNameColumnNamePair.ContainsValue(col.ColumnName))
                {
                    foreach(string globalname in GlobalNameColumnNamePair.Keys)
                    {
                        if (GlobalNameColumnNamePair[globalname] != col.ColumnName) continue;
                        if (! m_propNameDescriptor.TryGetValue(globalname, out idef) ) break;
                        propDef = idef as MidaVexObjectPropertyDef;
                        if (propDef == null) break;
                        fi.UnitType = propDef.UnitType;
                        break;
                    }
                }
            }
        }

        public void Update(Dictionary<string, string> objectDisplayPair, Dictionary<string, string> propertyDisplayPair)
        {
            string globalname = "ZcDxObjectTypeGlobalName";
            string name = "ZcDxObjectTypeName";
            // Copies entries in only when a different dictionary is passed; passing
            // m_objectDisplayPair itself, as Create does, skips the copy.
            if ((object)m_objectDisplayPair != (object)objectDisplayPair)
            {
                foreach (string key in objectDisplayPair.Keys)
                {
                    m_objectDisplayPair[key] = objectDisplayPair[key];
                }
            }

            // With nothing to apply, returns before opening a persistent operation, so no merge or
            // footer rebuild happens.
            if ((propertyDisplayPair == null || propertyDisplayPair.Count == 0) &&
                (objectDisplayPair == null || objectDisplayPair.Count == 0))
            {
                return;
            }
            
            bool bBegined = BeginDataTablePersistentOperation();
            if (propertyDisplayPair != null)
            {
                foreach (string key in propertyDisplayPair.Keys)
                {
                    // Keys are incoming column names, translated to global names; names with no
                    // report column are skipped. Display names are made unique, e.g. "Length"
                    // becomes "Length2" if another column uses it.
                    string strGlobalColName = GetGlobalNameFromRawTableColName(key);
                    int nColIndex = IndexOf (strGlobalColName);
                    if (nColIndex < 0) continue;
                    MidaVexRefineDataColumn col = this[nColIndex];
                    col.DisplayName = GetColDispNameFor(propertyDisplayPair[key], col.GlobalName);
                }
            }
            if (objectDisplayPair != null)
            {
                // Each row's ZcDxObjectTypeName cell is set from its ZcDxObjectTypeGlobalName cell
                // via the pair; rows with unknown types keep their value.
                foreach (DataRow dr in OriData.Rows)
                {
                    if (objectDisplayPair.ContainsKey((string) dr[globalname]))
                    {
                        dr[name] = objectDisplayPair[(string) dr[globalname]];
                    }
                }
            }
            if (bBegined)
            {
                EndDataTablePersistentOperation();
            }
        }

        public void HideColumn(int nColIndex)
        {
            this.ColumnsVisible(nColIndex, false);
        }

        public void ShowColumn(int nColIndex)
        {
            ColumnsVisible(nColIndex, true);
        }

        private void ColumnsVisible(int nColIndex, bool bShow)
        {
            // Index -1 means every column not flagged InternalUse; a real index changes just that
            // column.
            if (nColIndex == -1)
            {
                foreach (MidaVexRefineDataColumn col in this)
                {
                    if ((col.Flags & MidaVexColumnFlags.InternalUse) != 0)
                        continue;
                    if (bShow)
                    {
                        col.Flags &= ~MidaVexColumnFlags.Hidden;
                    }
                    else
                    {
                        col.Flags |= MidaVexColumnFlags.Hidden;
                    }
                }
            }
            else
            {
                if (nColIndex < 0 && nColIndex >= Count) throw new ArgumentException();
                MidaVexRefineDataColumn col = this[nColIndex];
                if (bShow)
                {
                    col.Flags &= ~MidaVexColumnFlags.Hidden;
                }
                else
                {
                    col.Flags |= MidaVexColumnFlags.Hidden;
                }
            }

            // Hiding or showing can change the first visible column, so the automatic sort is
            // reapplied when no explicit sort is set.
            AutoSortReport();
        }

        public void ShowAllCols()
        {
            ColumnsVisible(-1, true);
        }

        /// <summary>
        /// A distance in the linear unit format lunitnumber (LUNITS numbering) with the format's
        /// "%prN" precision, or the drawing's precision when it names none.
        /// </summary>
        public static string GetFormatValue(object objval, MidaVexFormatInfo finfo, int lunitnumber)
        {
            // Example: format "%lu6%pr3" with Lunits 2 renders the value with distance format 2
            // and precision 3. Without "%pr", -1 is passed.
            Match pr = Regex.Match(finfo.Format, @"%pr(\d+)");
            int precision = pr.Success ? int.Parse(pr.Groups[1].Value) : -1;
            return Converter.DistanceToString(Convert.ToDouble(objval, System.Globalization.CultureInfo.InvariantCulture), (DistanceUnitFormat)lunitnumber, precision);
        }

        public bool IsCountCol(int nColIndex)
        {
            // Out-of-range indexes, including -1 from a failed name lookup, throw
            // ArgumentException.
            if (nColIndex < 0 || nColIndex > Count - 1) throw new ArgumentException();
            return (this[nColIndex].Flags & MidaVexColumnFlags.Count) != 0;
        }

        public int GetCountColIndex()
        {
            // Position of the first column flagged Count, or -1. Populate creates it at index 0,
            // but ChangeColumnPos can move it.
            int index = 0;
            foreach (MidaVexRefineDataColumn col in this)
            {
                if ((col.Flags & MidaVexColumnFlags.Count) == MidaVexColumnFlags.Count)
                    return index;
                index++;
            }
            return -1;
        }

        private static string ReplaceColFromSortString(string strSort, string strName, string strReplace)
        {
            // Replaces "Name ASC" or "Name DESC" as a whole word, then tidies the commas. Example:
            // removing B from "A ASC,B DESC,C ASC" gives "A ASC,,C ASC", then "A ASC,C ASC";
            // removing from the front leaves a leading comma that is cut off.
            string result = (new Regex(@"\b" + strName + @" (ASC|DESC)\b")).Replace(strSort, strReplace);
            result = result.Replace(",,", ",");
            if (result != null && result.Length > 0)
            {
                if (result[0] == ',')
                {
                    result = result.Remove(0, 1);
                }
                if (result[result.Length - 1] == ',')
                {
                    result = result.Remove(result.Length - 1, 1);
                }
            }
            return result;
        }

        public void UpdateSortString(string strName, bool bAcsend)
        {
            // In single mode the column simply replaces the sort. In multi mode a new column is
            // put in front, e.g. "B ASC" on "A ASC" gives "B ASC,A ASC". A term found in the
            // opposite direction is switched to the requested one, and a term already in the
            // requested direction is flipped, so "A ASC" asked for ascending again becomes "A
            // DESC".
            string strColSortString = strName + (bAcsend ? " ASC" : " DESC");
            string strColSortStringInverse = strName + (!bAcsend ? " ASC" : " DESC");
            if (!this.MultiSorted)  // sort list is single col mode
            {
                this.SortSpecification = strColSortString;
            }
            else if (this.SortSpecification.IndexOf(strColSortString, StringComparison.Ordinal) < 0)
            {
                if (this.SortSpecification.IndexOf(strColSortStringInverse, StringComparison.Ordinal) < 0)
                {
                    if (this.SortSpecification.Length != 0)
                        strColSortString += ",";
                    this.SortSpecification = strColSortString + this.SortSpecification;
                }
                else
                {
                    string newSortSpecificationString = ReplaceColFromSortString(this.SortSpecification, strName, strColSortString);
                    this.SortSpecification = newSortSpecificationString;
                }
            }
            else
            {
                string newSortSpecificationString = ReplaceColFromSortString(this.SortSpecification, strName, strColSortStringInverse);
                this.SortSpecification = newSortSpecificationString;
            }
            // The property setter already updates the view when the text changed; this assignment
            // and Resort also cover an unchanged text.
            ReportView.Sort = this.SortSpecification;
            ReportView.Resort();
        }

        public Collection<string> GetDisplayingFieldsDispName()
        {
            // Display names of the columns CreateTable outputs, in the same order.
            Collection<string> collection = new Collection<string>();
            foreach (MidaVexRefineDataColumn column in this)
            {
                string strDN = column.DisplayName;
                if (((column.Flags & MidaVexColumnFlags.InternalUse) == 0) &&
                    ((column.Flags & MidaVexColumnFlags.Hidden) == 0))
                {
                    collection.Add(strDN);
                }
            }
            return collection;
        }

        public bool CanCombineSum(int nColIndex)
        {
            // Sum is allowed only for Long or Double data that is not the count column; this also
            // drives CmChanging_EventHandler's veto.
            if (nColIndex < 0 || nColIndex > Count - 1) throw new ArgumentException();
            DataType type = GetAcadDataType(OriData.Columns[this[nColIndex].GlobalName].DataType);
            if (type == DataType.Long || type == DataType.Double)
            {
                if (!IsCountCol(nColIndex)) return true;
            }
            return false;
        }

        public bool CanCombineSum(string strGlobalColName)
        {
            // A name not found gives -1, which makes the index overload throw.
            int index = IndexOf(strGlobalColName);
            return CanCombineSum(index);
        }

        public bool IsNumericColumn(int nColIndex)
        {
            // Looks at the table column's actual type, not the format info, so a numeric column
            // with a display format still counts.
            if (nColIndex < 0 || nColIndex > Count - 1) throw new ArgumentException();
            DataType type = GetAcadDataType(OriData.Columns[this[nColIndex].GlobalName].DataType);
            if (type == DataType.Long || type == DataType.Double)
            {
                return true;
            }
            return false;
        }

        public bool IsNumericColumn(string strGlobalColName)
        {
            int index = IndexOf(strGlobalColName);
            return IsNumericColumn(index);
        }

        public void ChangeColumnPos(List<string> list)
        {
            // Moves the named columns to the front in the given order, skipping unknown names; the
            // rest keep their relative order. Example: [A,B,C,D] with list [C,A] becomes
            // [C,A,B,D].
            int index = 0;
            foreach (string strname in list)
            {
                int sindex = IndexOf(strname);
                if (sindex >= 0)
                {
                    MidaVexRefineDataColumn col = this[sindex];
                    m_colList.Remove(col);
                    m_colList.Insert(index++, col);
                }
            }
        }

        public bool AddFilter(int nColIndex, string strFilter)
        {
            // Sets one column's filter and rebuilds the combined row filter inside a persistent
            // operation, so merging and footers follow the new row set.
            if (nColIndex < 0 && nColIndex >= Count) throw new ArgumentException();
            if (strFilter == null || strFilter.Length == 0) throw new ArgumentNullException();
            bool bBegined = this.BeginDataTablePersistentOperation();
            MidaVexRefineDataColumn col = this[nColIndex];
            string oldFilter = col.Filter;
            string oldRowFilter = ReportView.RowFilter;
            col.Filter = strFilter;
            bool bSuccess = true;
            try
            {
                IntegrateFilters();
                ReportView.RowFilter = m_filterExpression;
            }
            catch (EvaluateException)
            {
                // A filter the view cannot evaluate is rolled back on the view and the column, and
                // false is returned.
                ReportView.RowFilter = oldRowFilter;
                col.Filter = oldFilter;
                bSuccess = false;
            }
            catch (Exception ex)
            {
                // Other exceptions are passed to NetExceptionProcess, and the method still returns
                // true.
                RibbonUpdataEngine.NetExceptionProcess(ex);
            }
            if (bBegined)
            {
                this.EndDataTablePersistentOperation();
            }
            return bSuccess;
        }

        public void RemoveFilter(int nColIndex)
        {
            if (nColIndex < 0 && nColIndex >= Count) throw new ArgumentException();
            // Clears one column's filter and reapplies the rest inside a persistent operation.
            bool bBegined = this.BeginDataTablePersistentOperation();
            this[nColIndex].Filter = "";
            this.IntegrateFilters();
            ReportView.RowFilter = m_filterExpression;
            if (bBegined)
            {
                this.EndDataTablePersistentOperation();
            }
        }

        public void IntegrateFilters()
        {
            // Joins every non-empty column filter with AND in column order, e.g. "A > 1" and "B =
            // 'x'" give "A > 1 AND B = 'x'", and applies the result to the view.
            m_filterExpression = "";
            foreach (MidaVexRefineDataColumn col in this)
            {
                if (col.Filter.Length != 0)
                {
                    if (m_filterExpression.Length != 0) 
                        m_filterExpression += " AND ";
                    m_filterExpression += col.Filter;
                }
            }
            ReportView.RowFilter = m_filterExpression;
        }

        public bool HasFilters()
        {
            return m_filterExpression.Length != 0;
        }

        public void ResetAllFilters()
        {
            // Clears every column filter and the view's row filter inside a persistent operation.
            bool bBegined = this.BeginDataTablePersistentOperation();
            m_filterExpression = "";
            foreach (MidaVexRefineDataColumn col in this)
                col.Filter = "";
            ReportView.RowFilter = m_filterExpression;
            if (bBegined)
            {
                this.EndDataTablePersistentOperation();
            }
        }

        public void AddFooter(int nColIndex, MidaVexSubTotalMode mode)
        {
            if (nColIndex < 0 && nColIndex >= Count) throw new ArgumentException();
            // Computes a Sum, Average, Max or Min over the view rows and writes it into the footer
            // row: a new row from AddNew when no subtotal exists yet, otherwise the last view row.
            object newValue = null;
            Type t = OriData.Columns[this[nColIndex].GlobalName].DataType;
            switch (mode)
            {
                case MidaVexSubTotalMode.Average:
                    {
                        int Num = 0; double dSum = 0.0;
                        foreach (DataRowView drv in ReportView)
                        {
                            // Cells that are null, DBNull (whose text is empty) or detached are
                            // ignored. This also skips this column's blank cell in an existing
                            // footer row.
                            if (drv[this[nColIndex].GlobalName] != null && drv[this[nColIndex].GlobalName].ToString().Length > 0 && drv.Row.RowState != DataRowState.Detached)
                            {
                                dSum += (double)Convert.ChangeType(drv[this[nColIndex].GlobalName], typeof(double));
                                ++Num;
                            }
                        }
                        // With no values, Average gives 0. Example: values 3 and 4 give 3.5.
                        newValue = (Num != 0) ? (object)(dSum / Num) : (object)dSum;
                        break;
                    }
                case MidaVexSubTotalMode.Max:
                    {
                        double dMax = double.MinValue;
                        bool bValid = false;
                        foreach (DataRowView drv in ReportView)
                        {
                            if (drv[this[nColIndex].GlobalName] != null && drv[this[nColIndex].GlobalName].ToString().Length > 0 && drv.Row.RowState != DataRowState.Detached)
                            {
                                bValid = true;
                                double dTemp = (double)Convert.ChangeType(drv[this[nColIndex].GlobalName], typeof(double));
                                if (dMax < dTemp) dMax = dTemp;
                            }
                        }
                        // Max and Min also give 0 when no value was seen, rather than the double
                        // extremes.
                        if (!bValid) dMax = 0.0;
                        newValue = dMax;
                        break;
                    }
                case MidaVexSubTotalMode.Min:
                    {
                        bool bValid = false;
                        double dMin = double.MaxValue;
                        foreach (DataRowView drv in ReportView)
                        {
                            if (drv[this[nColIndex].GlobalName] != null && drv[this[nColIndex].GlobalName].ToString().Length > 0 && drv.Row.RowState != DataRowState.Detached)
                            {
                                bValid = true;
                                double dTemp = (double)Convert.ChangeType(drv[this[nColIndex].GlobalName], typeof(double));
                                if (dMin > dTemp) dMin = dTemp;
                            }
                        }
                        if (!bValid) dMin = 0.0;
                        newValue = dMin;
                        break;
                    }
                case MidaVexSubTotalMode.Sum:
                    {
                        double dSum = 0.0;
                        foreach (DataRowView drv in ReportView)
                        {
                            if (drv[this[nColIndex].GlobalName] != null && drv[this[nColIndex].GlobalName].ToString().Length > 0 && drv.Row.RowState != DataRowState.Detached)
                            {
                                dSum += (double)Convert.ChangeType(drv[this[nColIndex].GlobalName], typeof(double));
                            }
                        }
                        newValue = dSum;
                        break;
                    }
                default:
                    throw new ArgumentException();
            }
            DataRowView drvNew = null;
            if (!HasSubTotalRow)
            {
                this.ReportView.AllowNew = true;
                drvNew = this.ReportView.AddNew();
            }
            else
            {
                drvNew = this.ReportView[this.ReportView.Count - 1];
            }
            drvNew.BeginEdit();
            // The double result is converted to the column's type, so an int column shows a
            // rounded value. Example: an average of 1.5 becomes 2, and 2.5 also becomes 2, because
            // Convert rounds halves to even.
            drvNew[this[nColIndex].GlobalName] = Convert.ChangeType(newValue, t);
            this[nColIndex].SubTotalMode = mode;
        }

        public void RemoveFooter(int nColIndex)
        {
            // Blanks this column's footer cell; once no column has a subtotal left, the last view
            // row is deleted.
            if (nColIndex < 0 && nColIndex >= Count) throw new ArgumentException();
            if (this[nColIndex].SubTotalMode == MidaVexSubTotalMode.None)
                return;
            this[nColIndex].SubTotalMode = MidaVexSubTotalMode.None;
            if (ReportView.Count > 0)
            {
                ReportView[ReportView.Count - 1][this[nColIndex].GlobalName] =
                    DBNull.Value;
                if (!HasSubTotalRow)
                    ReportView.Delete(ReportView.Count - 1);
            }
        }

        public string GetColDispNameFor(string strName, string strColumnFor)
        {
            // Appends 2, 3, and so on until no other column shows the name; the column named in
            // strColumnFor may keep its own name. Example: "Length" used twice becomes "Length3".
            string dispName = strName;
            int num = 2;
            while (true)
            {
                bool existed = false;
                foreach (MidaVexRefineDataColumn col in this)
                {
                    if (string.Compare(col.DisplayName, dispName, StringComparison.Ordinal) == 0 && string.Compare(col.GlobalName, strColumnFor, StringComparison.Ordinal) != 0)
                    {
                        existed = true;
                        break;
                    }
                }
                if (!existed)
                {
                    break;
                }
                dispName = strName + num;
                num++;
            }
            return dispName;
        }

        public string GetColDispName(string strName)
        {
            return GetColDispNameFor(strName, string.Empty);
        }

        private void AddOneRowToSum(Hashtable tbl, DataRow row)
        {
            // Adds each Sum-mode column's value to tbl by global name; DBNull and values that do
            // not convert to double are skipped.
            foreach (MidaVexRefineDataColumn col in this)
            {
                if (col.CombineMode == MidaVexCombineMode.Sum)
                {
                    double val = 0;
                    if (row[col.GlobalName] == DBNull.Value)
                        continue;
                    try
                    {
                        val = (double)(Convert.ChangeType(row[col.GlobalName], typeof(double)));
                    }
                    catch (Exception e)
                    {
                        RibbonUpdataEngine.NetExceptionProcess(e);
                        continue;
                    }
                    if (!tbl.ContainsKey(col.GlobalName))
                    {
                        tbl[col.GlobalName] = val;
                    }
                    else
                        tbl[col.GlobalName] = (double)tbl[col.GlobalName] + val;
                }
            }
        }

        private string GetRowHashCode(DataRow dr)
        {
            // Builds the merge key by joining the text of every column that is not internal, count
            // or Sum-mode, in column order with no separator. Floats and doubles are rounded to 4
            // decimals first, so 1.00001 and 1.00002 give the same text.
            string result = "";
            for (int i = 0; i < m_colList.Count; i++)
            {
                MidaVexRefineDataColumn dxColumn = m_colList[i];
                if (
                    ((dxColumn.Flags & MidaVexColumnFlags.InternalUse) != MidaVexColumnFlags.InternalUse) &&
                    ((dxColumn.Flags & MidaVexColumnFlags.Count) != MidaVexColumnFlags.Count) &&
                    (dxColumn.CombineMode != MidaVexCombineMode.Sum))
                {
                    Type type = dr[dxColumn.GlobalName].GetType();
                    string strstrValue = "";
                    if (type == typeof(float) || type == typeof(double))
                    {
                        strstrValue = Math.Round(Convert.ToDouble(dr[dxColumn.GlobalName]), 4).ToString();
                    }
                    else
                    {
                        strstrValue = dr[dxColumn.GlobalName].ToString();
                    }
                    // An empty cell adds a fixed control character, so empty cells still take a
                    // place in the key.
                    result += string.IsNullOrEmpty(strstrValue) ? "\u0007" : strstrValue;
                }
            }
            return result;
        }

        // An unexceptedly successful operation.
        // After operation, table hasn't been changed, while all the rows combined.
        // Data state has not been changed yet, when aggregating operation completed.
        public void AggregateIdenticalRows()
        {
            // Without a count column nothing is merged, and the mode flag is left unchanged.
            if (GetCountColIndex() == -1)
                return;
            if (m_inAggregateMode)   // Table has been aggregated yet, rollback to unmodified first.
                this.UnAggregateIdenticalRows();

            // Remove all columns footer to improve performance
            Hashtable tblFooter = this.RemoveAllColumnsFooter();
            // Commits the unmerged rows and the footer removal before counting.
            OriData.AcceptChanges();

            List<int> dlist = new List<int>();
            Dictionary<string, Hashtable> summarydict = new Dictionary<string, Hashtable>();
            this.HandleIdenticalRows(dlist, summarydict);

            // Commits the counts before deletion and summing, so a later RejectChanges restores
            // deleted rows and original sums but keeps the counts; UnAggregateIdenticalRows resets
            // those itself.
            OriData.AcceptChanges();
            dlist.Sort();
            dlist.Reverse();
            // Deleting an unchanged row only marks it Deleted, so the indexes from
            // HandleIdenticalRows stay valid and the loop below skips those rows.
            foreach (int i in dlist)
            {
                OriData.Rows[i].Delete();
            }

            for (int i = 0; i < OriData.Rows.Count; ++i)
            {
                DataRow dr = OriData.Rows[i];
                if ((dr.RowState & DataRowState.Deleted) != 0)
                    continue;
                string key = this.GetRowHashCode(dr);
                // Each surviving row is the first of its group; groups of one have an empty table,
                // so only merged rows get their summed values, converted to the column type.
                Hashtable ht = summarydict[key];
                if (ht == null)
                    continue;
                foreach (string strColName in ht.Keys)
                {
                    try
                    {
                        dr[strColName] = Convert.ChangeType(ht[strColName], OriData.Columns[strColName].DataType);
                    }
                    catch (Exception e)
                    {
                        RibbonUpdataEngine.NetExceptionProcess(e);
                    }
                }
            }

            // Must set this flag before refreshing footer.
            this.m_inAggregateMode = true;
            RefreshAllFooters(tblFooter);
        }

        // An unexceptedly successful operation.
        // After operation, table hasn't been changed, while all the rows unaggregated.
        // Data state is set to be unchanged.
        public void UnAggregateIdenticalRows()
        {
            if (!m_inAggregateMode)
                return;    // Report is still in normal mode and no need to modify it.

            // Remove all columns footer to improve performance
            Hashtable tblFooter = this.RemoveAllColumnsFooter();

            // Rollback all the data
            this.m_dataView.NotNeedResort = true;
            // Here, we use RejectChanged() and AcceptChanged, just because 
            // we don't want to change data state to be changed yet, though,
            // after the whole update process completed,
            // data state will be set to be changed and table state will be changed.
            this.OriData.RejectChanges();
            this.m_dataView.NotNeedResort = false;

            int nColIndex = GetCountColIndex();
            // Unmerging needs the count column and throws NameInvalid without it.
            if ( nColIndex < 0 ) throw new EvnoTec.ZaldeLix.Runtime.Exception(ErrorStatus.NameInvalid);
            string strColNameCount = this[nColIndex].GlobalName;

            // Clear count column value, this is not the official way for clearing count value,
            // but this is the simplest (fastest) for UnAggregate operation. View resort will 
            // reset all the count value later.
            for (int i = 0; i < OriData.Rows.Count; i++)
            {
                OriData.Rows[i][strColNameCount] = 1;
            }

            // This is really important,
            // before any update process, accept all changed operation once first,
            // then data state of table won't be changed.
            // This will avoid column editing operation after data updating,
            // while data is incorrect in that case.
            this.OriData.AcceptChanges();
            // The view is resorted after the rollback, since rows deleted by the merge are back.
            this.m_dataView.Resort();

            this.m_inAggregateMode = false;
            RefreshAllFooters(tblFooter);
        }

        public string GetGlobalNameFromRawTableColName(string strName)
        {
            // Translates an incoming name to its replacement if it was renamed; otherwise the name
            // must already be a report column, or InvalidInput is thrown.
            if (m_invalidColumnNames.ContainsKey(strName))
            {
                return m_invalidColumnNames[strName];
            }
            else
            {
                if (IndexOf(strName) < 0)
                {
                    throw new EvnoTec.ZaldeLix.Runtime.Exception(ErrorStatus.InvalidInput);
                }
                return strName;
            }
        }

        public string GetRawTableColNameFromGlobalName(string strName)
        {
            // Reverse lookup by scanning the map; a name that is no replacement must be a report
            // column, or InvalidInput is thrown.
            if (m_invalidColumnNames.ContainsValue(strName))
            {
                foreach (string key in m_invalidColumnNames.Keys)
                {
                    if (m_invalidColumnNames[key] == strName) 
                        return key;
                }
                throw new EvnoTec.ZaldeLix.Runtime.Exception(ErrorStatus.InvalidInput);
            }
            else
            {
                if (IndexOf(strName) < 0)
                {
                    throw new EvnoTec.ZaldeLix.Runtime.Exception(ErrorStatus.InvalidInput);
                }
                return strName;
            }
        }

        public bool HasExtracted()
        {
            // True once a table with at least one column exists; WriteXml writes ColList only
            // then.
            return (m_dataTable != null && m_dataTable.Columns.Count > 0);
        }

        public List<MidaVexRefineDataColumn> GetHiddenCols()
        {
            // Columns flagged Hidden, including any that are also InternalUse.
            List<MidaVexRefineDataColumn> retCols = new List<MidaVexRefineDataColumn>();
            foreach (MidaVexRefineDataColumn col in this)
            {
                if ((col.Flags & MidaVexColumnFlags.Hidden) != 0)
                    retCols.Add(col);
            }
            return retCols;
        }

        public int GetNameColIndex()
        {
            // Position of the ZcDxObjectTypeName column, or -1; getFirstVisibleColGlobalName
            // prefers it after the count column.
            int index = 0;
            foreach (MidaVexRefineDataColumn col in this)
            {
                if (col.GlobalName == "ZcDxObjectTypeName")
                    return index;
                index++;
            }
            return -1;
        }

        public int GetGlobalNameColIndex()
        {
            // Position of the ZcDxObjectTypeGlobalName column, or -1.
            int index = 0;
            foreach (MidaVexRefineDataColumn col in this)
            {
                if (col.GlobalName == "ZcDxObjectTypeGlobalName")
                    return index;
                index++;
            }
            return -1;
        }

        public void ShowColumn(string globalName)
        {
            int index = IndexOf(globalName);
            ShowColumn(index);
        }

        public bool IsColumnVisible(string globalName)
        {
            int index = IndexOf(globalName);
            return IsColumnVisible(index);
        }

        public bool IsColumnVisible(int nColIndex)
        {
            if (nColIndex < 0 && nColIndex >= Count) throw new ArgumentException();
            // Visible means neither the Hidden nor the InternalUse flag is set.
            return ((this[nColIndex].Flags & MidaVexColumnFlags.Hidden) == 0) &&
                ((this[nColIndex].Flags & MidaVexColumnFlags.InternalUse) ==0);
        }

        /// <summary>
        /// Returned as the same shared array on every call.
        /// </summary>
        private static char[] m_arInvalidChars = new char[]{'\\', '<', '>', '/', '?', ':', ';', 
                                        '*', '|', ',', '=', '`'};
        public static char[] GetInvalidCharsForDispName()
        {
            return m_arInvalidChars;
        }

        public static object ConvertValue(object value, MidaVexFormatInfo fi)
        {
            // Only Double data is rendered: null, empty and non-Double values come back unchanged,
            // as do Double values of an unhandled unit type.
            if (value == null || value.ToString().Length <= 0)
                return value;
            DataType type = fi.DataType;
            UnitType unit = fi.UnitType;
            // ColumnType
            if (DataType.Double != type)
                return value;
            double dval = (double)Convert.ChangeType(value, typeof(double));
            string strVal = null;
            switch (unit)
            {
                case UnitType.Unitless:
                case UnitType.Distance:
                    strVal = Utils.getStringWithPrecision(dval);
                    break;
                case UnitType.Area:
                    // LUNITS is read and converted to short. For 3 or 4, two decimal strings, the
                    // value and the value divided by 144, are combined through the imperial area
                    // resource format; other settings use the default distance text.
                    short n = (short)Convert.ChangeType(Application.TryGetSystemVariable("LUNITS"), typeof(short));
                    if (3 == n || 4 == n )
                    {
                        string strLinVal = Converter.DistanceToString(dval, DistanceUnitFormat.Decimal, -1);
                        string strLayoutVal = Converter.DistanceToString(dval / 144.0, DistanceUnitFormat.Decimal, -1);
                        strVal = string.Format(MidaVexRes.IDS_ZALDELIX_IMPERIAL_AREA_UNITS_FORMAT, strLinVal, strLayoutVal);
                    }
                    else
                    {
                        strVal = Converter.DistanceToString(dval);
                    }
                    break;
                case UnitType.Angle:
                    strVal = Utils.AngleToString(dval);
                    break;
                default:
                    return value;
            }
            return strVal;
        }

        private void CmChanging_EventHandler(object sender, MidaVexCombineModeChangingEventArgs e)
        {
            // Vetoes any combine-mode change on a column that CanCombineSum rejects, such as
            // non-numeric or count columns. A sender that is not a report column throws.
            MidaVexRefineDataColumn column = sender as MidaVexRefineDataColumn;
            if (column == null) throw new Exception();
            if (!this.CanCombineSum(column.GlobalName))
            {
                e.Cancel = true;
            }
        }

        private void CmChanged_EventHandler(object sender, MidaVexCombineModeChangedEventArgs e)
        {
            // Sum columns are left out of the row key and summed instead, so a mode change alters
            // grouping and totals; in merged mode the rows are merged again. Resorting is turned
            // off for the rebuild and turned back on only if it was on.
            if (m_inAggregateMode)
            {
                bool enabled = false;
                if (ReportView.ResortEnabled)
                {
                    ReportView.ResortEnabled = false;
                    enabled = true;
                }
                AggregateIdenticalRows();
                if (enabled)
                {
                    ReportView.ResortEnabled = true;
                }
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void WriteXml(XmlWriter writer)
        {
            // Writes the settings first, then columns, column types and the rename map. ReadXml
            // accepts these elements in any order.
            writer.WriteElementString("MultiSorted", m_multiSorted.ToString());
            writer.WriteElementString("SortSpecification", m_sortSpecification);
            writer.WriteElementString("FilterExpression", m_filterExpression);
            writer.WriteElementString("InAggregateMode", m_inAggregateMode.ToString());

            if (HasExtracted())
            {
                // m_colTypes is rebuilt from the live table in column order, so ColTypes lines up
                // with ColList. Without a table, the types last read are written back unchanged.
                m_colTypes.Clear();
                writer.WriteStartElement("ColList");
                if (m_colList != null)
                {
                    foreach (MidaVexRefineDataColumn col in m_colList)
                    {
                        if (col != null)
                        {
                            m_colTypes.Add( OriData.Columns[col.GlobalName].DataType );
                            writer.WriteStartElement("MidaVexRefineDataColumn");
                            col.WriteXml(writer);
                            writer.WriteEndElement();
                        }
                    }
                }
                writer.WriteEndElement();
            }

            writer.WriteStartElement("ColTypes");
            foreach (Type t in m_colTypes)
            {
                writer.WriteElementString("ColType", t.ToString());
            }
            writer.WriteEndElement();

            writer.WriteStartElement("InvalidColumnNames");
            foreach (KeyValuePair<string, string> kvp in m_invalidColumnNames)
            {
                writer.WriteStartElement("InvalidColumnName");
                // The key is the incoming name and the value its replacement;
                // ReadInvalidColumnNames reads them back under the same attribute names.
                writer.WriteAttributeString("GlobalName", kvp.Key);
                writer.WriteAttributeString("ColumnName", kvp.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader)
        {
            // Steps from the wrapper onto its first child; the loop stops at the wrapper's end
            // tag, which ReadEndElement consumes.
            reader.Read(); // wrapper
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.NodeType != XmlNodeType.Element) { reader.Read(); continue; }
                string elementName = reader.Name;
                switch (elementName)
                {
                    case "MultiSorted":
                        {
                            bool boolValue;
                            // ReadElementContentAsString has already moved past the element, so a
                            // value that does not parse keeps the current setting and the loop
                            // goes on without another Read.
                            if (!Boolean.TryParse(reader.ReadElementContentAsString(), out boolValue)) continue;
                            m_multiSorted = boolValue;
                            continue;
                        }
                    case "SortSpecification":
                        {
                            m_sortSpecification = reader.ReadElementContentAsString();
                            continue;
                        }
                    case "FilterExpression":
                        {
                            m_filterExpression = reader.ReadElementContentAsString();
                            continue;
                        }
                    case "InAggregateMode":
                        {
                            bool boolValue;
                            if (!Boolean.TryParse(reader.ReadElementContentAsString(), out boolValue)) continue;
                            m_inAggregateMode = boolValue;
                            continue;
                        }
                    case "ColList":
                        {
                            // Replaces the column list; the table itself is rebuilt later by
                            // OriData from these columns and ColTypes.
                            m_colList = new List<MidaVexRefineDataColumn>();
                            ReadColList(reader, m_colList);
                            continue;
                        }
                    case "ColTypes":
                        {
                            m_colTypes = new List<Type>();
                            ReadColTypes(reader, m_colTypes);
                            continue;
                        }
                    case "InvalidColumnNames":
                        {
                            m_invalidColumnNames = new Dictionary<string, string>();
                            ReadInvalidColumnNames(reader, m_invalidColumnNames);
                            continue;
                        }
                    default:
                        {
                            reader.Skip();
                            continue;
                        }
                }
            }
            reader.ReadEndElement(); // end of wrapper or invalid element
        }

        public void ReadColList(XmlReader reader, List<MidaVexRefineDataColumn> target)
        {
            // Hands each column element to a new column's ReadXml; the column is created through
            // CreateDxColumn2, so its combine-mode handlers are wired. Other elements are skipped.
            if (reader.IsEmptyElement)
            {
                reader.Skip();
                return;
            }

            reader.Read();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.Name == "MidaVexRefineDataColumn")
                {
                    MidaVexRefineDataColumn col = CreateDxColumn2();
                    col.ReadXml(reader);
                    target.Add(col);
                }
                else
                {
                    reader.Skip();
                }
            }
            reader.ReadEndElement();
        }

        public void ReadColTypes(XmlReader reader, List<Type> target)
        {
            if (reader.IsEmptyElement)
            {
                reader.Skip();
                return;
            }

            reader.Read();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.Name == "ColType")
                {
                    // Type.GetType with throwOnError false adds null for a name it cannot resolve,
                    // so positions still line up with ColList.
                    target.Add(Type.GetType(reader.ReadElementContentAsString(), false));
                }
                else
                {
                    reader.Skip();
                }
            }
            reader.ReadEndElement();
        }

        public void ReadInvalidColumnNames(XmlReader reader, Dictionary<string, string> target)
        {
            if (reader.IsEmptyElement)
            {
                reader.Skip();
                return;
            }

            reader.Read();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.Name == "InvalidColumnName")
                {
                    string keyName = reader.GetAttribute("GlobalName");
                    string valueName = reader.GetAttribute("ColumnName");
                    // Entries with a missing or empty name are dropped; a repeated name keeps the
                    // last value.
                    if (!string.IsNullOrEmpty(keyName) && !string.IsNullOrEmpty(valueName))
                    {
                        target[keyName] = valueName;
                    }
                    // WriteXml writes each entry as an element with attributes only, so one Read
                    // moves past it.
                    reader.Read();
                }
                else
                {
                    reader.Skip();
                }
            }
            reader.ReadEndElement();
        }

        public bool GetVisibilityOfDxColumn2(string name)
        {
            // Finds the first column with this exact global name and reports whether its Hidden
            // flag is clear; unlike IsColumnVisible, InternalUse is not considered.
            MidaVexRefineDataColumn col = m_colList.FirstOrDefault(col2 =>
            {
                return string.Compare(col2.GlobalName, name, StringComparison.Ordinal) == 0;
            });
            return (col.Flags & MidaVexColumnFlags.Hidden) == 0;
        }
    }
}
