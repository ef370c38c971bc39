using System;
using System.Collections;
using System.Windows.Forms;


namespace EZConfig
{
	/// <summary>
	/// Summary description for DataGridComboBoxColumn.
	/// </summary>
	public class DataGridComboBoxColumn:DataGridTextBoxColumn
	{
		/// <summary>
		/// Maps stored numeric keys to display text, so the grid shows names while the row keeps
		/// the key.
		/// </summary>
		private bool _keyIsNotInt;
		private long _index;
		private bool _readOnly;
		private Hashtable _keys;
		private Hashtable _values;
		public DataGridComboBoxColumn()
		{
			_keys = new Hashtable();
			_values = new Hashtable();
			_index = -1;
			_keyIsNotInt = false;
			_readOnly = false;
		}
		public bool ReadOnly
		{	
			set
			{
				_readOnly = true;
			}
		}
		/// <summary>
		/// A second call with the same key replaces the earlier text.
		/// </summary>
		public void AddItem(long key,string id)
		{
			_keys[key]=id;
			_values[key]=id;
		}
		public string GetValue(object val)
		{
			if (val.GetType().ToString()=="System.String")
			{
				return	_values[_keys[val]].ToString();
			}
			else
				return	_values[_keys[(long)val]].ToString();
			
		}
		/// <summary>
		/// Rows are painted with the mapped text, not with the raw key stored in the row.
		/// </summary>
		protected override object GetColumnValueAtRow(CurrencyManager list, int row)
		{ 
			return GetValue(base.GetColumnValueAtRow(list, row));
			
		}
		/// <summary>
		/// String input is looked up in _values; any other value must be a boxed long for the cast
		/// to succeed.
		/// </summary>
		protected override void SetColumnValueAtRow(CurrencyManager list, int row, object val)
		{
			if (val.GetType().ToString()=="System.String")
				base.SetColumnValueAtRow(list, row, _values[val].ToString());
			else
				base.SetColumnValueAtRow(list, row, _keys[(long)val]);
				
		}
		protected override void Paint(System.Drawing.Graphics g,
			System.Drawing.Rectangle bounds, CurrencyManager manager, int rowNum)
		{
			base.Paint (g, bounds, manager, rowNum);
		}
	}
}
