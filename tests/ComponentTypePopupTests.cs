/*
 * Tests the component-type popup for asset type 1000 by driving it with text commands. Each test
 * opens the popup with NOZ as the starting code. It then runs pick, add, edit or delete commands
 * and checks two things: the rendered output and the AssetTypeComponentType table. Row builds the
 * prefixed field list that the add and update commands take. Codes reads back the stored codes, so
 * the tests can compare table order after each change.
 */
using Xunit;

namespace Welririx.AssetManagement.AgencyDefined.Tests
{
	public class ComponentTypePopupTests : HostTest
	{
		private const string Prefix = "AssetTypeComponentType.";

		/// <summary>
		/// Builds space-separated Prefix-named field=value pairs; for example, Row("SEAT", "")
		/// gives "...ComponentType.Code=SEAT ...EffectiveDate=2024-01-01 ...ExpireDate=", which
		/// leaves the expire date blank.
		/// </summary>
		private static string Row(string code, string expire = "2030-01-01")
		{
			return Prefix + "ComponentType.Code=" + code + " " + Prefix + "EffectiveDate=2024-01-01 " + Prefix + "ExpireDate=" + expire;
		}

		private string[] Codes()
		{
			// Codes come back in table row order, which the Equal assertions below depend on.
			return Column("AssetTypeComponentType", "ComponentType.Code", r => (string)r["AssetType"] == "1000");
		}

		[Fact]
		public void OpenListsOnlyEffectiveComponentTypesUntilUnchecked()
		{
			string output = Run("open AgencyComponentTypePopupApplet 1000 NOZ");
			Assert.Contains("modal window AgencyComponentTypePopupPage.ascx \"Asset Type Component Types\"", output);
			Assert.Contains("value SearchEdit_ebComponentType = NOZ", output);
			// With the search field holding NOZ, only one row is listed; turning cbEffective off
			// and searching again lists three.
			Assert.Contains("grid gdSearch: 1 rows\n  " + Prefix + "AssetType=1000 | " + Prefix + "ComponentType.Code=NOZ |", output);
			Assert.Contains("grid gdSearch: 3 rows", Run("set cbEffective false", "PerformSearch"));
		}

		[Fact]
		public void PickReturnsTheCode()
		{
			Run("open AgencyComponentTypePopupApplet 1000 NOZ");
			Assert.Contains("applet closed AgencyComponentTypePopupApplet: True, NOZ", Run("select gdSearch ItemCode=NOZ", "SelectRecord"));
		}

		[Fact]
		public void AddStoresANewComponentType()
		{
			Run("open AgencyComponentTypePopupApplet 1000 NOZ");
			Assert.Contains("grid gdSearch: 2 rows", Run("add gdSearch " + Row("SEAT", ""), "OnAddComponentType"));
			// SEAT is appended after the three existing codes, and its blank expire date is stored
			// as an empty string.
			Assert.Equal(new[] { "NOZ", "CAP", "BOLT", "SEAT" }, Codes());
			Assert.Equal(new[] { "" }, Column("AssetTypeComponentType", "ExpireDate", r => (string)r["ComponentType.Code"] == "SEAT"));
		}

		[Theory]
		[InlineData("XX", "The component type does not exist.")]
		[InlineData("CAP", "The component type is already used by this asset type.")]
		public void AddRefusesUnknownOrUsedCodes(string code, string message)
		{
			Run("open AgencyComponentTypePopupApplet 1000 NOZ");
			// A refusal is reported on the code cell as "validation gdSearch!<field>: message",
			// and the unchanged count of 3 shows nothing was written.
			Assert.Contains("validation gdSearch!" + Prefix + "ComponentType.Code: " + message, Run("add gdSearch " + Row(code), "OnAddComponentType"));
			Assert.Equal(3, Codes().Length);
		}

		[Fact]
		public void EditWithTheSameCodeUpdatesTheDates()
		{
			Run("open AgencyComponentTypePopupApplet 1000 NOZ");
			// OriginalCode carries the edited row's code followed by its asset type, here NOZ and
			// 1000.
			Run("update gdSearch OriginalCode=NOZ1000 " + Row("NOZ", "2031-05-05"), "OnEditComponentType");
			Assert.Equal(new[] { "2031-05-05" }, Column("AssetTypeComponentType", "ExpireDate", r => (string)r["ComponentType.Code"] == "NOZ"));
			Run("update gdSearch OriginalCode=NOZ1000 " + Row("NOZ", ""), "OnEditComponentType");
			Assert.Equal(new[] { "" }, Column("AssetTypeComponentType", "ExpireDate", r => (string)r["ComponentType.Code"] == "NOZ"));
		}

		[Fact]
		public void EditWithANewCodeReplacesTheRow()
		{
			Run("open AgencyComponentTypePopupApplet 1000 NOZ");
			// A changed code removes the NOZ row and appends SEAT, so the order becomes CAP, BOLT,
			// SEAT.
			Run("update gdSearch OriginalCode=NOZ1000 " + Row("SEAT"), "OnEditComponentType");
			Assert.Equal(new[] { "CAP", "BOLT", "SEAT" }, Codes());
			// Renaming SEAT to CAP collides with an existing code, so the edit is refused and the
			// table stays as it was.
			Assert.Contains("validation", Run("update gdSearch OriginalCode=SEAT1000 " + Row("CAP"), "OnEditComponentType"));
			Assert.Equal(new[] { "CAP", "BOLT", "SEAT" }, Codes());
		}

		[Fact]
		public void DeleteRemovesTheRow()
		{
			Run("open AgencyComponentTypePopupApplet 1000 NOZ");
			Assert.Contains("grid gdSearch: 0 rows", Run("delete gdSearch NOZ", "OnDeleteComponentType"));
			Assert.Equal(new[] { "CAP", "BOLT" }, Codes());
		}
	}
}
