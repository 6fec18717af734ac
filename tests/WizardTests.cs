/*
 * Tests the create wizard. The constructor opens the wizard before every test, so each test starts
 * from a new unsaved type. Tabs are entered through the Rule_swp commands. "show" prints the
 * wizard's state. Unlike the infoviewer, the wizard writes nothing until OnSaveAssetType, which
 * stores the type and all its parts at once.
 */
using System.Linq;
using Xunit;

namespace Welririx.AssetManagement.AgencyDefined.Tests
{
	public class WizardTests : HostTest
	{
		public WizardTests()
		{
			Run("open CreateConfiguredAssetTypeApplet");
		}

		[Fact]
		public void OpenShowsTheAttributesOfTheChosenClass()
		{
			string output = Run("Rule_swpAttributes tpAttributes");
			Assert.Contains("tab CreateConfiguredAssetType_Attributes.ascx TPViewer/tpAttributes", output);
			// The class chosen on open offers COLR and MAKE.
			Assert.Contains("grid gAvailableAttributes: 2 rows\n  gcAvailableCode=COLR\n  gcAvailableCode=MAKE", output);
		}

		[Fact]
		public void ClassChangeRebuildsAttributesAndParentTypes()
		{
			string output = Run("Rule_swpAttributes tpAttributes", "set ddbClass Network", "OnAssetTypeClassChange");
			// Switching to Network swaps the attributes to DIAM and MATL and rebuilds the parent
			// drop-down, which leaves out 1000, the Simple type.
			Assert.Contains("grid gAvailableAttributes: 2 rows\n  gcAvailableCode=DIAM\n  gcAvailableCode=MATL", output);
			Assert.Contains("dropdown ddbParentType add 1 Water Main\ndropdown ddbParentType add 1001 Pump Station\ndropdown ddbParentType add 1005", output);
			Assert.DoesNotContain("add 1000", output);
		}

		[Fact]
		public void EndPointsAreClearedWhenTheClassIsNoLongerSimple()
		{
			LicenseFamily.MarkPurchased("Water");
			Run("Rule_swpAssociations tpAssociations", "OnAssetTypeEndPointPopup");
			Assert.Contains("grid gEndPointOf: 1 rows", Run("select gdSearch AssetType=1001", "SelectRecord"));
			Run("set ddbClass Network", "OnAssetTypeClassChange");
			// The end point picked earlier is dropped from the wizard state once the class leaves
			// Simple.
			Assert.Contains("EndPointList: []", Run("show"));
		}

		[Fact]
		public void AttributesMoveBetweenTheListsAndClear()
		{
			Run("Rule_swpAttributes tpAttributes");
			// The attribute moves from one grid to the other, and back on removal, so
			// gAvailableAttributes again lists two rows.
			Assert.Contains("grid gSelectedAttributes: 1 rows\n  gcSelectedCode=COLR", Run("select gAvailableAttributes gcAvailableCode=COLR", "RuleAddToSelectedAttributes"));
			Assert.Contains("grid gAvailableAttributes: 2 rows", Run("select gSelectedAttributes gcSelectedCode=COLR", "RuleRemoveFromSelectedAttributes"));
			Run("select gAvailableAttributes gcAvailableCode=MAKE", "RuleAddToSelectedAttributes");
			Assert.Contains("grid gSelectedAttributes: 0 rows", Run("RuleClearSelectedAttributes"));
		}

		[Fact]
		public void NewMenuItemJoinsAndLeavesTheMenus()
		{
			Run("Rule_swpMenu tpMenu", "RuleCreateNewMenuItem");
			// "return Pipes" answers the new-item prompt, and the item joins gMenu at once.
			Assert.Contains("grid gMenu: 1 rows\n  gcItem=Pipes", Run("return Pipes"));
			Assert.Contains("grid gMenu: 0 rows", Run("delete gMenu Pipes", "OnDeleteFromMenu"));
		}

		[Theory]
		[InlineData(5, "/catalog/icons/pump.png")]
		[InlineData(6, "/thumbs/valve.png")]
		public void CatalogIconBecomesTheTreeIcon(int attachment, string icon)
		{
			Run("OnIconPopup");
			// Attachment 5 yields a catalog path and 6 a thumbs path; a typed path then replaces
			// either after OnIconChanged.
			Assert.Contains("value ebIcon = " + icon, Run("return " + attachment));
			Assert.Contains("icon=/typed.png ", Run("set ebIcon /typed.png", "OnIconChanged", "show"));
		}

