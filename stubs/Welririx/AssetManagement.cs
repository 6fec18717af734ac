// Stand-in of the Welririx platform (Welririx.AssetManagement): the asset type business objects, kept in the in-memory database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.AssetManagement;
using Welririx.Core.Data;

namespace Welririx.AssetManagement
{
	public enum AssetTypeClass { None = 0, SimpleAsset = 1, Simple = SimpleAsset, FixedNode = 2, Network = FixedNode, Segment = 3, NETWORK = 100, NONNETWORK = 101 }

	public enum AssetDetailPageStatus { UserChanged = 1, UserChangedSameAsSchedule = 3, ReturnFromLaunch = 4 }

	public static class AssetTypeClassKind
	{
		public static bool Is(string cell, AssetTypeClass kind)
		{
			AssetTypeClass cls;
			if (!Enum.TryParse(cell, true, out cls)) return false;
			if (kind == AssetTypeClass.NETWORK) return cls == AssetTypeClass.FixedNode || cls == AssetTypeClass.Segment;
			if (kind == AssetTypeClass.NONNETWORK) return cls == AssetTypeClass.SimpleAsset;
			return cls == kind;
		}
	}

	public static class LicenseFamily
	{
		private static readonly HashSet<string> Purchased = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public static void MarkPurchased(string family) { Purchased.Add(family); }
		public static void Reset() { Purchased.Clear(); }
		internal static bool IsPurchased(string family) { return Purchased.Contains(family); }
	}

	public interface IAssetType : IComponent
	{
		int AssetType { get; set; }
		string Description { get; set; }
		AssetTypeClass Class { get; set; }
		DateTime ExpireDate { get; }
		string DetailPageClass { get; set; }
		string ComponentMoniker { get; }
		AssetTypeConfigElement AssetTypeConfiguration { get; }
		IComponentCollection<IAssetTypeAttribute> Attributes { get; }
		IAssetTypeUnitTypeCollection UnitTypes { get; }
		UserInfo UserInfo { get; }
		bool ProcessCollectionsRecursively { get; set; }
		void SetConfiguration(AssetManagementConfig config);
		Result Load();
		Result LoadByKey();
		Result Add();
		Result Update();
		Result Delete();
		bool HasPurchasedLicenseFamily();
		Result CheckConfigFileForAssetType();
		Result RepairMissingConfiguration();
		Result RepairAssetTypeNameInConfiguration();
		Result RepairMissingAccessControl();
		Result ExpireAssetType();
		Result ActivateAssetType();
		Dictionary<string, string> GetAvailableParentTypes();
		void AddChild(IAssetType child);
		void RemoveChild(IAssetType child);
		void RemoveParentFromAssetType(IAssetType parent);
		void AddToNetworkEndPointList(IAssetType endPoint);
		void AddToNetworkEndPointList(IAssetTypeCollection endPoints);
		void RemoveFromEndPointList(IAssetType network);
		void RemoveFromNetworkEndPointList(IAssetType endPoint);
		Result AddAttributes(IAttributeTypeCollection attributes);
		Result AddAssetTypeAttribute(IAttributeType attribute);
		Result RemoveAssetTypeAttribute(IAttributeType attribute);
	}

	public class AssetType : IAssetType
	{
		private int key;
		private string licenseFamily = "";
		private readonly List<Action> pendingLinks = new List<Action>();
		private readonly AssetTypeUnitTypeCollection unitTypes = new AssetTypeUnitTypeCollection();

		int IAssetType.AssetType { get { return key; } set { key = value; } }
		public string Description { get; set; } = "";
		public AssetTypeClass Class { get; set; }
		public DateTime ExpireDate { get; private set; }
		public string DetailPageClass { get; set; } = "";
		public string ComponentMoniker { get; private set; } = "";
		public AssetTypeConfigElement AssetTypeConfiguration { get; private set; } = new AssetTypeConfigElement();
		public IComponentCollection<IAssetTypeAttribute> Attributes { get; } = new AssetTypeAttributeCollection();
		public IAssetTypeUnitTypeCollection UnitTypes { get { unitTypes.AssetTypeKey = key; return unitTypes; } }
		public UserInfo UserInfo { get; } = new UserInfo();
		public bool ProcessCollectionsRecursively { get; set; }

		public static AssetManagementConfig CreateAssetConfiguration() { return new AssetManagementConfig(); }

