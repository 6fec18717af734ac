/*
 * Tests the repair prompt that opening the infoviewer raises. It is raised when a type's
 * configuration is absent (1003) or its stored name differs (1005). YES runs
 * RepairConfiguredAssetApplet and then shows the infoviewer. NO closes both applets.
 */
using Xunit;

namespace Welririx.AssetManagement.AgencyDefined.Tests
{
	public class RepairPromptTests : HostTest
	{
		[Fact]
		public void MissingConfigurationIsCreatedOnYes()
		{
			Assert.Contains("do not exist", Run("open ConfiguredAssetTypeInfoviewerApplet 1003"));
			string output = Run("answer YES");
			Assert.Contains("applet closed RepairConfiguredAssetApplet: True", output);
			Assert.Contains("window ConfiguredAssetTypeInfoviewer.aspx", output);
			// Once repaired, reopening 1003 shows the window directly, with no prompt.
			Assert.StartsWith("> open ConfiguredAssetTypeInfoviewerApplet 1003\nwindow", Run("open ConfiguredAssetTypeInfoviewerApplet 1003"));
		}

		[Fact]
		public void MismatchedNameIsRenamedOnYes()
		{
			Assert.Contains("do not match", Run("open ConfiguredAssetTypeInfoviewerApplet 1005"));
			Assert.Contains("value ebName = Lift Station", Run("answer YES"));
			// The rename writes the type's name, Lift Station, into AssetConfig.Name.
			Assert.Equal(new[] { "Lift Station" }, Column("AssetConfig", "Name", r => (string)r["AssetType"] == "1005"));
		}

		[Fact]
		public void NoClosesTheInfoviewer()
		{
			Run("open ConfiguredAssetTypeInfoviewerApplet 1003");
			string output = Run("answer NO");
			Assert.Contains("applet closed RepairConfiguredAssetApplet: False", output);
			Assert.Contains("applet closed ConfiguredAssetTypeInfoviewerApplet", output);
			Assert.DoesNotContain("window", output);
		}
	}
}
