// Stand-in for the DevComponents DotNetBar SuperGrid: a grid drawn by itself, with a caption, a
// header row and one line a row. A click selects the row under the mouse and toggles a check-box
// cell of an editable column; the control then raises Click and CellMouseUp with that cell.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevComponents.DotNetBar.SuperGrid.Style
{
    public enum Alignment { NotSet, MiddleLeft }

    public class CellVisualStyle
    {
        public Alignment Alignment { get; set; }
        public Font Font { get; set; }
    }

    public class VisualStyles
    {
        public CellVisualStyle Default { get; } = new CellVisualStyle();
    }
}

namespace DevComponents.DotNetBar.SuperGrid
{
    using DevComponents.DotNetBar.SuperGrid.Style;

    public enum ColumnAutoSizeMode { NotSet, Fill }
    public enum RelativeRow { None }
    public enum RelativeSelection { Row }
    public enum SelectionGranularity { Row }

    /// <summary>
    /// Marks a column whose cells are check boxes.
    /// </summary>
    public class GridCheckBoxXEditControl
    {
    }

    public class GridColumn
    {
        public string Name { get; set; }
        public string HeaderText { get; set; }
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public ColumnAutoSizeMode AutoSizeMode { get; set; }
        public int FillWeight { get; set; } = 100;
        /// <summary>
        /// The stub never reads these cell styles: cells are drawn in the control's Font and
        /// aligned left whatever Font or Alignment is set, unlike SuperGrid, which applies its cell
        /// styles.
        /// </summary>
        public VisualStyles CellStyles { get; } = new VisualStyles();
        public Type EditorType { get; set; }
        public Type RenderType { get; set; }
    }

    public class GridCell
    {
        internal GridRow Row;

        public object Value { get; set; }
        public int ColumnIndex { get; internal set; }
        public int RowIndex { get { return Row.Index; } }

        /// <summary>
        /// True while the user's click that just changed the value is being reported.
        /// </summary>
        public bool EditorDirty { get; internal set; }
    }

    public class GridRow
    {
        public GridRow(params object[] values)
        {
            Cells = values.Select((v, i) => new GridCell { Value = v, ColumnIndex = i, Row = this }).ToList();
        }

        public List<GridCell> Cells { get; private set; }
        public int Index { get; internal set; }
        public bool IsSelected { get; internal set; }
    }

    public class GridRowCollection : Collection<GridRow>
    {
        private readonly Control owner;

        internal GridRowCollection(Control owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, GridRow item)
        {
            base.InsertItem(index, item);
            Renumber();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            Renumber();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            owner.Invalidate();
        }

        private void Renumber()
        {
            for (int i = 0; i < Count; i++)
                this[i].Index = i;
            owner.Invalidate();
        }
    }

    public class SelectedElementCollection : List<GridRow>
    {
        public List<GridCell> GetCells()
        {
            return this.SelectMany(row => row.Cells).ToList();
        }
    }

    public class GridCaption
    {
        public string Text { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class GridPanel
    {
        private readonly Control owner;

        internal GridPanel(Control owner)
        {
            this.owner = owner;
            Rows = new GridRowCollection(owner);
        }

        public GridCaption Caption { get; } = new GridCaption();
        public GridCaption Title { get; } = new GridCaption();
        public List<GridColumn> Columns { get; } = new List<GridColumn>();
        public GridRowCollection Rows { get; private set; }
        /// <summary>
        /// Neither this nor a column's AutoSizeMode is read in this stub: every column always takes
        /// a share of the width by its FillWeight, which matches only SuperGrid's Fill mode.
        /// </summary>
        public ColumnAutoSizeMode ColumnAutoSizeMode { get; set; }
        public RelativeRow InitialActiveRow { get; set; }
        public RelativeSelection InitialSelection { get; set; }
        public SelectionGranularity SelectionGranularity { get; set; }
        public bool MultiSelect { get; set; }
        /// <summary>
        /// ShowRowHeaders is never read in this stub, so no row-header column is drawn, unlike
        /// SuperGrid, which draws one to the left of the rows when it is true.
        /// </summary>
        public bool ShowRowHeaders { get; set; }
        public bool ReadOnly { get; set; }

        public GridCell GetCell(int rowIndex, int columnIndex)
        {
            return Rows[rowIndex].Cells[columnIndex];
        }

        public void SetSelectedRows(int startIndex, int count, bool selected)
        {
            if (selected && !MultiSelect)
                foreach (GridRow row in Rows)
                    row.IsSelected = false;
            for (int i = startIndex; i < startIndex + count && i < Rows.Count; i++)
                Rows[i].IsSelected = selected;
            owner.Invalidate();
        }
    }

    public class GridCellMouseEventArgs : MouseEventArgs
    {
        public GridCellMouseEventArgs(GridCell gridCell, MouseEventArgs e)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            GridCell = gridCell;
        }

        public GridCell GridCell { get; private set; }
    }

    public class SuperGridControl : Control
    {
        private const int LineHeight = 22;
        private GridCell pressedCell;

        public SuperGridControl()
        {
            PrimaryGrid = new GridPanel(this);
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            BackColor = SystemColors.Window;
        }

        public GridPanel PrimaryGrid { get; private set; }
        public DefaultVisualStyles DefaultVisualStyles { get; } = new DefaultVisualStyles();
        public FilterExprColors FilterExprColors { get; } = new FilterExprColors();
        public string LicenseKey { get; set; }

