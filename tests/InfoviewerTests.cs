/*
 * Tests the configured asset type infoviewer, mostly on stored type 1000, which the data names
 * Hydrant. Open loads a type by key. Links reads one column of a link table for the rows whose
 * other column equals a key. Attribute, icon, name and detail-page edits reach the database only
 * through DefaultUpdateRule. Relationships, end points and menus are written as soon as a popup
 * returns or a row is deleted.
 */
using Xunit;

namespace Welririx.AssetManagement.AgencyDefined.Tests
{
	public class InfoviewerTests : HostTest
	{
		private string Open(string key = "1000")
		{
			return Run("open ConfiguredAssetTypeInfoviewerApplet " + key);
		}

		/// <summary>
		/// Returns the values in other where column equals key; for example, Links("Relationship",
		/// "Child", "1000", "Parent") lists the parents of 1000.
		/// </summary>
		private static string[] Links(string table, string column, string key, string other)
		{
			return Column(table, other, r => (string)r[column] == key);
		}

		[Fact]
		public void OpenFillsTheStoredType()
		{
			string output = Open();
			Assert.Contains("window ConfiguredAssetTypeInfoviewer.aspx 900x736", output);
			// In the data, 1000 has parent 1001, end point 1001, MAKE available, COLR selected and
			// three unit types.
			Assert.Contains("grid gParentOfAssetType: 1 rows\n  gcAssetType=1001 |", output);
			Assert.Contains("grid gEndPointOf: 1 rows\n  gcAssetType=1001 |", output);
			Assert.Contains("grid gAvailableAttributes: 1 rows\n  gcAvailableCode=MAKE", output);
			Assert.Contains("grid gSelectedAttributes: 1 rows\n  gcSelectedCode=COLR", output);
			Assert.Contains("grid gUnitType: 3 rows", output);
			Assert.Contains("value ebName = Hydrant", output);
			Assert.Contains("value ebClass = SimpleAsset", output);
			Assert.Contains("grid gMenu: 1 rows\n  gcItem=Water Assets", Run("Rule_swpMenu tpMenu"));
		}

		[Fact]
		public void ParentTypeIsSelectedInTheDropDown()
		{
			Open("1005");
			// Opening 1005 raises the name-mismatch repair prompt, so YES is answered before the
			// parent is changed and saved.
			Run("answer YES", "set ddbParentType 1001", "DefaultUpdateRule");
			Assert.Contains("dropdown ddbParentType select 1001", Open("1005"));
		}

		[Fact]
		public void NextAndPreviousLoadAnotherType()
		{
			Open();
			// Loading 1001 shows 1000 as its child, the mirror of 1000's parent 1001.
			string output = Run("InfoNextButtonClicked 1001 false");
			Assert.Contains("value ebName = Pump Station", output);
			Assert.Contains("grid gChildOfAssetType: 1 rows\n  gcAssetType=1000 |", output);
			Assert.Contains("value ebName = Hydrant", Run("InfoPreviousButtonClicked 1000 false"));
		}

		[Fact]
		public void AttributeChangesAreStoredOnSave()
		{
			Open();
			// Attribute moves reach AssetTypeAttribute only on DefaultUpdateRule, with MAKE stored
			// after COLR.
			Run("select gAvailableAttributes gcAvailableCode=MAKE", "RuleAddToSelectedAttributes", "DefaultUpdateRule");
			Assert.Equal(new[] { "COLR", "MAKE" }, Links("AssetTypeAttribute", "AssetType", "1000", "Attribute"));
			Run("RuleClearSelectedAttributes", "DefaultUpdateRule");
			Assert.Empty(Links("AssetTypeAttribute", "AssetType", "1000", "Attribute"));
		}

		[Fact]
		public void ChildrenAndParentsAreStoredAtOnce()
		{
			Open();
			// Each popup return writes its Relationship row at once, with no save; the new parent
			// 1 follows the existing parent 1001.
			Run("OnChildAssetTypePopup", "return AssetType=2", "OnParentAssetTypePopup", "return AssetType=1");
			Assert.Equal(new[] { "2" }, Links("Relationship", "Parent", "1000", "Child"));
			Assert.Equal(new[] { "1001", "1" }, Links("Relationship", "Child", "1000", "Parent"));
			Run("delete gChildOfAssetType 2", "OnRemoveAssetTypeFromChildList", "delete gParentOfAssetType 1001", "OnRemoveAssetTypeFromParentList");
			Assert.Empty(Links("Relationship", "Parent", "1000", "Child"));
			// Reopening 1001 shows no children, so removing the parent link also removed it as
			// seen from 1001.
			Assert.Contains("grid gChildOfAssetType: 0 rows", Open("1001"));
		}

		[Fact]
		public void EndPointsAreStoredAtOnce()
		{
			LicenseFamily.MarkPurchased("Water");
			Open();
			Run("OnAssetTypeEndPointPopup", "select gdSearch AssetType=1", "SelectRecord");
			// Picking 1 adds a second network to 1000's EndPoint rows, after 1001.
			Assert.Equal(new[] { "1001", "1" }, Links("EndPoint", "EndPoint", "1000", "Network"));
			Run("delete gEndPointOf 1001", "OnRemoveAssetTypeFromEndPoint");
			Assert.Equal(new[] { "1" }, Links("EndPoint", "EndPoint", "1000", "Network"));
			Open("1001");
			// From the network side the rows are keyed by the Network column, so adding 2 to 1001
			// is read back through Network.
			Run("OnNetworkAssetTypeEndPointPopup", "select gdSearch AssetType=2", "SelectRecord");
			Assert.Equal(new[] { "2" }, Links("EndPoint", "Network", "1001", "EndPoint"));
			Run("delete gNetworkEndPoints 2", "OnRemoveAssetTypeFromNetworkEndPoint");
			Assert.Empty(Links("EndPoint", "Network", "1001", "EndPoint"));
		}

