/*
 * Builds the DataView row filter of one report column from the filter dialog. The constructor
 * reads the column's distinct values from the report's original data, skipping deleted rows, and
 * lists them sorted by their invariant text, all checked. getResult joins with AND the two
 * conditions and, when any value is unchecked, a term for the kept values, wrapping each term in
 * parentheses. Literal and LikePattern turn user text into filter literals: numbers in round-trip
 * form for numeric columns, otherwise quoted text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels.Dialogs
{
    /// <summary>A distinct value of the filtered column and whether rows with it are kept.</summary>
    public class FilterValueItem : ViewModelBase
    {
        /// <summary>
        /// Values start checked, so an untouched list filters nothing out.
        /// </summary>
        private bool _isChecked = true;

        public FilterValueItem(object value)
        {
            Value = value;
        }

        public object Value { get; }

        /// <summary>
        /// Null and DBNull show as empty text; other values are shown in the user's culture.
        /// </summary>
        public string Text => Value == null || Value == DBNull.Value ? "" : Convert.ToString(Value, CultureInfo.CurrentCulture);

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }

    /// <summary>The comparisons that the filter dialog offers.</summary>
    public enum FilterChoice
    {
        /// <summary>
        /// None adds no condition.
        /// </summary>
        None,
        Equal,
        NotEqual,
        Contains,
        BeginsWith,
        Greater,
        GreaterEqual,
        Less,
        LessEqual,
        Between,
        Outside,
    }

    /// <summary>One condition of the filter dialog: a comparison and its value (two for between/outside).</summary>
    public class FilterCondition : ViewModelBase
    {
        private FilterChoice _choice;
        private string _value;
        private string _value2;

        public FilterChoice Choice
        {
            get => _choice;
            set => SetProperty(ref _choice, value);
        }

        public string Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public string Value2
        {
            get => _value2;
            set => SetProperty(ref _value2, value);
        }
    }

    /// <summary>
    /// The filter dialog of one report column: two conditions joined by AND, and the column's distinct values,
    /// each kept or not. The result is a row filter of the report's view such as
    /// "([WIDTH] > 1000) AND ([WIDTH] IN (900,1500))"; empty when nothing is filtered out.
    /// </summary>
    public class FilterOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Makes Literal write values as bare numbers, so comparisons on this column are numeric
        /// rather than textual.
        /// </summary>
        private readonly bool _numeric;

        public FilterOptionsViewModel(MidaVexRefineDataTable report, int columnIndex)
        {
            var column = report[columnIndex];
            ColumnName = column.DisplayName;
            _numeric = report.IsNumericColumn(columnIndex);
            var data = report.OriData;
            // A missing table or column gives an empty list. DBNull sorts as empty text, so it
            // comes first among the values.
            var values = data == null || !data.Columns.Contains(column.GlobalName)
                ? new List<object>()
                : data.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).Select(r => r[column.GlobalName]).Distinct().OrderBy(v => v is DBNull ? "" : Convert.ToString(v, CultureInfo.InvariantCulture)).ToList();
            Values = values.Select(v => new FilterValueItem(v)).ToList();
        }

        public string ColumnName { get; }

        public FilterCondition First { get; } = new FilterCondition();

        public FilterCondition Second { get; } = new FilterCondition();

        public List<FilterChoice> Choices { get; } = Enum.GetValues(typeof(FilterChoice)).Cast<FilterChoice>().ToList();

        public List<FilterValueItem> Values { get; }

        public void SetAll(bool isChecked)
        {
            foreach (var item in Values)
                item.IsChecked = isChecked;
        }

        /// <summary>
        /// For a numeric column, "1000" and "1e3" both give 1000, and text that doesn't parse falls
        /// back to a quoted string. O'Neil gives 'O''Neil', and null or DBNull gives ''.
        /// </summary>
        private string Literal(object value)
        {
            if (value == null || value == DBNull.Value)
                return "''";
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            double number;
            if (_numeric && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return number.ToString("R", CultureInfo.InvariantCulture);
            return "'" + text.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Wraps *, %, [ and ] in brackets so LIKE matches them literally, and doubles quotes; for
        /// example 50% becomes 50[%].
        /// </summary>
        private static string LikePattern(string text)
        {
            var sb = new System.Text.StringBuilder();
            foreach (char c in text ?? "")
                sb.Append(c == '*' || c == '%' || c == '[' || c == ']' ? "[" + c + "]" : c == '\'' ? "''" : c.ToString());
            return sb.ToString();
        }

        private string Condition(string column, FilterCondition condition)
        {
            // Contains and BeginsWith compare the column converted to string, so they also work on
            // numeric columns.
            string text = "CONVERT(" + column + ", 'System.String')";
            switch (condition.Choice)
            {
                case FilterChoice.Equal: return column + " = " + Literal(condition.Value);
                case FilterChoice.NotEqual: return column + " <> " + Literal(condition.Value);
                case FilterChoice.Contains: return text + " LIKE '%" + LikePattern(condition.Value) + "%'";
                case FilterChoice.BeginsWith: return text + " LIKE '" + LikePattern(condition.Value) + "%'";
                case FilterChoice.Greater: return column + " > " + Literal(condition.Value);
                case FilterChoice.GreaterEqual: return column + " >= " + Literal(condition.Value);
                case FilterChoice.Less: return column + " < " + Literal(condition.Value);
                case FilterChoice.LessEqual: return column + " <= " + Literal(condition.Value);
                // Between keeps values from Value to Value2 inclusive; Outside keeps those
                // strictly below Value or above Value2. getResult's parentheses keep the OR from
                // mixing with other terms.
                case FilterChoice.Between: return column + " >= " + Literal(condition.Value) + " AND " + column + " <= " + Literal(condition.Value2);
                case FilterChoice.Outside: return column + " < " + Literal(condition.Value) + " OR " + column + " > " + Literal(condition.Value2);
                // None gives null, which getResult skips.
                default: return null;
            }
        }

        /// <summary>The row filter for the column; "" when nothing is filtered out.</summary>
        public string getResult(string columnId)
        {
            // The id is put in brackets, as filter expressions require for names with spaces or
            // symbols.
            string column = "[" + columnId.Replace("]", "\\]") + "]";
            var terms = new List<string>();
            foreach (var condition in new[] { First, Second })
            {
                string term = Condition(column, condition);
                if (term != null)
                    terms.Add(term);
            }
            // The value term is added only when something is unchecked; with every value checked
            // there is no restriction.
            if (!Values.All(v => v.IsChecked))
            {
                // Null and DBNull can't go in an IN list, so they are covered by the IS NULL term
                // below.
                var kept = Values.Where(v => v.IsChecked && v.Value != null && v.Value != DBNull.Value).Select(v => Literal(v.Value)).ToList();
                var valueTerms = new List<string>();
                if (kept.Count > 0)
                    valueTerms.Add(column + " IN (" + string.Join(",", kept) + ")");
                if (Values.Any(v => v.IsChecked && (v.Value == null || v.Value == DBNull.Value)))
                    valueTerms.Add(column + " IS NULL");
                // For example, with 900, 1500 and the empty value checked, this gives "[W] IN
                // (900,1500) OR [W] IS NULL"; with every value unchecked, 1 = 0 keeps no rows.
                terms.Add(valueTerms.Count == 0 ? "1 = 0" : string.Join(" OR ", valueTerms));
            }
            // With no terms the result is an empty string, meaning no filter.
            return string.Join(" AND ", terms.Select(t => "(" + t + ")"));
        }
    }
}
