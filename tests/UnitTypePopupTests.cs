/*
 * Tests the unit-type popup for asset type 1000, starting from EA. Each unit-type row carries a
 * unit of work as well as its dates. The popup's grid is sGrid and the edited row is named by
 * HiddenCode. Row builds the prefixed field list for the add and update commands. Codes reads back
 * the stored unit-type codes in table order.
 */
using Xunit;

namespace Welririx.AssetManagement.AgencyDefined.Tests
{
	public class UnitTypePopupTests : HostTest
	{
		private const string Prefix = "AssetTypeUnitType.";

		/// <summary>
		/// Builds four Prefix-named pairs; for example, Row("DAY", "REPL", "", "") leaves both
		/// dates blank.
		/// </summary>
		private static string Row(string code, string unitOfWork, string effective = "2024-01-01", string expire = "2030-01-01")
		{
			return Prefix + "UnitType.Code=" + code + " " + Prefix + "UnitOfWork.Code=" + unitOfWork + " " + Prefix + "EffectiveDate=" + effective + " " + Prefix + "ExpireDate=" + expire;
		}

		private string[] Codes()
		{
			return Column("AssetTypeUnitType", "UnitType.Code", r => (string)r["AssetType"] == "1000");
		}

		[Fact]
		public void OpenListsOnlyEffectiveUnitTypesUntilUnchecked()
		{
			string output = Run("open AgencyUnitTypePopupApplet 1000 EA");
			Assert.Contains("modal window AgencyUnitTypePopupPage.ascx \"Asset Type Unit Types\"", output);
			Assert.Contains("value SearchEdit_ebUnitType = EA", output);
			// With EA in the search field, one row is listed; with cbEffective off, all three of
			// 1000's rows appear, including LF and HR.
			Assert.Contains("grid sGrid: 1 rows\n  " + Prefix + "AssetType=1000 | " + Prefix + "UnitType.Code=EA |", output);
			output = Run("set cbEffective false", "PerformSearch");
			Assert.Contains("grid sGrid: 3 rows", output);
			Assert.Contains("UnitType.Code=LF |", output);
			Assert.Contains("UnitType.Code=HR |", output);
		}

		[Fact]
		public void PickReturnsTheCode()
		{
			Run("open AgencyUnitTypePopupApplet 1000 EA");
			Assert.Contains("applet closed AgencyUnitTypePopupApplet: True, EA", Run("select sGrid Code=EA", "SelectRecord"));
		}

		[Fact]
		public void AddStoresANewUnitType()
		{
			Run("open AgencyUnitTypePopupApplet 1000 EA");
			// Both blank dates are accepted, and the blank expire date is stored as an empty
			// string.
			string output = Run("add sGrid " + Row("DAY", "REPL", "", ""), "OnAddNewUnitType");
			Assert.Contains("grid sGrid: 2 rows", output);
			Assert.Equal(new[] { "REPL" }, Column("AssetTypeUnitType", "UnitOfWork.Code", r => (string)r["UnitType.Code"] == "DAY"));
			Assert.Equal(new[] { "" }, Column("AssetTypeUnitType", "ExpireDate", r => (string)r["UnitType.Code"] == "DAY"));
		}

		[Theory]
		[InlineData("XX", "", "UnitType.Code: The unit type does not exist.")]
		[InlineData("DAY", "ZZ", "UnitOfWork.Code: The unit of work does not exist.")]
		[InlineData("LF", "", "UnitType.Code: The unit type is already used by this asset type.")]
		public void AddRefusesUnknownOrUsedCodes(string code, string unitOfWork, string message)
		{
			Run("open AgencyUnitTypePopupApplet 1000 EA");
			// The message carries its own field suffix after Prefix; ("DAY", "ZZ") passes the
			// unit-type check and fails only on the unit of work.
			Assert.Contains("validation sGrid!" + Prefix + message, Run("add sGrid " + Row(code, unitOfWork), "OnAddNewUnitType"));
			Assert.Equal(3, Codes().Length);
		}

		[Fact]
		public void EditWithTheSameCodeUpdatesTheRow()
		{
			Run("open AgencyUnitTypePopupApplet 1000 EA");
			// HiddenCode is the edited row's code followed by its asset type; the same code
			// updates that row in place, setting the unit of work to REPL.
			Run("update sGrid HiddenCode=EA1000 " + Row("EA", "REPL"), "OnEditUnitType");
			Assert.Equal(new[] { "2030-01-01" }, Column("AssetTypeUnitType", "ExpireDate", r => (string)r["UnitType.Code"] == "EA" && (string)r["UnitOfWork.Code"] == "REPL"));
			Run("update sGrid HiddenCode=EA1000 " + Row("EA", "REPL", "2024-01-01", ""), "OnEditUnitType");
			Assert.Equal(new[] { "" }, Column("AssetTypeUnitType", "ExpireDate", r => (string)r["UnitType.Code"] == "EA"));
		}

		[Fact]
		public void EditWithANewCodeReplacesTheRow()
		{
			Run("open AgencyUnitTypePopupApplet 1000 EA");
			// A new code removes EA and appends DAY, so the order becomes LF, HR, DAY.
			Run("update sGrid HiddenCode=EA1000 " + Row("DAY", "INSP"), "OnEditUnitType");
			Assert.Equal(new[] { "LF", "HR", "DAY" }, Codes());
			// Renaming DAY to HR collides with an existing row, so the edit is refused and the
			// codes are unchanged.
			Assert.Contains("validation", Run("update sGrid HiddenCode=DAY1000 " + Row("HR", ""), "OnEditUnitType"));
			Assert.Equal(new[] { "LF", "HR", "DAY" }, Codes());
		}

		[Fact]
		public void DeleteRemovesTheRow()
		{
			Run("open AgencyUnitTypePopupApplet 1000 EA");
			// Deleting EA empties the grid filtered on EA and leaves LF and HR stored.
			Assert.Contains("grid sGrid: 0 rows", Run("delete sGrid EA", "OnDeleteUnitType"));
			Assert.Equal(new[] { "LF", "HR" }, Codes());
		}
	}
}