        public event EventHandler<GridCellMouseEventArgs> CellMouseUp;

        public GridCell GetCell(int rowIndex, int columnIndex)
        {
            return PrimaryGrid.GetCell(rowIndex, columnIndex);
        }

        public SelectedElementCollection GetSelectedRows()
        {
            SelectedElementCollection rows = new SelectedElementCollection();
            rows.AddRange(PrimaryGrid.Rows.Where(row => row.IsSelected));
            return rows;
        }

        private int HeaderTop
        {
            get { return PrimaryGrid.Caption.Visible ? LineHeight : 0; }
        }

        /// <summary>
        /// Left edges of the columns, widths shared by their fill weights, and the right edge last.
        /// </summary>
        private int[] ColumnEdges()
        {
            List<GridColumn> columns = PrimaryGrid.Columns;
            int total = Math.Max(1, columns.Sum(c => c.FillWeight));
            int[] edges = new int[columns.Count + 1];
            for (int i = 0; i < columns.Count; i++)
                edges[i + 1] = edges[i] + Width * columns[i].FillWeight / total;
            edges[columns.Count] = Width;
            return edges;
        }

        private static bool IsCheckBox(GridColumn column)
        {
            return column.EditorType == typeof(GridCheckBoxXEditControl);
        }

        private GridCell CellAt(Point point)
        {
            int row = (point.Y - HeaderTop - LineHeight) / LineHeight;
            if (point.Y < HeaderTop + LineHeight || row >= PrimaryGrid.Rows.Count)
                return null;
            int[] edges = ColumnEdges();
            for (int column = 0; column < PrimaryGrid.Columns.Count; column++)
                if (point.X >= edges[column] && point.X < edges[column + 1] && column < PrimaryGrid.Rows[row].Cells.Count)
                    return PrimaryGrid.Rows[row].Cells[column];
            return null;
        }

        /// <summary>
        /// Only the mouse selects or toggles in this stub; no arrow key moves the selection, unlike
        /// SuperGrid, which also responds to the keyboard.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            pressedCell = CellAt(e.Location);
            if (pressedCell == null)
                return;
            PrimaryGrid.SetSelectedRows(pressedCell.RowIndex, 1, true);
            GridColumn column = PrimaryGrid.Columns[pressedCell.ColumnIndex];
            if (IsCheckBox(column) && column.AllowEdit && !column.ReadOnly && !PrimaryGrid.ReadOnly)
            {
                pressedCell.Value = !(pressedCell.Value is bool && (bool)pressedCell.Value);
                pressedCell.EditorDirty = true;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            GridCell cell = pressedCell;
            pressedCell = null;
            if (cell == null)
                return;
            if (CellMouseUp != null)
                CellMouseUp(this, new GridCellMouseEventArgs(cell, e));
            cell.EditorDirty = false;
            Invalidate();
        }

        /// <summary>
        /// This stub has no scroll bars: rows below the bottom edge are drawn outside the control
        /// and can't be reached, unlike SuperGrid, which scrolls them into view.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int[] edges = ColumnEdges();
            Font headerFont = DefaultVisualStyles.ColumnHeaderStyles.Default.Font ?? Font;
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine;
            int top = 0;
            if (PrimaryGrid.Caption.Visible)
            {
                g.FillRectangle(SystemBrushes.ActiveCaption, 0, 0, Width, LineHeight);
                TextRenderer.DrawText(g, PrimaryGrid.Caption.Text, Font, new Rectangle(4, 0, Width - 8, LineHeight), SystemColors.ActiveCaptionText, flags);
                top = LineHeight;
            }
            g.FillRectangle(SystemBrushes.Control, 0, top, Width, LineHeight);
            for (int c = 0; c < PrimaryGrid.Columns.Count; c++)
                TextRenderer.DrawText(g, PrimaryGrid.Columns[c].HeaderText, headerFont, new Rectangle(edges[c] + 2, top, edges[c + 1] - edges[c] - 4, LineHeight), ForeColor, flags);
            top += LineHeight;
            foreach (GridRow row in PrimaryGrid.Rows)
            {
                if (row.IsSelected)
                    g.FillRectangle(SystemBrushes.Highlight, 0, top, Width, LineHeight);
                Color textColor = row.IsSelected ? SystemColors.HighlightText : ForeColor;
                for (int c = 0; c < PrimaryGrid.Columns.Count && c < row.Cells.Count; c++)
                {
                    object value = row.Cells[c].Value;
                    if (IsCheckBox(PrimaryGrid.Columns[c]))
                        ControlPaint.DrawCheckBox(g, edges[c] + 4, top + 4, LineHeight - 8, LineHeight - 8,
                                                  value is bool && (bool)value ? ButtonState.Checked : ButtonState.Normal);
                    else
                        TextRenderer.DrawText(g, Convert.ToString(value), Font, new Rectangle(edges[c] + 2, top, edges[c + 1] - edges[c] - 4, LineHeight), textColor, flags);
                }
                g.DrawLine(SystemPens.ControlLight, 0, top + LineHeight - 1, Width, top + LineHeight - 1);
                top += LineHeight;
            }
            g.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
        }
    }

    public class DefaultVisualStyles
    {
        public VisualStyles ColumnHeaderStyles { get; } = new VisualStyles();
    }

    public class FilterExprColors
    {
        public Color SysFunction { get; set; }
    }
}
