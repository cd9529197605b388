/*
 * Holds a set of log client columns chosen for export, kept in a sorted list so they come back in
 * ascending enum order whatever order they were added in. Include ignores duplicates, and Exclude
 * of an absent column changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelsaRen.Engine.Exports
{
    using Column = LocalAuditorForLogClient.Column;

    [Serializable]
    public sealed class ExportVisitorColumns
    {
        #region Public methods

        /// <summary>
        /// Counts the values defined on the Column enum, which callers can use as the size of a
        /// full selection.
        /// </summary>
        public static int MaxCount { get { return Enum.GetValues(typeof(Column)).Length; } }

        public ReadOnlyCollection<Column> ColumnsList
        {
            get
            {
                var retVal = new List<Column>();

                // The sorted list yields keys in ascending order, so including column 5 and then
                // column 2 still lists 2 first.
                foreach (KeyValuePair<Column, int> pair in m_columns)
                {
                    retVal.Add(pair.Key);
                }

                return retVal.AsReadOnly();
            }
        }

        public int Count { get { return m_columns.Count; } }

        public ExportVisitorColumns Clone()
        {
            ExportVisitorColumns clone = new ExportVisitorColumns();

            foreach (KeyValuePair<Column, int> pair in m_columns)
            {
                clone.Include(pair.Key);
            }

            return clone;
        }

        public void Include(Column column)
        {
            if (!m_columns.ContainsKey(column))
            {
                // The stored value is the column's integer; only the key is read by the members
                // here.
                m_columns.Add(column, (int)column);
            }
        }

        public void Exclude(Column column)
        {
            m_columns.Remove(column);
        }

        public void Reset()
        {
            m_columns.Clear();
        }

        public bool IsIncluded(Column column)
        {
            return m_columns.ContainsKey(column);
        }       
        #endregion

        #region Data members

        private SortedList<Column, int> m_columns = new SortedList<Column, int>();

        #endregion
    }
}
