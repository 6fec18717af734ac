// Stand-in of the Welririx platform (Welririx.Core.Data): the in-memory database, loaded from a data file, and its query operatives.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Welririx.AssetManagement;

namespace Welririx.Core.Data
{
	public static class Database
	{
		private static readonly Dictionary<string, string[]> Schema = new Dictionary<string, string[]>
		{
			{ "AssetType", new[] { "COMPTYPE", "COMPDESC", "Class", "ExpireDate", "LicenseFamily", "DetailPageClass", "Moniker" } },
			{ "AssetConfig", new[] { "AssetType", "Name", "ParentType", "TreeIcon" } },
			{ "AccessGroup", new[] { "Path" } },
			{ "AccessPath", new[] { "AccessId", "Path" } },
			{ "Attribute", new[] { "Code", "Description", "AssetTypeClass" } },
			{ "AssetTypeAttribute", new[] { "AssetType", "Attribute" } },
			{ "Relationship", new[] { "Parent", "Child" } },
			{ "EndPoint", new[] { "Network", "EndPoint" } },
			{ "Asset", new[] { "AssetID", "AssetType", "ExpireDate" } },
			{ "UnitType", new[] { "Code", "Description" } },
			{ "UnitOfWork", new[] { "Code", "Description" } },
			{ "AssetTypeUnitType", new[] { "AssetType", "UnitType.Code", "UnitOfWork.Code", "EffectiveDate", "ExpireDate" } },
			{ "ComponentType", new[] { "Code", "Description" } },
			{ "AssetTypeComponentType", new[] { "AssetType", "ComponentType.Code", "EffectiveDate", "ExpireDate" } },
			{ "MenuItem", new[] { "DisplayText", "AccessId", "ChoicePage" } },
			{ "MenuAssetType", new[] { "Menu", "AssetType", "AddedBy" } },
			{ "Attachment", new[] { "AttachmentKey", "AttachmentID", "ThumbFile", "Catalog" } },
			{ "Catalog", new[] { "Catalog", "URIPath", "ThumbnailPath" } },
		};

		private static readonly Dictionary<string, string> ColumnOfCommonID = new Dictionary<string, string>
		{
			{ "AssetType.AssetType", "COMPTYPE" },
			{ "AssetType.Description", "COMPDESC" },
			{ "AssetTypeComponentType.ItemCode", "ComponentType.Code" },
		};

		private static readonly DataSet Tables = new DataSet();

		public static void Load(string path)
		{
			LoadText(File.ReadAllText(path));
		}

		public static void LoadText(string text)
		{
			Tables.Tables.Clear();
			DataTable table = null;
			string[] header = null;
			foreach (string raw in text.Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				string[] cells = line.Split('|').Select(c => c.Trim()).ToArray();
				if (line.StartsWith("table "))
				{
					table = Table(line.Substring(6).Trim());
					header = null;
				}
				else if (header == null)
				{
					header = cells;
				}
				else
				{
					DataRow row = table.NewRow();
					for (int i = 0; i < header.Length && i < cells.Length; i++) row[header[i]] = cells[i];
					table.Rows.Add(row);
				}
			}
		}

		public static DataTable Table(string name)
		{
			DataTable table = Tables.Tables[name];
			if (table == null)
			{
				table = Tables.Tables.Add(name);
				foreach (string column in Schema[name]) table.Columns.Add(column, typeof(string)).DefaultValue = "";
			}
			return table;
		}

		public static IEnumerable<DataRow> Rows(string table)
		{
			return Table(table).Rows.Cast<DataRow>().ToList();
		}

		public static void Resolve(string commonId, out string table, out string column)
		{
			int dot = commonId.IndexOf('.');
			table = commonId.Substring(0, dot);
			if (!ColumnOfCommonID.TryGetValue(commonId, out column)) column = commonId.Substring(dot + 1);
		}

		public static IEnumerable<string> CellNamesFor(string id)
		{
			foreach (string commonId in ColumnOfCommonID.Keys.Where(k => k.EndsWith("." + id)))
			{
				string table, column;
				Resolve(commonId, out table, out column);
				yield return table + "." + column;
				yield return column;
			}
		}