		public void SetConfiguration(AssetManagementConfig config) { }

		private DataRow Row() { return Database.Rows("AssetType").FirstOrDefault(r => Converter.CastToInt(r["COMPTYPE"]) == key); }
		private DataRow ConfigRow() { return Database.Rows("AssetConfig").FirstOrDefault(r => Converter.CastToInt(r["AssetType"]) == key); }
		private string AccessGroup { get { return "Asset Management/Configured Assets/" + Description; } }

		public Result Load()
		{
			DataRow row = Row();
			if (row == null) return Result.NoDataFound;
			Description = (string)row["COMPDESC"];
			Class = (AssetTypeClass)Enum.Parse(typeof(AssetTypeClass), (string)row["Class"], true);
			ExpireDate = Database.Date(row["ExpireDate"]);
			licenseFamily = (string)row["LicenseFamily"];
			DetailPageClass = (string)row["DetailPageClass"];
			ComponentMoniker = (string)row["Moniker"];
			DataRow config = ConfigRow();
			AssetTypeConfiguration = new AssetTypeConfigElement();
			if (config != null)
			{
				AssetTypeConfiguration.Key = (string)config["ParentType"];
				AssetTypeConfiguration.BrowserNode.TreeIcon = (string)config["TreeIcon"];
			}
			Attributes.Clear();
			foreach (DataRow link in Database.Rows("AssetTypeAttribute").Where(r => Converter.CastToInt(r["AssetType"]) == key))
			{
				Attributes.Add(new AssetTypeAttribute { Attribute = new Attribute((string)link["Attribute"]) });
			}
			return Result.Success + UnitTypes.Load();
		}

		public Result LoadByKey() { return Load(); }

		public Result Add()
		{
			if (Database.Rows("AssetType").Any(r => string.Equals((string)r["COMPDESC"], Description, StringComparison.OrdinalIgnoreCase))) return Result.Failure(6011);
			key = Math.Max(999, Database.Rows("AssetType").Select(r => Converter.CastToInt(r["COMPTYPE"])).DefaultIfEmpty(0).Max()) + 1;
			Database.Insert("AssetType", key, Description, Class, "", licenseFamily, DetailPageClass, ComponentMoniker);
			Database.Insert("AssetConfig", key, Description, AssetTypeConfiguration.Key, AssetTypeConfiguration.BrowserNode.TreeIcon);
			RepairMissingAccessControl();
			return SaveLinks();
		}

		public Result Update()
		{
			DataRow row = Row();
			if (row == null) return Result.NoDataFound;
			row["COMPDESC"] = Description;
			row["Class"] = Class.ToString();
			row["DetailPageClass"] = DetailPageClass;
			DataRow config = ConfigRow();
			if (config != null)
			{
				config["Name"] = Description;
				config["ParentType"] = AssetTypeConfiguration.Key;
				config["TreeIcon"] = AssetTypeConfiguration.BrowserNode.TreeIcon;
			}
			return SaveLinks();
		}

		private Result SaveLinks()
		{
			Database.Delete(Database.Rows("AssetTypeAttribute").Where(r => Converter.CastToInt(r["AssetType"]) == key));
			foreach (IAssetTypeAttribute attribute in Attributes) Database.Insert("AssetTypeAttribute", key, attribute.Attribute.AttributeKey);
			pendingLinks.ForEach(link => link());
			pendingLinks.Clear();
			return Result.Success;
		}

		public Result Delete()
		{
			if (Database.Rows("Asset").Any(r => Converter.CastToInt(r["AssetType"]) == key)) return Result.Failure(6012);
			Database.Delete(new[] { Row(), ConfigRow() }.Where(r => r != null));
			return Result.Success;
		}

		public bool HasPurchasedLicenseFamily() { return LicenseFamily.IsPurchased(licenseFamily); }

		public Result CheckConfigFileForAssetType()
		{
			DataRow config = ConfigRow();
			if (config == null) return Result.Failure(2656999);
			return (string)config["Name"] == Description ? Result.Success : Result.Failure(2656998);
		}

		public Result RepairMissingConfiguration()
		{
			Database.Insert("AssetConfig", key, Description, AssetTypeConfiguration.Key, AssetTypeConfiguration.BrowserNode.TreeIcon);
			return Result.Success;
		}