		[Fact]
		public void MenusAreStoredAtOnce()
		{
			Open();
			// Picks "Storm Water Assets" from the menu popup, then creates "Hydrants";
			// MenuAssetType rows are keyed by the type name Hydrant, not by 1000.
			Run("Rule_swpMenu tpMenu", "OnAddToMenu", "select gMenu Item=\"Storm Water Assets\"", "OnSelectMenu", "RuleCreateNewMenuItem", "return Hydrants");
			Assert.Equal(new[] { "Water Assets", "Storm Water Assets", "Hydrants" }, Links("MenuAssetType", "AssetType", "Hydrant", "Menu"));
			Assert.Contains("grid gMenu: 2 rows", Run("delete gMenu \"Water Assets\"", "OnDeleteFromMenu"));
			Assert.Equal(new[] { "Storm Water Assets", "Hydrants" }, Links("MenuAssetType", "AssetType", "Hydrant", "Menu"));
		}

		[Fact]
		public void IconIsShownAndStoredOnSave()
		{
			Open();
			// Attachment 6 is shown as its catalog path; a typed path then replaces it and is
			// stored in AssetConfig.TreeIcon on save.
			Assert.Contains("value ebIcon = /thumbs/valve.png", Run("OnIconPopup", "return 6", "RefreshIcon"));
			Run("set ebIcon /typed.png", "OnIconChanged", "DefaultUpdateRule");
			Assert.Equal(new[] { "/typed.png" }, Links("AssetConfig", "AssetType", "1000", "TreeIcon"));
		}

		[Fact]
		public void UnitTypeIsAddedAndEdited()
		{
			Open();
			Assert.Contains("grid gUnitType: 4 rows", Run("add gUnitType gcUnitType=DAY gcUnitOfWork=REPL gcUnitEffective=2024-01-01 gcUnitExpire=", "OnAddUnitType"));
			// gcOriginalUnitType names the row being edited, so the same code DAY can change its
			// unit of work to INSP; a blank effective date is accepted.
			Run("update gUnitType gcUnitType=DAY gcUnitOfWork=INSP gcUnitEffective= gcUnitExpire=2030-01-01 gcOriginalUnitType=DAY", "OnEditUnitType");
			Assert.Equal(new[] { "INSP" }, Column("AssetTypeUnitType", "UnitOfWork.Code", r => (string)r["UnitType.Code"] == "DAY"));
		}

		[Theory]
		[InlineData("EA", "", "gcUnitType: The unit type is already used by this asset type.")]
		[InlineData("XX", "", "gcUnitType: The unit type does not exist.")]
		[InlineData("DAY", "ZZ", "gcUnitOfWork: The unit of work does not exist.")]
		public void UnitTypeRefusalsComeBackOnTheCell(string code, string unitOfWork, string message)
		{
			Open();
			// A blank unit of work passes on its own; each error names the cell it belongs to, and
			// the count of 3 shows nothing was added.
			string output = Run("add gUnitType gcUnitType=" + code + " gcUnitOfWork=" + unitOfWork + " gcUnitEffective= gcUnitExpire=", "OnAddUnitType");
			Assert.Contains("validation gUnitType!" + message, output);
			Assert.Equal(3, Links("AssetTypeUnitType", "AssetType", "1000", "UnitType.Code").Length);
		}

		[Theory]
		[InlineData(1, "Struct.Page")]
		[InlineData(3, "Struct.Page")]
		[InlineData(4, "")]
		public void DetailPageStatusSetsOrClearsTheClass(int status, string detail)
		{
			Open();
			// Two detail-page round trips are run, and the second return decides: statuses 1 and 3
			// store Struct.Page, while 4 clears DetailPageClass to an empty string.
			Run("OnOpenStructuralDetailPage", "return Old.Page 1", "OnOpenStructuralDetailPage", "return Struct.Page " + status, "DefaultUpdateRule");
			Assert.Equal(new[] { detail }, Column("AssetType", "DetailPageClass", r => (string)r["COMPTYPE"] == "1000"));
		}

		[Fact]
		public void SaveKeepsItsOwnNameAndRefusesAnothers()
		{
			Open();
			Assert.Contains("record updated", Run("DefaultUpdateRule"));
			// The name check ignores case, so "pump station" clashes with 1001's Pump Station,
			// while saving with the type's own name passes.
			Assert.Contains("validation ebName: An asset type with this name already exists.", Run("set ebName \"pump station\"", "DefaultUpdateRule"));
			Assert.Equal(new[] { "Hydrant" }, Column("AssetType", "COMPDESC", r => (string)r["COMPTYPE"] == "1000"));
		}

		[Fact]
		public void SaveMakesTheMissingAccessGroup()
		{
			Open();
			// A renamed type gains the access group path "Asset Management/Configured Assets/Fire
			// Hydrant".
			Assert.Contains("record updated", Run("set ebName \"Fire Hydrant\"", "DefaultUpdateRule"));
			Assert.Contains("Asset Management/Configured Assets/Fire Hydrant", Column("AccessGroup", "Path", r => true));
			// Output starts with the echoed command followed directly by the window, so reopening
			// raises no repair prompt.
			Assert.StartsWith("> open ConfiguredAssetTypeInfoviewerApplet 1000\nwindow", Open());
		}
	}
}
