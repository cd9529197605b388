/*
 * Pairs any item with a changeable selected flag, so lists of choices can be filtered through
 * RecoverCommon.ExtractSelectedItems.
 */
using System;

namespace SelsaRen.Recover.Classes
{
    /// <summary>
    /// Both values are plain fields with no change notification.
    /// </summary>
    [Serializable]
    public class SelectedItem<TItem>
    {
        private bool m_selected;
        private TItem m_item;

        public SelectedItem(bool selected, TItem item)
        {
            m_selected = selected;
            m_item = item;
        }

        public bool Selected
        {
            get { return m_selected; }
            set { m_selected = value; }
        }

        public TItem Item
        {
            get { return m_item; }
            set { m_item = value; }
        }
    }
}