		public Result RepairAssetTypeNameInConfiguration()
		{
			ConfigRow()["Name"] = Description;
			return Result.Success;
		}

		public Result RepairMissingAccessControl()
		{
			Result found = Result.Success;
			UserInfo.GetGroupId(ref found, AccessGroup.Split('/'));
			if (!found.IsSuccess) Database.Insert("AccessGroup", AccessGroup);
			return Result.Success;
		}

		public Result ExpireAssetType() { return SetExpireDate(ServerApplication.GetDateToday()); }
		public Result ActivateAssetType() { return SetExpireDate(NullDefault.DateTimeDefault); }

		private Result SetExpireDate(DateTime date)
		{
			DataRow row = Row();
			if (row == null) return Result.NoDataFound;
			row["ExpireDate"] = Database.Format(date);
			return Result.Success;
		}

		public Dictionary<string, string> GetAvailableParentTypes()
		{
			return Database.Rows("AssetType")
				.Where(r => Converter.CastToInt(r["COMPTYPE"]) != key && AssetTypeClassKind.Is((string)r["Class"], Class))
				.ToDictionary(r => (string)r["COMPTYPE"], r => (string)r["COMPDESC"]);
		}

		public void AddChild(IAssetType child) { pendingLinks.Add(() => Link("Relationship", key, child.AssetType)); }
		public void RemoveChild(IAssetType child) { pendingLinks.Add(() => Unlink("Relationship", key, child.AssetType)); }
		public void RemoveParentFromAssetType(IAssetType parent) { pendingLinks.Add(() => Unlink("Relationship", parent.AssetType, key)); }
		public void AddToNetworkEndPointList(IAssetType endPoint) { pendingLinks.Add(() => Link("EndPoint", key, endPoint.AssetType)); }
		public void AddToNetworkEndPointList(IAssetTypeCollection endPoints) { foreach (IAssetType endPoint in endPoints) AddToNetworkEndPointList(endPoint); }
		public void RemoveFromEndPointList(IAssetType network) { pendingLinks.Add(() => Unlink("EndPoint", network.AssetType, key)); }
		public void RemoveFromNetworkEndPointList(IAssetType endPoint) { pendingLinks.Add(() => Unlink("EndPoint", key, endPoint.AssetType)); }

		internal static IEnumerable<DataRow> Links(string table, int from, int to)
		{
			return Database.Rows(table).Where(r => (from == 0 || Converter.CastToInt(r[0]) == from) && (to == 0 || Converter.CastToInt(r[1]) == to));
		}

		internal static void Link(string table, int from, int to)
		{
			if (!Links(table, from, to).Any()) Database.Insert(table, from, to);
		}

		private static void Unlink(string table, int from, int to) { Database.Delete(Links(table, from, to)); }

		public Result AddAttributes(IAttributeTypeCollection attributes)
		{
			Result result = Result.Success;
			foreach (IAttributeType attribute in attributes) result += AddAssetTypeAttribute(attribute);
			return result;
		}

		public Result AddAssetTypeAttribute(IAttributeType attribute)
		{
			IComponent found;
			Attributes.FindByKey(attribute.Code, out found);
			if (found == null) Attributes.Add(new AssetTypeAttribute { Attribute = new Attribute(attribute.Code) });
			return Result.Success;
		}

		public Result RemoveAssetTypeAttribute(IAttributeType attribute)
		{
			Attributes.RemoveByKey(attribute.Code);
			return Result.Success;
		}

		public override string ToString()
		{
			return key + " " + Description + " class=" + Class + " parent=" + AssetTypeConfiguration.Key + " icon=" + AssetTypeConfiguration.BrowserNode.TreeIcon
				+ " detail=" + DetailPageClass + " expired=" + Database.Format(ExpireDate) + " attributes=" + Attributes;
		}
	}

	public interface IAssetTypeCollection : IComponentCollection<IAssetType>
	{
		void SetConfiguration(AssetManagementConfig config);
		Result Load(DBOperativeCollection where);
		Result Update();
		void GetAssetTypeParents(IAssetType assetType);
		void GetAssetTypeChildren(IAssetType assetType);
		void GetParentsOfEndPoint(IAssetType assetType);
		void GetEndPointsOf(IAssetType assetType);
		void AddToAssetTypeLists(IAssetType endPoint);
		void AddChildAssetTypeToParents(IAssetType child);
	}

