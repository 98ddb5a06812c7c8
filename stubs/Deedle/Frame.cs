// Stands in for the Deedle library: a frame of columns over the union of their row keys, with
// missing cells where a column has no value for a row.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Deedle
{
    public class Frame<TRowKey, TColumnKey>
    {
        private readonly TRowKey[] rowKeys;
        private readonly TColumnKey[] columnKeys;
        private readonly Type[] columnTypes;
        private readonly object[][] cells; // per column, one cell per row key; null is missing
        private readonly Dictionary<TRowKey, int> rowIndex = new Dictionary<TRowKey, int>();

        internal Frame(TRowKey[] rowKeys, TColumnKey[] columnKeys, Type[] columnTypes, object[][] cells)
        {
            this.rowKeys = rowKeys;
            this.columnKeys = columnKeys;
            this.columnTypes = columnTypes;
            this.cells = cells;
            for (int r = 0; r < rowKeys.Length; r++)
                rowIndex.Add(rowKeys[r], r);
        }

        public IEnumerable<TRowKey> RowKeys => Array.AsReadOnly(rowKeys);

        public Series<TRowKey, T> GetColumn<T>(TColumnKey column)
        {
            int c = Array.IndexOf(columnKeys, column);
            if (c < 0)
                throw new KeyNotFoundException("The column " + column + " is not in the frame.");
            return MakeSeries<TRowKey, T>(rowKeys, cells[c]);
        }

        /// <summary>The row's cells, keyed by column.</summary>
        public Series<TColumnKey, T> GetRow<T>(TRowKey row)
        {
            if (!rowIndex.TryGetValue(row, out int r))
                throw new KeyNotFoundException("The row " + row + " is not in the frame.");
            return MakeSeries<TColumnKey, T>(columnKeys, cells.Select(column => column[r]).ToArray());
        }

        /// <summary>Puts the value into every missing cell of the columns of type T.</summary>
        public Frame<TRowKey, TColumnKey> FillMissing<T>(T value)
        {
            var filled = cells.Select((column, c) => columnTypes[c] == typeof(T)
                ? column.Select(cell => cell ?? value).ToArray()
                : column).ToArray();
            return new Frame<TRowKey, TColumnKey>(rowKeys, columnKeys, columnTypes, filled);
        }

        private static Series<K, T> MakeSeries<K, T>(K[] keys, object[] column)
        {
            var values = column.Select(cell => cell == null ? default(T) : cell is T t ? t : (T)Convert.ChangeType(cell, typeof(T))).ToArray();
            return new Series<K, T>(keys, values, column.Select(cell => cell != null).ToArray());
        }
    }

    public static class Frame
    {
        /// <summary>
        /// A frame with the series as columns 0, 1, 2 … over all their keys (sorted when every
        /// series is sorted, else in the order first met).
        /// </summary>
        public static Frame<TRowKey, int> FromColumns<TRowKey, TValue>(IEnumerable<Series<TRowKey, TValue>> columns)
        {
            var series = columns.ToArray();
            var rowKeys = series.SelectMany(s => s.KeyArray).Distinct().ToList();
            if (series.All(s => s.IsOrdered))
                rowKeys.Sort(Comparer<TRowKey>.Default);
            var cells = series.Select(s => rowKeys.Select(k => s.TryGetValue(k, out TValue v) ? (object)v : null).ToArray()).ToArray();
            return new Frame<TRowKey, int>(rowKeys.ToArray(), Enumerable.Range(0, series.Length).ToArray(),
                series.Select(s => typeof(TValue)).ToArray(), cells);
        }

        public static Frame<TRowKey, TColumnKey> CreateEmpty<TRowKey, TColumnKey>() =>
            new Frame<TRowKey, TColumnKey>(new TRowKey[0], new TColumnKey[0], new Type[0], new object[0][]);
    }
}
