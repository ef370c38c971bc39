/*
 * Shows each cell's stored numeric ID as readable text in a DataGrid column, and edits it with one
 * of two hidden controls placed on the grid: a drop-down list of ID/text items or a key-filtered
 * text box. The list and the mode are set from outside the column, either from tables by a type
 * code (AddTableLink, AddTableLinkFilter) or from an IniItem (LoadIniList). Edit places the active
 * control over the cell and subscribes ComboBoxValueChanged, which sets isEditing. Commit writes
 * the selection or text back only when that flag is set, and Abort clears it. Paint gets the
 * display text from GetNameFromValue, which repeats the same table and ini lookups for each row.
 * IniItem holds one setting's description, current value and option strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

namespace EZConfig
{
	public class DataGridComboBoxColumn : DataGridColumnStyle
	{
		ComboBox myComboBox = new ComboBox();
		TextBox myTextBox = new TextBox();
		/// <summary>
		/// True selects the drop-down list. LoadIniList sets it false for L, D and S items, and
		/// AddTableLinkFilter sets it back to true.
		/// </summary>
		bool isComboBox = true;

		private enum TextBoxType {StringTB, LongTB, DoubleTB};
		/// <summary>
		/// Chooses the key filter in myTextBox_KeyPress. StringTB has no case there, so any key is
		/// accepted.
		/// </summary>
		TextBoxType myTextBoxType;

		/// <summary>
		/// ComboBoxValueChanged sets this when the user changes the control after Edit. Commit
		/// writes to the data source only while it is true.
		/// </summary>
		bool isEditing;
		/// <summary>
		/// Painted when a value cannot be resolved or a conversion throws.
		/// </summary>
		string emptyListStr;

		DataTable _table;
		DataTable _secondTable;
		DataTable _thirdTable;
		/// <summary>
		/// The _table column tested for 1 or 3. _colIndex is the grid column whose per-row value (4
		/// to 7) picks a table, and -1 turns that lookup off.
		/// </summary>
		string _typeColumnName;
		short _typeColumnValue = -1;
		DataGrid _grid;
		int _colIndex = -1;
		/// <summary>
		/// When set, column 0 of each grid row holds an index into this array, and that item
		/// decides how the row is shown and edited.
		/// </summary>
		IniItem[] _iniItems = null;
		public CultureInfo DefCulture = new CultureInfo("en-US");
		public DataGridComboBoxColumn()
		{
			myComboBox.Visible = false;
			myComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			
			
			myTextBox.Visible = false;
			
			
			isComboBox = true;
			emptyListStr = "******";
			_table = null;
			_secondTable = null;
			_thirdTable = null;
			_typeColumnName =null;
			_typeColumnValue = -1;
			_grid =null;
			_colIndex = -1;
			_iniItems = null;
		}

		/// <summary>
		/// Table mode: Table is filtered by ColName, while SecondTable and ThirdTable are listed
		/// whole. GridCol is the grid column holding the type code.
		/// </summary>
		public DataGridComboBoxColumn(string EmptyListStr, DataGrid Grid, DataTable Table, DataTable SecondTable, DataTable ThirdTable, string ColName, int GridCol)
		{
			myComboBox.Visible = false;
			myComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			myTextBox.Visible = false;
			isComboBox = true;
			
			emptyListStr = EmptyListStr;
			_table = Table;
			_secondTable = SecondTable;
			_thirdTable = ThirdTable;
			_typeColumnName = ColName;
			_typeColumnValue = -1;
			_grid = Grid;
			_colIndex = GridCol;
			_iniItems = null;
		}

		/// <summary>
		/// Ini mode. Only this constructor attaches the key filter, so text-box input is unfiltered
		/// when either of the other constructors is used.
		/// </summary>
		public DataGridComboBoxColumn(IniItem[] iniItems, DataGrid Grid)
		{
			myComboBox.Visible = false;
			myComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			myTextBox.Visible = false;
			myTextBox.KeyPress += new KeyPressEventHandler(myTextBox_KeyPress);
			isComboBox = true;
			emptyListStr = "******";
			_table = null;
			_secondTable = null;
			_thirdTable = null;
			_typeColumnName = null;
			_typeColumnValue = -1;
			_grid = Grid;
			_colIndex = -1;
			_iniItems = iniItems;
		}

		/// <summary>
		/// Blocks a character by setting Handled. Long mode accepts control keys, digits and one
		/// minus sign at any position. Double mode also accepts one decimal separator, with '.' and
		/// ',' counted as the same, so after "12.5" a further ',' is rejected.
		/// </summary>
		void myTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			TextBox receiveTB = sender as TextBox;

			switch (myTextBoxType)
			{
				case TextBoxType.LongTB:
					if (!Char.IsControl(e.KeyChar)
						&& !Char.IsDigit(e.KeyChar)
						&& e.KeyChar != '-')
					{
						e.Handled = true;
					}
					if (e.KeyChar == '-')
					{
						if (receiveTB.Text.IndexOf('-') > -1)
						{
							e.Handled = true;
						}
					}
					break;
				case TextBoxType.DoubleTB:
					if (!Char.IsControl(e.KeyChar)
						&& !Char.IsDigit(e.KeyChar)
						&& e.KeyChar != '.'
						&& e.KeyChar != ',' 
						&& e.KeyChar != '-')
					{
						e.Handled = true;
					}
					if (e.KeyChar == '-')
					{
						if (receiveTB.Text.IndexOf('-') > -1)
						{
							e.Handled = true;
						}
					}
					if (e.KeyChar == '.' || e.KeyChar ==',' )
					{
						if ((receiveTB.Text.IndexOf('.') > -1)||(receiveTB.Text.IndexOf(',') >-1))
						{
							e.Handled = true;
						}
					}
					break;
			}
		}
		/// <summary>
		/// Ignores an ID already in the list, so the first text added for an ID wins. Each call
		/// scans the whole list.
		/// </summary>
		public void AddItem(Int64 ID, string Text)
		{
			foreach (ComboBoxItem aItem in myComboBox.Items)
			{
				if (aItem.Value == ID)
				{
					return;
				}
			}
			myComboBox.Items.Add(new ComboBoxItem(ID, Text));
		}

		public void Clear()
		{
			myComboBox.Items.Clear();
		}

		/// <summary>
		/// Replaces the list with every row of Table. The unboxing cast requires the ID column to
		/// hold Int32 values, which are widened to Int64 item values.
		/// </summary>
		public void AddTableLink(DataTable Table)
		{
			_table = Table;
			Clear();
			foreach (DataRow aRow in _table.Rows)
			{
				AddItem((int)aRow["ID"], aRow["Name"].ToString());
			}
		}

		/// <summary>
		/// A null array, an out-of-range index or a null item changes nothing. Otherwise the list
		/// is cleared and the item's type picks the mode: O lists option i under ID i, L and D give
		/// a numeric box limited to 8 or 12 characters, and S a string box limited to MaxLength, or
		/// 20 when that is not positive. An unknown type leaves the list empty and the mode
		/// unchanged.
		/// </summary>
		public void LoadIniList(int CurIniItem)
		{
			if (_iniItems != null)
			{
				if (CurIniItem >= 0 && CurIniItem < _iniItems.Length)
				{
					if (_iniItems[CurIniItem] != null)
					{
						this.Clear();
						switch (_iniItems[CurIniItem].INIKeyType)
						{
							case "O":
								isComboBox = true;
								for (long i = 0; i < _iniItems[CurIniItem].OptionsCount; i++)
								{
									AddItem(i, _iniItems[CurIniItem].OptionString[i]);
								}
								break;
							case "L":
								myTextBoxType = TextBoxType.LongTB;
								myTextBox.MaxLength = 8;
								isComboBox = false;
								myTextBox.Text = _iniItems[CurIniItem].Value;
								break;
							case "D":
								myTextBoxType = TextBoxType.DoubleTB;
								myTextBox.MaxLength = 12;
								isComboBox = false;
								myTextBox.Text = _iniItems[CurIniItem].Value;
								break;
							case "S":
								myTextBoxType = TextBoxType.StringTB;
								isComboBox = false;
								myTextBox.MaxLength = _iniItems[CurIniItem].MaxLength > 0 ? _iniItems[CurIniItem].MaxLength : 20;
								myTextBox.Text = _iniItems[CurIniItem].Value.ToString();
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// ColValue must be a boxed short, or the unboxing cast throws. Code 5 lists all of
		/// _secondTable, 4 and 6 list the _table rows whose type column is 1 or 3, and 7 lists all
		/// of _thirdTable. Any other code leaves the list empty. Items read "Name - Tag".
		/// </summary>
		public void AddTableLinkFilter(object ColValue)
		{
			_typeColumnValue = (short) ColValue;
			isComboBox = true;
			this.Clear();
			if (_typeColumnValue == 5)
			{
				foreach (DataRow aRow in _secondTable.Rows)
				{
					AddItem((int)aRow["ID"], aRow["Name"].ToString() + " - " + aRow["Tag"].ToString());
				}
			}
			else if (_typeColumnValue == 4)
			{
				foreach (DataRow aRow in _table.Rows)
				{
					if ((short)aRow[_typeColumnName] == 1)
					{
						AddItem((int)aRow["ID"], aRow["Name"].ToString()+ " - " + aRow["Tag"].ToString());
					}
				}
			}
			else if (_typeColumnValue == 6)
			{
				foreach (DataRow aRow in _table.Rows)
				{
					if ((short)aRow[_typeColumnName] == 3)
					{
						AddItem((int)aRow["ID"], aRow["Name"].ToString() + " - " + aRow["Tag"].ToString());
					}
				}
			}
			else if (_typeColumnValue == 7)
			{
				foreach (DataRow aRow in _thirdTable.Rows)
				{
					AddItem((int)aRow["ID"], aRow["Name"].ToString() + " - " + aRow["Tag"].ToString());
				}
			}
		}

		/// <summary>
		/// Any exception from a conversion or cast yields emptyListStr.
		/// </summary>
		string GetNameFromValue(string sValue, int RowNum)
		{
			
			short typeColValue = -1;
			int ColValue = -1;

			try
			{
				// In ini mode a valid item decides the result alone: the option text for an
				// in-range O value, the raw value for L, D and S, and "" otherwise. An index
				// outside the array or a null item falls through to the table lookup below.
				if (_iniItems != null && _grid != null)
				{
					string tmpStr = _grid[RowNum, 0].ToString();

					int indexval = System.Convert.ToInt16(tmpStr);

					if (indexval >= 0 && indexval < _iniItems.Length)
					{
						if (_iniItems[indexval] != null)
						{
							switch (_iniItems[indexval].INIKeyType)
							{
								case "O":
									int iColVal = System.Convert.ToInt32(sValue);
									if (iColVal >= 0 && iColVal < _iniItems[indexval].OptionsCount)
									{
										return _iniItems[indexval].OptionString[iColVal];
									}
									break;
								case "L":
								case "D":
								case "S":
									return sValue;
							}
							return "";
						}
					}
				}

				if (_typeColumnName != null)
				{
					if (_grid != null)
					{
						if (_colIndex >= 0)
						{
							string tmpStr = _grid[RowNum, _colIndex].ToString();
							// An empty type cell counts as 1, which matches no table branch, so
							// the value is looked up in the current list.
							if (tmpStr == "")
							{
								typeColValue = 1;
							}
							else
							{
								typeColValue = System.Convert.ToInt16(_grid[RowNum, _colIndex]);
							}
						}
					}
				}
				ColValue = System.Convert.ToInt32(sValue);
				// These branches mirror AddTableLinkFilter. A branch whose table is null falls to
				// the list search, but a chosen branch with no matching ID yields emptyListStr.
				// For example, type 6 with value 12 returns the _table row whose ID is 12 and
				// whose type column is 3.
				if (_secondTable != null && typeColValue == 5)
				{
					foreach (DataRow aRow in _secondTable.Rows)
					{
						if ((int)aRow["ID"] == ColValue)
						{
							return aRow["Name"].ToString() + " - " + aRow["Tag"].ToString();
						};
					}
				}
				else if (_secondTable != null && _table != null && typeColValue == 4)
				{
					foreach (DataRow aRow in _table.Rows)
					{
						if ((short)aRow[_typeColumnName] == 1)
						{
							if ((int)aRow["ID"] == ColValue)
							{
								return aRow["Name"].ToString() + " - " + aRow["Tag"].ToString();
							}
						}
					}
				}
				else if (_secondTable != null && _table != null && typeColValue == 6)
				{
					foreach (DataRow aRow in _table.Rows)
					{
						if ((short)aRow[_typeColumnName] == 3)
						{
							if ((int)aRow["ID"] == ColValue)
							{
								return aRow["Name"].ToString() + " - " + aRow["Tag"].ToString();
							}
						}
					}
				}
				else if (_thirdTable != null && typeColValue == 7)
				{
					string shortNm;
					foreach (DataRow aRow in _thirdTable.Rows)
					{
						if ((int)aRow["ID"] == ColValue)
						{
							// Type 7 shows ShortName unless it is blank, and Name in that case.
							shortNm = aRow["ShortName"].ToString();
							if (shortNm.Trim().Length == 0)
							{
								shortNm = aRow["Name"].ToString();
							}
							return shortNm + " - " + aRow["Tag"].ToString();
						}
					}
				}
				else
				{
					foreach (ComboBoxItem aItem in myComboBox.Items)
					{
						if (aItem.Value == ColValue)
						{
							return aItem.Text;
						}
					}
				}
				return emptyListStr;
			}
			catch (System.Exception)
			{
				return emptyListStr;
			}
		}

		/// <summary>
		/// Returns -1 when the list is empty or the column is in text mode; otherwise it returns
		/// the first item's ID.
		/// </summary>
		public Int64 FirstID()
		{
			
			if (myComboBox.Items.Count == 0 || !isComboBox)
			{
				return -1;
			}
			return ((ComboBoxItem)myComboBox.Items[0]).Value;
			
		}

		/// <summary>
		/// A new delegate unsubscribes the handler because delegates to the same method and target
		/// compare equal. Invalidate repaints the cell from the stored value.
		/// </summary>
		protected override void Abort(int rowNum)
		{
			isEditing = false;
			if (isComboBox)
			{
				myComboBox.SelectedValueChanged -= new EventHandler(this.ComboBoxValueChanged);
			}
			else
			{
				myTextBox.TextChanged -= new EventHandler(this.ComboBoxValueChanged);
			}
			Invalidate();
		}

		/// <summary>
		/// Empty bounds hide the control by giving it no size. If nothing changed since Edit, or
		/// the column is read-only, it returns true without writing.
		/// </summary>
		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			if (isComboBox)
			{
				myComboBox.Bounds = Rectangle.Empty;
				myComboBox.SelectedValueChanged -= new EventHandler(this.ComboBoxValueChanged);

				if (!isEditing || ReadOnly)
				{
					return true;
				}
				isEditing = false;
				try
				{
					// A null selection throws here and is handled like any failed write: the edit
					// is aborted and false is returned.
					ComboBoxItem ColValue = (ComboBoxItem)myComboBox.SelectedItem;
					SetColumnValueAtRow(dataSource, rowNum, ColValue.Value);
				}
				catch (Exception)
				{
					Abort(rowNum);
					return false;
				}
			}
			else
			{
				myTextBox.Bounds = Rectangle.Empty;
				myTextBox.TextChanged -= new EventHandler(this.ComboBoxValueChanged);

				if (!isEditing || ReadOnly)
				{
					return true;
				}
				isEditing = false;
				try
				{
					SetColumnValueAtRow(dataSource, rowNum, myTextBox.Text);
				}
				catch (Exception)
				{
					Abort(rowNum);
					return false;
				}				
			}
			Invalidate();
			return true;
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			// Stays -1 outside ini mode, so the text box then keeps its current text.
			int indexval = -1;
			// A row whose index or item type is invalid gets no editor.
			if (_iniItems != null && _grid != null)
			{
				string tmpStr = _grid[rowNum, 0].ToString();

				indexval = System.Convert.ToInt16(tmpStr);

				
				if (indexval < 0 || indexval >= _iniItems.Length)
				{
					return;
				}
				if (_iniItems[indexval] == null || (_iniItems[indexval].INIKeyType != "O" && _iniItems[indexval].INIKeyType != "S" && _iniItems[indexval].INIKeyType != "L" && _iniItems[indexval].INIKeyType != "D"))
				{
					return;
				}
				
			}
			if (isComboBox)
			{
				if (ReadOnly)
				{
					return;
				}

				if (myComboBox.Items.Count == 0)
				{
					return;
				}

				// A second Edit before Commit (the grid may edit a cell twice) drops the first
				// subscription, so the selection below does not mark the cell as edited.
				myComboBox.SelectedValueChanged -= new EventHandler(this.ComboBoxValueChanged);
				// An empty or null stored value reads as 0.
				long ColValue;
				long.TryParse(System.Convert.ToString(this.GetColumnValueAtRow(source, rowNum)), out ColValue);
				// Selecting index 0 first makes a stored ID that is not in the list show the first
				// item.
				myComboBox.SelectedIndex = 0;


				foreach (ComboBoxItem aItem in myComboBox.Items)
				{
					if (aItem.Value == ColValue)
					{
						myComboBox.SelectedItem = aItem;
						break;
					}
				}
				
				// The handler is attached only when the control is shown, so a hidden cell never
				// enters editing.
				if (cellIsVisible)
				{
					myComboBox.Bounds = bounds;
					myComboBox.Visible = true;
					myComboBox.SelectedValueChanged += new EventHandler(this.ComboBoxValueChanged);
					DataGridTableStyle.DataGrid.Invalidate(bounds);
				}
				else
				{
					myComboBox.Visible = false;
				}
			}
			else
			{
				if (ReadOnly)
				{
					return;
				}
				myTextBox.TextChanged -= new EventHandler(this.ComboBoxValueChanged);
				if (indexval >= 0)
				{
					// The text box starts from the item's Value, not from the cell.
					myTextBox.Text = _iniItems[indexval].Value.ToString();
				}
				if (cellIsVisible)
				{
					myTextBox.Bounds = bounds;
					myTextBox.Visible = true;
					myTextBox.TextChanged += new EventHandler(this.ComboBoxValueChanged);
					DataGridTableStyle.DataGrid.Invalidate(bounds);
				}
				else
				{
					myTextBox.Visible = false;
				}
			}
		}

		/// <summary>
		/// Rows are sized to the drop-down's height plus one pixel so the control fits. The width
		/// is 100.
		/// </summary>
		protected override Size GetPreferredSize(Graphics g, object value)
		{
			return new Size(100, myComboBox.PreferredHeight + 1);
		}
		protected override int GetMinimumHeight()
		{
			return myComboBox.PreferredHeight + 1;
		}
		protected override int GetPreferredHeight(Graphics g, object value)
		{
			return myComboBox.PreferredHeight + 1;
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, System.Int32 rowNum)
		{
			Paint(g, bounds, source, rowNum, false);
		}

		/// <summary>
		/// The shorter overloads paint with a red background brush and a blue text brush.
		/// </summary>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, System.Int32 rowNum, bool alignToRight)
		{
			Paint(g, bounds, source, rowNum, System.Drawing.Brushes.Red, System.Drawing.Brushes.Blue, alignToRight);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, System.Int32 rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			string ColValue = GetNameFromValue(GetColumnValueAtRow(source, rowNum).ToString(), rowNum);
			Rectangle rect = bounds;
			g.FillRectangle(backBrush, rect);
			// The text is moved 2 pixels down and the rectangle shortened by 2, so the text stays
			// inside the cell.
			rect.Offset(0, 2);
			rect.Height -= 2;
			g.DrawString(ColValue, DataGridTableStyle.DataGrid.Font, foreBrush, rect);
		}
		/// <summary>
		/// Moves both editors from any earlier parent onto the new grid so Edit can place them over
		/// its cells. A null grid leaves them detached.
		/// </summary>
		protected override void SetDataGridInColumn(DataGrid value) 
		{
			base.SetDataGridInColumn(value);
			if (myComboBox.Parent != null)
			{
				myComboBox.Parent.Controls.Remove(myComboBox);
			}
			if (myTextBox.Parent != null)
			{
				myTextBox.Parent.Controls.Remove(myTextBox);
			}
			if (value != null)
			{
				value.Controls.Add (myComboBox);
				value.Controls.Add(myTextBox);
			}
		}


		/// <summary>
		/// Runs on user changes after Edit. ColumnStartedEditing tells the grid which control is
		/// editing the cell.
		/// </summary>
		private void ComboBoxValueChanged(object sender, EventArgs e)
		{
			isEditing = true;
			if (isComboBox)
			{
				ColumnStartedEditing(myComboBox);
			}
			else
			{
				ColumnStartedEditing(myTextBox);
			}
		}
	}

	/// <summary>
	/// One setting: where it lives in the INI file, its type code (O, L, D or S as read by the
	/// column), its limits, its current value and up to 100 options.
	/// </summary>
	public class IniItem
	{
		public int Number;
		public string Section = "";
		public string Name = "";
		public string Hint = "";
		public double Minimum;
		public double Maximum;
		public string INIFile = "";
		public string INISection = "";
		public string INIKey = "";
		public string INIKeyType = "";
		public string ErrMsg = "";
		public int MaxLength;
		public int OptionsCount;
		public string Default = "";
		public string Value = "";
		/// <summary>
		/// The column reads OptionString up to OptionsCount - 1, so OptionsCount must stay within
		/// the 100 slots.
		/// </summary>
		public string[] OptionValues = new string[100];
		public string[] OptionString = new string[100];
		public IniItem()
		{
		}
	}
}
