/*
 * Tests the lookup applet for configured asset types. Search opens the applet, sets the class and
 * status drop-downs, and runs the search. Tests then select a row and run expire, activate or
 * delete, answering the confirmation with YES or NO. Results are checked in the AssetType table.
 */
using Xunit;

namespace Welririx.AssetManagement.AgencyDefined.Tests
{
	public class LookupTests : HostTest
	{
		private string Search(string assetClass, string status)
		{
			return Run("open LookupConfiguredAssetTypeApplet", "set ddbClass " + assetClass, "set ddbStatus " + status, "PerformSearch");
		}

		[Fact]
		public void SearchListsActiveConfiguredTypesFrom1000()
		{
			string output = Search("ALL", "ACTIVE");
			Assert.Contains("grid gdSearch: 4 rows", output);
			// The ACTIVE list holds four keys from 1000 up; 1002 is left out because it is
			// expired.
			foreach (string key in new[] { "1000", "1001", "1003", "1005" }) Assert.Contains("COMPTYPE=" + key + " ", output);
		}

		[Theory]
		[InlineData("SIMPLE", "ACTIVE", "1000")]
		[InlineData("NETWORK", "ACTIVE", "1001")]
		[InlineData("SEGMENT", "ACTIVE", "1003")]
		[InlineData("ALL", "EXPIRED", "1002")]
		public void ClassAndStatusFiltersNarrowTheSearch(string assetClass, string status, string key)
		{
			string output = Search(assetClass, status);
			Assert.Contains("COMPTYPE=" + key + " ", output);
			// NETWORK yields two rows, and each other filter yields exactly one.
			Assert.Contains(assetClass == "NETWORK" ? "2 rows" : "1 rows", output);
		}

		[Fact]
		public void ExpireCountsLiveAssetsAndExpiresOnYes()
		{
			Search("ALL", "ACTIVE");
			string output = Run("select gdSearch AssetType=1000", "OnExpireSelected");
			// Expire first counts the selected type's unexpired assets and asks for confirmation;
			// YES writes a non-empty ExpireDate and refreshes the list without 1000.
			Assert.Contains("message box: 2 assets of the selected asset types are not expired.", output);
			output = Run("answer YES");
			Assert.DoesNotContain("COMPTYPE=1000 ", output);
			Assert.NotEqual("", Column("AssetType", "ExpireDate", r => (string)r["COMPTYPE"] == "1000")[0]);
		}

		[Fact]
		public void ExpireAnsweredNoChangesNothing()
		{
			Search("SIMPLE", "ACTIVE");
			Run("select gdSearch AssetType=1000", "OnExpireSelected", "answer NO");
			Assert.Equal("", Column("AssetType", "ExpireDate", r => (string)r["COMPTYPE"] == "1000")[0]);
		}

		[Fact]
		public void ExpireRefusesATypeAlreadyExpired()
		{
			Search("ALL", "EXPIRED");
			string output = Run("select gdSearch AssetType=1002", "OnExpireSelected");
			// An already expired type gets an OK-only box, with no YES or NO choice offered.
			Assert.Contains("message box: The asset type Old Meter is already expired. [OK]", output);
			Assert.DoesNotContain("YES NO", output);
		}

		[Fact]
		public void ActivateRestoresExpiredAndRefusesLiveTypes()
		{
			Search("ALL", "EXPIRED");
			Run("select gdSearch AssetType=1002", "OnActivateSelected");
			Assert.Equal("", Column("AssetType", "ExpireDate", r => (string)r["COMPTYPE"] == "1002")[0]);
			Search("SIMPLE", "ACTIVE");
			// Activate clears ExpireDate back to an empty string; on a live type it reports that
			// the type is not expired.
			Assert.Contains("The asset type Hydrant is not expired.", Run("select gdSearch AssetType=1000", "OnActivateSelected"));
		}

		[Fact]
		public void DeleteAnsweredYesDeletesTheType()
		{
			Search("SEGMENT", "ACTIVE");
			Assert.Contains("Do you want to delete the asset type Pipe Segment?", Run("select gdSearch AssetType=1003", "OnDeleteSelected"));
			Assert.Contains("grid gdSearch: 0 rows", Run("answer YES"));
			Assert.Empty(Column("AssetType", "COMPTYPE", r => (string)r["COMPTYPE"] == "1003"));
		}

		[Fact]
		public void DeleteIsRefusedWhileAssetsUseTheType()
		{
			Search("SIMPLE", "ACTIVE");
			// Even after YES, 1000 is kept because assets still use it.
			string output = Run("select gdSearch AssetType=1000", "OnDeleteSelected", "answer YES");
			Assert.Contains("The asset type cannot be deleted while assets use it.", output);
			Assert.Single(Column("AssetType", "COMPTYPE", r => (string)r["COMPTYPE"] == "1000"));
		}
	}
}
