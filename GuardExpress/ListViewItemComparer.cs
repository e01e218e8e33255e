/*
 * Sorts ListView items by the plain text of one sub-item column, column 0 unless another is given.
 * Both arguments are cast to ListViewItem, and each item must have that column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Web;
using System.Windows.Forms;

namespace GuardExpress
{
    class ListViewItemComparer : IComparer
    {
        private int col;
        public ListViewItemComparer()
        {
            col = 0;
        }
        public ListViewItemComparer(int column)
        {
            col = column;
        }
        public int Compare(object x, object y)
        {
            return String.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);
        }
    }
}
