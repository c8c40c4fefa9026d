/*
 * Orders items by a string key taken from each one, using a culture's collation rules and a fixed
 * sort direction.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace EvnoTec.ZaldeLix.MidaVex.Infrastructure
{
    internal class CultureAwareStringComparer : IComparer
    {
        private readonly Func<object, string> _keySelector;
        private readonly ListSortDirection _direction;
        private readonly CompareInfo _compareInfo;

        public CultureAwareStringComparer(Func<object, string> keySelector, ListSortDirection direction, CultureInfo culture = null)
        {
            _keySelector = keySelector;
            _direction = direction;
            // The culture is captured once here; with none given, the current UI culture at
            // construction time is used, and later culture changes do not affect this comparer.
            _compareInfo = (culture ?? CultureInfo.CurrentUICulture).CompareInfo;
        }

        public int Compare(object x, object y)
        {
            var left = _keySelector(x);
            var right = _keySelector(y);

            var compareResult = _compareInfo.Compare(left, right, CompareOptions.StringSort);

            // Descending order simply negates the culture comparison.
            return _direction == ListSortDirection.Ascending
                ? compareResult
                : -compareResult;
        }
    }
}
