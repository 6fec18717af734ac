// Stand-in of the Welririx platform (Welririx.Core.Attachments and the asset menu configuration), kept in the in-memory database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.Menu;
using Welririx.Core.Data;

namespace Welririx.Core.Attachments
{
	public interface IAttachment : IComponent
	{
		int AttachmentKey { get; set; }
		string AttachmentID { get; }
		string ThumbFile { get; }
		Catalog Catalog { get; }
		Result LoadByKey();
	}

	public class Attachment : IAttachment
	{
		public int AttachmentKey { get; set; }
		public string AttachmentID { get; private set; }
		public string ThumbFile { get; private set; }
		public Catalog Catalog { get; private set; }

		public Result LoadByKey()
		{
			DataRow row = Database.Rows("Attachment").FirstOrDefault(r => Converter.CastToInt(r["AttachmentKey"]) == AttachmentKey);
			if (row == null) return Result.NoDataFound;
			AttachmentID = (string)row["AttachmentID"];
			ThumbFile = (string)row["ThumbFile"];
			DataRow catalog = Database.Rows("Catalog").First(r => (string)r["Catalog"] == (string)row["Catalog"]);
			Catalog = new Catalog { URIPath = (string)catalog["URIPath"], ThumbnailPath = (string)catalog["ThumbnailPath"] };
			return Result.Success;
		}
	}

	public class Catalog
	{
		public string URIPath { get; set; }
		public string ThumbnailPath { get; set; }
	}
}

namespace Welririx.AssetManagement
{
	public static class AssetMenuConfigService
	{
		public static SectionConfigElement GetAssetsSection()
		{
			SectionConfigElement section = new SectionConfigElement();
			foreach (DataRow row in Database.Rows("MenuItem"))
			{
				string choicePage = (string)row["ChoicePage"];
				section.Items.Add(new ItemConfigElement { DisplayText = (string)row["DisplayText"], AccessId = Converter.CastToInt(row["AccessId"]), ChoicePageMenu = choicePage.Length == 0 ? null : choicePage });
			}
			return section;
		}

		public static Dictionary<string, string> GetAssetTypeGroupings(string assetTypeDescription)
		{
			return Links(null, assetTypeDescription).Select(r => (string)r["Menu"]).Distinct().ToDictionary(m => m, m => m);
		}

		public static Result AddAssetTypeToMenuConfig(IAssetType assetType, string menu, string userName)
		{
			if (!Links(menu, assetType.Description).Any()) Database.Insert("MenuAssetType", menu, assetType.Description, userName);
			return Result.Success;
		}

		public static void DeleteAssetType(string menu, string assetTypeDescription)
		{
			Database.Delete(Links(menu, assetTypeDescription));
		}

		private static IEnumerable<DataRow> Links(string menu, string assetTypeDescription)
		{
			return Database.Rows("MenuAssetType").Where(r => (menu == null || (string)r["Menu"] == menu) && string.Equals((string)r["AssetType"], assetTypeDescription, StringComparison.OrdinalIgnoreCase));
		}
	}
}
