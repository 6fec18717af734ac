// Stand-in of the Welririx platform (Welririx.UI.Web.Controls): the server controls of a loaded view and the posted state of its grids.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
	public class ControlBase
	{
		public string ID { get; set; }
		public bool Enabled { get; set; } = true;
		public string Bind { get; set; }
		public bool Required { get; set; }
		public virtual object Value { get; set; }
		internal AppletPage Page { get; set; }
	}

	public class EditBox : ControlBase
	{
		public string Text { get; set; } = "";
		public bool ShowPopupWhenDisabled { get; set; }
		public override object Value { get { return Text; } set { Text = Database.Format(value); } }
	}

	public class CheckBox : ControlBase
	{
		public bool Checked { get; set; }
		public override object Value { get { return Checked; } set { Checked = Converter.StringToBoolean(value.ToString()); } }
	}

	public class DropDownBox : ControlBase
	{
		public List<string> Items { get; } = new List<string>();
		public string SelectedValue { get; set; } = "";
		public override object Value { get { return SelectedValue; } set { SelectedValue = Database.Format(value); } }
	}

	public class Grid : ControlBase
	{
		public Grid() { State = new GridState { Grid = this }; }

		public GridState State { get; private set; }
		public List<GridColumn> Columns { get; } = new List<GridColumn>();
		public int ViewAccessID { get; set; } = -1;
		public override object Value { get { return State; } set { } }

		public Result AddData(DataTable table) { return State.AddData(table); }
	}

	public class GridColumn : ControlBase
	{
		public string DataField { get; set; }
	}

	public class Label : ControlBase { }
	public class SearchRange : ControlBase { }
	public class UserControlContainer : ControlBase { }
	public class NavigationBar : ControlBase { }
	public class SearchGridLayout : ControlBase { }
	public class GroupBox : ControlBase { }
	public class GridMapCoordinatorControl : ControlBase { }
	public class TabViewer : ControlBase { }

	public class GridState
	{
		internal Grid Grid;
		public List<GridRow> Rows { get; } = new List<GridRow>();
		public List<GridRow> SelectedRows { get; } = new List<GridRow>();
		public List<GridRow> AddedRows { get; } = new List<GridRow>();
		public List<GridRow> UpdatedRows { get; } = new List<GridRow>();
		public List<object> DeletedKeys { get; } = new List<object>();

		public Result AddData(DataTable table) { return AddData(table, false); }

		public Result AddData(DataTable table, bool append)
		{
			if (!append) Rows.Clear();
			SelectedRows.Clear();
			foreach (DataRow row in table.Rows)
			{
				GridRow gridRow = new GridRow();
				foreach (DataColumn column in table.Columns) gridRow.Cells.Add(new Cell(column.ColumnName, row[column]));
				Rows.Add(gridRow);
			}
			Print();
			return Result.Success;
		}

		public Result AcceptEdits()
		{
			Grid.Page.Print("grid " + Grid.ID + " edits accepted");
			return Result.Success;
		}

		internal void ClearPosted()
		{
			AddedRows.Clear();
			UpdatedRows.Clear();
			DeletedKeys.Clear();
		}

		public Result ClearSelections()
		{
			SelectedRows.Clear();
			return Result.Success;
		}

		public Result Refresh(bool reload)
		{
			if (Grid.Bind == null)
			{
				Grid.Page.Print("grid " + Grid.ID + " refreshed");
				return Result.Success;
			}
			Rows.Clear();
			SelectedRows.Clear();
			foreach (object item in (System.Collections.IEnumerable)Grid.Page.Resolve(Grid.Bind))
			{
				GridRow gridRow = new GridRow();
				foreach (GridColumn column in Grid.Columns) gridRow.Cells.Add(new Cell(column.ID, AppletPage.Property(item, column.DataField)));
				Rows.Add(gridRow);
			}
			Print();
			return Result.Success;
		}

		private void Print()
		{
			if (Grid == null) return;
			Grid.Page.Print("grid " + Grid.ID + ": " + Rows.Count + " rows");
			foreach (GridRow row in Rows) Grid.Page.Print("  " + row);
		}

		public class GridRow
		{
			public CellCollection Cells { get; } = new CellCollection();

			public override string ToString() { return string.Join(" | ", Cells.Select(c => c.Name + "=" + Database.Format(c.Value))); }
		}
	}

	public class Cell
	{
		public Cell(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }
		public object Value { get; set; }
	}

	public class CellCollection : List<Cell>
	{
		public Cell this[string name] { get { return this.FirstOrDefault(c => c.Name == name); } }

		public Cell GetByInternalColumnID(string id)
		{
			return this[id] ?? this["gc" + id] ?? this.FirstOrDefault(c => c.Name.EndsWith("." + id))
				?? Database.CellNamesFor(id).Select(n => this[n]).FirstOrDefault(c => c != null);
		}
	}
}
