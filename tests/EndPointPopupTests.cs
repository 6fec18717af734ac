/*
 * Tests the end-point popup, whose list depends on which license families
 * LicenseFamily.MarkPurchased has flagged. The popup is reached either from the wizard's
 * associations tab or opened directly. When opened directly, a boolean argument picks one of two
 * lists, and a later PerformSearch must keep that choice.
 */
using Welririx.AssetManagement;
using Xunit;

namespace Welririx.AssetManagement.AgencyDefined.Tests
{
	public class EndPointPopupTests : HostTest
	{
		[Fact]
		public void NetworkFlagListsPurchasedNetworkTypesAndPicksThemBack()
		{
			LicenseFamily.MarkPurchased("Water");
			// After the popup is opened from the wizard's associations tab, picking 1001 fills the
			// wizard's gEndPointOf grid with that type and its description.
			Run("open CreateConfiguredAssetTypeApplet", "Rule_swpAssociations tpAssociations");
			string output = Run("OnAssetTypeEndPointPopup");
			Assert.Contains("modal window AssetEndPointPopupPage.ascx \"Asset Type End Points\"", output);
			Assert.Contains("grid gdSearch: 2 rows", output);
			Assert.Contains("AssetType.AssetType=1 |", output);
			Assert.Contains("AssetType.AssetType=1001 |", output);
			output = Run("select gdSearch AssetType=1001", "SelectRecord");
			Assert.Contains("grid gEndPointOf: 1 rows\n  gcAssetType=1001 | gcDescription=Pump Station", output);
		}

		[Fact]
		public void SimpleFlagSurvivesTheStateRoundTrip()
		{
			LicenseFamily.MarkPurchased("Water");
			Run("open AssetEndPointPopupApplet false");
			string output = Run("PerformSearch");
			Assert.Contains("grid gdSearch: 3 rows", output);
			foreach (string key in new[] { "2", "1000", "1002" }) Assert.Contains("AssetType.AssetType=" + key + " |", output);
		}

		[Fact]
		public void UnpurchasedFamiliesStayOut()
		{
			// With only Sewer marked, the true list loses 1001 and the false list is empty.
			LicenseFamily.MarkPurchased("Sewer");
			string output = Run("open AssetEndPointPopupApplet true");
			Assert.Contains("grid gdSearch: 2 rows", output);
			Assert.DoesNotContain("AssetType.AssetType=1001 ", output);
			Assert.Contains("grid gdSearch: 0 rows", Run("open AssetEndPointPopupApplet false"));
		}
	}
}
