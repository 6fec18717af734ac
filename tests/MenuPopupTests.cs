/*
 * Tests the menu item popup, both on its own and from the wizard's menu tab. The popup lists only
 * some menu items: this data leaves out Sewer Assets and Reports. It narrows the list by a name
 * pattern that uses % as a wildcard.
 */
using Xunit;

namespace Welririx.AssetManagement.AgencyDefined.Tests
{
	public class MenuPopupTests : HostTest
	{
		[Fact]
		public void OpenListsOnlyReachableChoicePageItems()
		{
			string output = Run("open AssetMenuItemPopupApplet");
			Assert.Contains("modal window ChoicePagePopupPage.aspx \"Asset Type Menu\"", output);
			Assert.Contains("grid gMenu: 2 rows", output);
			Assert.Contains("gcItem=Water Assets |", output);
			Assert.Contains("gcItem=Storm Water Assets |", output);
			Assert.DoesNotContain("Sewer Assets", output);
			Assert.DoesNotContain("Reports", output);
		}

		[Theory]
		[InlineData("%ater As%", 2)]
		[InlineData("water%", 1)]
		[InlineData("Pipes", 0)]
		[InlineData("", 2)]
		public void SearchNarrowsTheListByThePercentWildcard(string name, int rows)
		{
			Run("open AssetMenuItemPopupApplet");
			Assert.Contains("grid gMenu: " + rows + " rows", Run("set ebName \"" + name + "\"", "OnSearchMenu"));
		}

		[Fact]
		public void PickedItemReachesTheWizardMenus()
		{
			// The picked item closes the popup with its text and becomes the wizard's only gMenu
			// row.
			Run("open CreateConfiguredAssetTypeApplet", "Rule_swpMenu tpMenu", "OnAddToMenu");
			string output = Run("select gMenu Item=\"Storm Water Assets\"", "OnSelectMenu");
			Assert.Contains("applet closed AssetMenuItemPopupApplet: Storm Water Assets", output);
			Assert.Contains("grid gMenu: 1 rows\n  gcItem=Storm Water Assets", output);
		}
	}
}
