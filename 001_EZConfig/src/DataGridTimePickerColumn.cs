/*
 * A DataGrid column style that edits DateTime cells through one DateTimePicker, which the column
 * moves into whatever grid it joins. Edit loads the cell's value into the picker, places it over
 * the cell and listens for changes. The first change marks the column as editing and tells the
 * grid, so Commit writes the picker's value back only after a real change. Commit and Abort stop
 * listening and clear that mark, and painting draws the value as text in the picker's own format.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EZConfig
{
	/// <summary>
	/// Grid column that edits a DateTime cell with one hidden DateTimePicker: the time of day
	/// (shift times) or the date (expiration date).
	/// </summary>
	public class DataGridTimePickerColumn : DataGridColumnStyle
	{
		DateTimePicker myPicker = new DateTimePicker();
		bool isEditing;

		public DataGridTimePickerColumn(bool ShowTime, bool ShowDate)
		{
			myPicker.Visible = false;
			myPicker.Format = DateTimePickerFormat.Custom;
			// Both flags give "dd/MM/yyyy HH:mm". Date only gives "dd/MM/yyyy", with the trailing
			// space trimmed. Time only gives "HH:mm".
			myPicker.CustomFormat = ((ShowDate ? "dd/MM/yyyy " : "") + (ShowTime ? "HH:mm" : "")).Trim();
			// A time-only picker spins up and down, while a date picker drops down a calendar.
			myPicker.ShowUpDown = !ShowDate;
		}

		protected override void Abort(int rowNum)
		{
			isEditing = false;
			myPicker.ValueChanged -= new EventHandler(PickerValueChanged);
			Invalidate();
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			// Zero bounds take the picker off the cell it covered.
			myPicker.Bounds = Rectangle.Empty;
			myPicker.ValueChanged -= new EventHandler(PickerValueChanged);
			// A read-only column, or a cell the user never changed, leaves the row untouched.
			if (isEditing && !ReadOnly)
				SetColumnValueAtRow(dataSource, rowNum, myPicker.Value);
			isEditing = false;
			Invalidate();
			return true;
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			if (ReadOnly || readOnly)
			{
				return;
			}
			object value = GetColumnValueAtRow(source, rowNum);
			// A DBNull cell starts the picker at the current time, but it is stored only if the
			// user then changes it.
			myPicker.Value = value is DateTime ? (DateTime)value : DateTime.Now;
			myPicker.Bounds = bounds;
			myPicker.Visible = cellIsVisible;
			// Removing a handler that was never added does nothing, so Commit and Abort can always
			// unhook.
			if (cellIsVisible)
				myPicker.ValueChanged += new EventHandler(PickerValueChanged);
		}

		protected override Size GetPreferredSize(Graphics g, object value)
		{
			// One pixel above the picker's height, so the picker fits inside the row.
			return new Size(100, myPicker.PreferredHeight + 1);
		}
		protected override int GetMinimumHeight()
		{
			return myPicker.PreferredHeight + 1;
		}
		protected override int GetPreferredHeight(Graphics g, object value)
		{
			return myPicker.PreferredHeight + 1;
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
		{
			Paint(g, bounds, source, rowNum, false);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
		{
			Paint(g, bounds, source, rowNum, Brushes.White, Brushes.Black, alignToRight);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			object value = GetColumnValueAtRow(source, rowNum);
			g.FillRectangle(backBrush, bounds);
			// An unset (DBNull) date paints a blank cell.
			if (value is DateTime)
				g.DrawString(((DateTime)value).ToString(myPicker.CustomFormat), DataGridTableStyle.DataGrid.Font, foreBrush, bounds.X, bounds.Y + 2);
		}

		protected override void SetDataGridInColumn(DataGrid value)
		{
			base.SetDataGridInColumn(value);
			// The picker moves from its previous grid to the new one.
			if (myPicker.Parent != null)
			{
				myPicker.Parent.Controls.Remove(myPicker);
			}
			if (value != null)
			{
				value.Controls.Add(myPicker);
			}
		}

		private void PickerValueChanged(object sender, EventArgs e)
		{
			// This sets the flag Commit checks before writing.
			isEditing = true;
			ColumnStartedEditing(myPicker);
		}
	}
}
