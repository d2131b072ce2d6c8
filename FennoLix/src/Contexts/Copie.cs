/*
 * Context menu for copying one cell's value and pasting it into another cell of a DataGridView.
 * SetCopy stores the text and marks the source cell yellow on black, remembering its old colours
 * and position. SetPaste writes the stored text into an editable cell. SetDelete either leaves
 * copy mode and restores the colours or, when nothing is being copied, clears the current cell;
 * isCopy is the flag linking these calls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FennoLix.Contexts
{
    public class Copie : ContextMenu
    {
        private bool isCopy;
        private string copy = string.Empty;
        /// <summary>
        /// -1 marks that no cell is highlighted, which makes ResetColor skip the colour restore.
        /// </summary>
        private int lastcopyrow = -1;
        private int lastcopycol = -1;

        private Color copyBackColor = Color.Yellow;
        private Color copyForeColor = Color.Black;
        private Color oldBackColor = Color.Transparent;
        private Color oldForeColor = Color.Transparent;

        public Copie()
        {
            MenuItems.Clear();
            MenuItems.Add("");
            MenuItems.Add("");
            MenuItems.Add("");
        }

        public void Reset()
        {
            copy = string.Empty;
            lastcopyrow = 0;
            lastcopycol = 0;
        }

        public void SetInfo(DataGridView data)
        {
            oldBackColor = data.CurrentCell.Style.BackColor;
            oldForeColor = data.CurrentCell.Style.ForeColor;

            data.CurrentCell.Style.BackColor = copyBackColor;
            data.CurrentCell.Style.ForeColor = copyForeColor;

            lastcopyrow = data.CurrentCell.RowIndex;
            lastcopycol = data.CurrentCell.ColumnIndex;
        }

        public void SetCopy(DataGridView data)
        {
            if (data.CurrentCell.Value != null)
            {
                copy = data.CurrentCell.Value.ToString();
            }
            else
            {
                copy = string.Empty;
            }

            // A second copy first restores the previously highlighted cell before the new one is
            // marked.
            if (!isCopy) { isCopy = true; }
            else { ResetColor(data); }

            SetInfo(data);
        }

        public bool SetPaste(DataGridView data)
        {
            bool paste = false;
            if (!data.CurrentCell.ReadOnly && isCopy)
            {
                // A paste happens only when it changes the cell: an empty cell takes any non-empty
                // copy, and a filled cell takes the copy only if its text differs. The return
                // value tells the caller whether the cell changed.
                if (data.CurrentCell.Value == null)
                {
                    if (copy != string.Empty) { paste = true; }
                }
                else
                {
                    if (copy != data.CurrentCell.Value.ToString())
                        paste = true;
                    else
                        paste = false;
                }

                if (paste)
                    data.CurrentCell.Value = copy;
            }
            return paste;
        }

        public void SetDelete(DataGridView data)
        {
            if (isCopy)
            {
                isCopy = false;
                ResetColor(data);
            }
            else
            {
                if (!data.CurrentCell.ReadOnly)
                    data.CurrentCell.Value = string.Empty;
            }
        }

        private void ResetColor(DataGridView data)
        {
            try
            {
                // If the stored row or column no longer exists, the indexer throws and the empty
                // catch leaves the colours as they are; either way the position is cleared
                // afterwards.
                if (lastcopyrow > -1 && lastcopycol > -1)
                {
                    data.Rows[this.lastcopyrow].Cells[this.lastcopycol].Style.BackColor = oldBackColor;
                    data.Rows[this.lastcopyrow].Cells[this.lastcopycol].Style.ForeColor = oldForeColor;
                }
            }
            catch (Exception)
            {
            }
            lastcopycol = -1;
            lastcopyrow = -1;
        }
    }
}