	public class AssetTypeCollection : ComponentCollection<IAssetType>, IAssetTypeCollection
	{
		protected override object KeyOf(IAssetType item) { return item.AssetType; }

		public void SetConfiguration(AssetManagementConfig config) { }

		public Result Load(DBOperativeCollection where)
		{
			return LoadKeys(Database.Select(where).Rows.Cast<DataRow>().Select(r => Converter.CastToInt(r["COMPTYPE"])));
		}

		private Result LoadKeys(IEnumerable<int> keys)
		{
			Clear();
			foreach (int key in keys)
			{
				IAssetType assetType = new AssetType();
				assetType.AssetType = key;
				assetType.Load();
				Add(assetType);
			}
			return Count == 0 ? Result.NoDataFound : Result.Success;
		}

		public Result Update()
		{
			Result result = Result.Success;
			foreach (IAssetType assetType in Items) result += assetType.Update();
			return result;
		}

		public void GetAssetTypeParents(IAssetType assetType) { LoadKeys(AssetType.Links("Relationship", 0, assetType.AssetType).Select(r => Converter.CastToInt(r[0]))); }
		public void GetAssetTypeChildren(IAssetType assetType) { LoadKeys(AssetType.Links("Relationship", assetType.AssetType, 0).Select(r => Converter.CastToInt(r[1]))); }
		public void GetParentsOfEndPoint(IAssetType assetType) { LoadKeys(AssetType.Links("EndPoint", 0, assetType.AssetType).Select(r => Converter.CastToInt(r[0]))); }
		public void GetEndPointsOf(IAssetType assetType) { LoadKeys(AssetType.Links("EndPoint", assetType.AssetType, 0).Select(r => Converter.CastToInt(r[1]))); }
		public void AddToAssetTypeLists(IAssetType endPoint) { foreach (IAssetType network in Items) AssetType.Link("EndPoint", network.AssetType, endPoint.AssetType); }
		public void AddChildAssetTypeToParents(IAssetType child) { foreach (IAssetType parent in Items) AssetType.Link("Relationship", parent.AssetType, child.AssetType); }
	}

	public interface IAttributeType : IComponent
	{
		string Code { get; set; }
	}

	public class AttributeType : IAttributeType
	{
		public string Code { get; set; } = "";
	}

	public interface IAttributeTypeCollection : IComponentCollection<IAttributeType> { }

	public class AttributeTypeCollection : ComponentCollection<IAttributeType>, IAttributeTypeCollection
	{
		protected override object KeyOf(IAttributeType item) { return item.Code; }
	}

	public interface IAttribute : IComponent
	{
		string AttributeKey { get; }
		IAttributeType AttributeType { get; }
	}

	public class Attribute : IAttribute
	{
		public Attribute(string code) { AttributeType = new AttributeType { Code = code }; }
		public string AttributeKey { get { return AttributeType.Code; } }
		public IAttributeType AttributeType { get; private set; }
	}

	public interface IAttributeCollection : IComponentCollection<IAttribute>
	{
		Result Load(DBOperativeCollection where);
	}

	public class AttributeCollection : ComponentCollection<IAttribute>, IAttributeCollection
	{
		protected override object KeyOf(IAttribute item) { return item.AttributeKey; }

		public Result Load(DBOperativeCollection where)
		{
			Clear();
			foreach (DataRow row in Database.Select(where).Rows) Add(new Attribute((string)row["Code"]));
			return Count == 0 ? Result.NoDataFound : Result.Success;
		}
	}

	public interface IAssetTypeAttribute : IComponent
	{
		IAttribute Attribute { get; }
	}

	public class AssetTypeAttribute : IAssetTypeAttribute
	{
		public IAttribute Attribute { get; set; }
	}

	public class AssetTypeAttributeCollection : ComponentCollection<IAssetTypeAttribute>
	{
		protected override object KeyOf(IAssetTypeAttribute item) { return item.Attribute.AttributeKey; }
	}

	public interface IAssetCollection : IComponent
	{
		int Count { get; }
		Result Load(DBOperativeCollection where);
	}

	public class AssetCollection : IAssetCollection
	{
		public int Count { get; private set; }

		public Result Load(DBOperativeCollection where)
		{
			Count = Database.Select(where).Rows.Count;
			return Count == 0 ? Result.NoDataFound : Result.Success;
		}
	}
}