		public static DataTable Select(DBOperativeCollection where)
		{
			DataTable table = Table(where.TableName());
			DataTable result = table.Clone();
			foreach (DataRow row in table.Rows)
			{
				if (where.Matches(row)) result.ImportRow(row);
			}
			return result;
		}

		public static DataRow Insert(string table, params object[] values)
		{
			DataRow row = Table(table).NewRow();
			for (int i = 0; i < values.Length; i++) row[i] = Format(values[i]);
			Table(table).Rows.Add(row);
			return row;
		}

		public static void Delete(IEnumerable<DataRow> rows)
		{
			foreach (DataRow row in rows.ToList()) row.Table.Rows.Remove(row);
		}

		public static string Format(object value)
		{
			if (value is DateTime) return (DateTime)value == NullDefault.DateTimeDefault ? "" : ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			return value == null ? "" : value.ToString();
		}

		public static DateTime Date(object value)
		{
			return Format(value).Length == 0 ? NullDefault.DateTimeDefault : DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
		}
	}

	public enum ComparisonOperator { Eq, EqualTo, Equal, EqualCaseSensitive, NotEqualTo, GreaterThan, Gt, GreaterThanOrEqualTo, Le, IsNull, IsNotNull, IS }

	public enum Concatinator { None, And, Or }

	public abstract class IDOperative
	{
		public abstract bool Matches(DataRow row);
		internal abstract string TableName();
	}

	public class DBOperativeCollection : List<IDOperative>
	{
		public bool Matches(DataRow row) { return this.All(o => o.Matches(row)); }
		internal string TableName() { return this.Select(o => o.TableName()).First(t => t != null); }
	}

	public class IDOpNestCollection : IDOperative
	{
		private readonly DBOperativeCollection operatives;

		public IDOpNestCollection(DBOperativeCollection operatives, Concatinator concatinator) { this.operatives = operatives; }
		public IDOpNestCollection(DBOperativeCollection operatives, Concatinator concatinator, Concatinator inner) : this(operatives, concatinator) { }

		public override bool Matches(DataRow row) { return operatives.Any(o => o.Matches(row)); }
		internal override string TableName() { return operatives.TableName(); }
	}

	public class IDOperativeByCommonID : IDOperative
	{
		private readonly string table, column;
		private readonly ComparisonOperator op;
		private readonly object value;

		public IDOperativeByCommonID(string module, string commonId, ComparisonOperator op, object value)
		{
			Database.Resolve(commonId, out table, out column);
			this.op = op;
			this.value = value;
		}

		internal override string TableName() { return table; }

		public override bool Matches(DataRow row)
		{
			string cell = (string)row[column];
			switch (op)
			{
				case ComparisonOperator.IsNull: return cell.Length == 0;
				case ComparisonOperator.IsNotNull: return cell.Length > 0;
				case ComparisonOperator.IS: return AssetTypeClassKind.Is(cell, (AssetTypeClass)value);
			}
			if (cell.Length == 0) return false;
			int? c = Compare(cell);
			if (c == null) return false;
			switch (op)
			{
				case ComparisonOperator.NotEqualTo: return c != 0;
				case ComparisonOperator.GreaterThan:
				case ComparisonOperator.Gt: return c > 0;
				case ComparisonOperator.GreaterThanOrEqualTo: return c >= 0;
				case ComparisonOperator.Le: return c <= 0;
				default: return c == 0;
			}
		}

		private int? Compare(string cell)
		{
			bool caseSensitive = op == ComparisonOperator.EqualCaseSensitive;
			if (value is DateTime) return Database.Date(cell).CompareTo(value);
			if (value is Enum)
			{
				try { return Convert.ToInt64(Enum.Parse(value.GetType(), cell, !caseSensitive)).CompareTo(Convert.ToInt64(value)); }
				catch (ArgumentException) { return null; }
			}
			decimal number;
			if (value is int || value is long) return decimal.TryParse(cell, out number) ? number.CompareTo(Convert.ToDecimal(value)) : (int?)null;
			return string.Compare(cell, Database.Format(value), caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
		}
	}
}

namespace Welririx.Core.Data.Paging
{
	public class DataTablePager
	{
		public DataTablePager(DataTable table) { Table = table; }
		public DataTable Table { get; private set; }
		public DataRowCollection Rows { get { return Table.Rows; } }
	}
}
