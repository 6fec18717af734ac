// Stand-in of the Welririx platform (Welririx.AssetManagement): unit types and component types of asset types, kept in the in-memory database.
using System;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.AssetManagement
{
	public interface ICodeRecord : IComponent
	{
		string Code { get; set; }
	}

	public class CodeRecord : ICodeRecord
	{
		private readonly string table;

		protected CodeRecord(string table) { this.table = table; }

		public string Code { get; set; } = "";

		public Result Load()
		{
			return Database.Rows(table).Any(r => string.Equals((string)r["Code"], Code, StringComparison.OrdinalIgnoreCase)) ? Result.Success : Result.NoDataFound;
		}

		public Result LoadByID() { return Load(); }
	}

	public interface IUnitType : ICodeRecord { Result Load(); }
	public class UnitType : CodeRecord, IUnitType { public UnitType() : base("UnitType") { } }

	public interface IUnitOfWork : ICodeRecord { Result Load(); }
	public class UnitOfWork : CodeRecord, IUnitOfWork { public UnitOfWork() : base("UnitOfWork") { } }

	public interface IComponentType : ICodeRecord { Result LoadByID(); }
	public class ComponentType : CodeRecord, IComponentType { public ComponentType() : base("ComponentType") { } }

	public abstract class AssetTypeLink<T> where T : ICodeRecord
	{
		private readonly string table, column;

		protected AssetTypeLink(string table, T code)
		{
			this.table = table;
			column = typeof(T).Name.Substring(1) + ".Code";
			Code = code;
		}

		protected T Code { get; private set; }
		public IAssetType AssetType { get; } = new AssetType();
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }

		protected DataRow Row(string code)
		{
			return Database.Rows(table).FirstOrDefault(r => Converter.CastToInt(r["AssetType"]) == AssetType.AssetType && string.Equals((string)r[column], code, StringComparison.OrdinalIgnoreCase));
		}

		public Result Load()
		{
			DataRow row = Row(Code.Code);
			if (row == null) return Result.NoDataFound;
			Read(row);
			EffectiveDate = Database.Date(row["EffectiveDate"]);
			ExpireDate = Database.Date(row["ExpireDate"]);
			return Result.Success;
		}

		public Result LoadByKey() { return Load(); }

		protected virtual void Read(DataRow row) { }

		protected virtual Result Check() { return Result.Success; }

		public Result Add()
		{
			Result result = Check();
			if (!result.IsSuccess) return result;
			if (Row(Code.Code) != null) return Result.Failure(6011);
			DataRow row = Database.Table(table).NewRow();
			Database.Table(table).Rows.Add(row);
			Write(row);
			return Result.Success;
		}

		public Result Update() { return Update(Code.Code); }

		public Result Update(string oldCode)
		{
			Result result = Check();
			if (!result.IsSuccess) return result;
			if (!string.Equals(oldCode, Code.Code, StringComparison.OrdinalIgnoreCase) && Row(Code.Code) != null) return Result.Failure(6011);
			DataRow row = Row(oldCode);
			if (row == null) return Result.NoDataFound;
			Write(row);
			return Result.Success;
		}

		protected virtual void Write(DataRow row)
		{
			row["AssetType"] = AssetType.AssetType.ToString();
			row[column] = Code.Code;
			row["EffectiveDate"] = Database.Format(EffectiveDate);
			row["ExpireDate"] = Database.Format(ExpireDate);
		}

		public Result Delete()
		{
			Database.Delete(new[] { Row(Code.Code) }.Where(r => r != null));
			return Result.Success;
		}
	}

	public interface IAssetTypeLink : IComponent
	{
		IAssetType AssetType { get; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		Result Load();
		Result LoadByKey();
		Result Add();
		Result Update();
		Result Delete();
	}

	public interface IAssetTypeUnitType : IAssetTypeLink
	{
		IUnitType UnitType { get; }
		IUnitOfWork UnitOfWork { get; }
		Result Update(string oldUnitTypeCode);
	}

	public class AssetTypeUnitType : AssetTypeLink<IUnitType>, IAssetTypeUnitType
	{
		public AssetTypeUnitType() : base("AssetTypeUnitType", new UnitType()) { }

		public IUnitType UnitType { get { return Code; } }
		public IUnitOfWork UnitOfWork { get; } = new UnitOfWork();

		protected override void Read(DataRow row) { UnitOfWork.Code = (string)row["UnitOfWork.Code"]; }

		protected override Result Check()
		{
			if (UnitType.Load().IsNoDataFound) return Result.Failure(1081004);
			if (UnitOfWork.Code.Length > 0 && UnitOfWork.Load().IsNoDataFound) return Result.Failure(1081002);
			return Result.Success;
		}

		protected override void Write(DataRow row)
		{
			base.Write(row);
			row["UnitOfWork.Code"] = UnitOfWork.Code;
		}
	}

	public interface IAssetTypeUnitTypeCollection : IComponentCollection<IAssetTypeUnitType>
	{
		Result Load();
	}

	public class AssetTypeUnitTypeCollection : ComponentCollection<IAssetTypeUnitType>, IAssetTypeUnitTypeCollection
	{
		internal int AssetTypeKey;

		protected override object KeyOf(IAssetTypeUnitType item) { return item.UnitType.Code; }

		public Result Load()
		{
			Clear();
			foreach (DataRow row in Database.Rows("AssetTypeUnitType").Where(r => Converter.CastToInt(r["AssetType"]) == AssetTypeKey))
			{
				IAssetTypeUnitType unitType = new AssetTypeUnitType();
				unitType.AssetType.AssetType = AssetTypeKey;
				unitType.UnitType.Code = (string)row["UnitType.Code"];
				unitType.Load();
				Add(unitType);
			}
			return Result.Success;
		}
	}

	public interface IAssetTypeComponentType : IAssetTypeLink
	{
		IComponentType ComponentType { get; }
	}

	public class AssetTypeComponentType : AssetTypeLink<IComponentType>, IAssetTypeComponentType
	{
		public AssetTypeComponentType() : base("AssetTypeComponentType", new ComponentType()) { }

		public IComponentType ComponentType { get { return Code; } }
	}
}