		[Fact]
		public void ChildrenAndParentsComeBackFromThePlatformPopupAndGo()
		{
			Run("Rule_swpAssociations tpAssociations", "OnChildAssetTypePopup");
			Assert.Contains("grid gChildOfAssetType: 1 rows\n  gcAssetType=1000 |", Run("return AssetType=1000"));
			Assert.Contains("grid gChildOfAssetType: 0 rows", Run("delete gChildOfAssetType 1000", "OnRemoveAssetTypeFromChildList"));
			Run("OnParentAssetTypePopup");
			// One return may carry several AssetType pairs, adding two parents at once.
			Assert.Contains("grid gParentOfAssetType: 2 rows", Run("return AssetType=2 AssetType=1002"));
			Assert.Contains("grid gParentOfAssetType: 1 rows", Run("delete gParentOfAssetType 2", "OnRemoveAssetTypeFromParentList"));
		}

		[Fact]
		public void NetworkEndPointsComeBackFromTheEndPointPopupAndGo()
		{
			LicenseFamily.MarkPurchased("Water");
			// Network end points are offered only after the class is switched to Network.
			Run("set ddbClass Network", "OnAssetTypeClassChange", "OnNetworkAssetTypeEndPointPopup");
			Assert.Contains("grid gNetworkEndPoints: 1 rows\n  gcAssetType=2 |", Run("select gdSearch AssetType=2", "SelectRecord"));
			Assert.Contains("grid gNetworkEndPoints: 0 rows", Run("delete gNetworkEndPoints 2", "OnRemoveAssetTypeFromNetworkEndPoint"));
		}

		[Theory]
		[InlineData(1, "Struct.Page")]
		[InlineData(3, "Struct.Page")]
		[InlineData(4, "")]
		public void DetailPageStatusSetsOrClearsTheClass(int status, string detail)
		{
			// As in the infoviewer, the second return's status decides; here the result is only in
			// the wizard state.
			Run("OnOpenStructuralDetailPage", "return Old.Page 1", "OnOpenStructuralDetailPage");
			Run("return Struct.Page " + status);
			Assert.Contains("detail=" + detail + " ", Run("show"));
		}

		[Fact]
		public void SaveStoresTheTypeWithAllItsParts()
		{
			Run("set ddbClass Network", "OnAssetTypeClassChange", "set ddbParentType 1001", "set ebName \"Gravity Main\"");
			Run("Rule_swpAttributes tpAttributes", "select gAvailableAttributes gcAvailableCode=DIAM", "RuleAddToSelectedAttributes");
			Run("OnChildAssetTypePopup", "return AssetType=1000", "OnParentAssetTypePopup", "return AssetType=1");
			Run("Rule_swpMenu tpMenu", "RuleCreateNewMenuItem", "return Pipes");
			Assert.Contains("view CreateConfiguredAssetType_finished.aspx", Run("OnSaveAssetType"));
			// The type is saved under key 1006, and the Network choice is stored as Class
			// FixedNode.
			Assert.Equal(new[] { "FixedNode" }, Column("AssetType", "Class", r => (string)r["COMPDESC"] == "Gravity Main" && (string)r["COMPTYPE"] == "1006"));
			Assert.Equal(new[] { "1001" }, Column("AssetConfig", "ParentType", r => (string)r["Name"] == "Gravity Main"));
			Assert.Equal(new[] { "DIAM" }, Column("AssetTypeAttribute", "Attribute", r => (string)r["AssetType"] == "1006"));
			Assert.Equal(new[] { "1000" }, Column("Relationship", "Child", r => (string)r["Parent"] == "1006"));
			Assert.Equal(new[] { "1" }, Column("Relationship", "Parent", r => (string)r["Child"] == "1006"));
			// Menu links are keyed by the new type's name, not its key, and an access group is
			// created for it.
			Assert.Equal(new[] { "Pipes" }, Column("MenuAssetType", "Menu", r => (string)r["AssetType"] == "Gravity Main"));
			Assert.Contains("Asset Management/Configured Assets/Gravity Main", Column("AccessGroup", "Path", r => true));
		}

		[Fact]
		public void SaveRefusesANameAlreadyUsed()
		{
			// The name check ignores case, so "hydrant" is refused and the table keeps its seven
			// rows.
			Assert.Contains("validation ebName: An asset type with this name already exists.", Run("set ebName hydrant", "OnSaveAssetType"));
			Assert.Equal(7, Column("AssetType", "COMPTYPE", r => true).Length);
		}

		[Fact]
		public void InfoviewerOpensOnTheSavedType()
		{
			Run("set ebName Culvert", "OnSaveAssetType");
			// The infoviewer opens on the type just saved, Culvert.
			string output = Run("OnOpenInfoviewer");
			Assert.Contains("window ConfiguredAssetTypeInfoviewer.aspx", output);
			Assert.Contains("value ebName = Culvert", output);
		}
	}
}
