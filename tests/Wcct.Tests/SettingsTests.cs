/*
 * Checks Settings and ConfigurationSettings. AppGet converts an app setting to the type of its
 * fallback, and returns the fallback when the setting is missing or cannot be converted.
 * ModuleCatalogXmlPath defaults to ModulesCatalog.xml in the program folder and keeps a rooted
 * path as given. Values written by one ConfigurationSettings are read back by a new one on the
 * same folder. Dispose empties the two app settings the tests change.
 */
using System;
using System.IO;

using Wcct.Infrastructure;
using Xunit;

namespace Wcct.Tests
{
    public class SettingsTests : IDisposable
    {
        public void Dispose()
        {
            AppSettings.Set("Timeout", null);
            AppSettings.Set("ModulesCatalog", null);
        }

        [Theory]
        [InlineData("45", 45)]
        [InlineData("abc", 30)]
        [InlineData(null, 30)]
        public void AppGetConvertsOrFallsBack(string value, int expected)
        {
            AppSettings.Set("Timeout", value);

            Assert.Equal(expected, Settings.AppGet("Timeout", 30));
        }

        [Fact]
        public void ModuleCatalogPathIsResolvedAgainstTheProgramFolder()
        {
            // With ModulesCatalog empty, the path falls back to the program folder.
            Assert.Equal(Path.Combine(Settings.AppFolder, "ModulesCatalog.xml"), Settings.ModuleCatalogXmlPath);

            string rooted = Path.Combine(Path.GetTempPath(), "Modules.xml");
            AppSettings.Set("ModulesCatalog", rooted);
            Assert.Equal(rooted, Settings.ModuleCatalogXmlPath);
        }

        [Fact]
        public void UserSettingsSurviveANewInstance()
        {
            // A new GUID folder keeps earlier runs' settings out of the read, and it is deleted at
            // the end.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            ConfigurationSettings settings = new ConfigurationSettings(folder);
            settings.SetValueByKey("MainWindowBounds", "1,2,300,200");
            settings.SetValueByKey("UserMainWindowState", 2);

            ConfigurationSettings restarted = new ConfigurationSettings(folder);

            Assert.Equal("1,2,300,200", restarted.GetValueByKey("MainWindowBounds", string.Empty));
            Assert.Equal(2, restarted.GetValueByKey("UserMainWindowState", 0));
            // A key that was never written returns the default passed in.
            Assert.Equal(7, restarted.GetValueByKey("Missing", 7));
            Directory.Delete(folder, true);
        }
    }
}
