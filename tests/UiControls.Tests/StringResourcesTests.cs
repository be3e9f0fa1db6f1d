using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using Intel.Alrovel.UiControls.Lang;
using Xunit;

namespace UiControls.Tests
{
    // The resource classes touch no WPF type, so they load under Mono; the rest of 014 does not run here.
    public class StringResourcesTests
    {
        [Theory]
        [InlineData(typeof(StringResources))]
        [InlineData(typeof(HubManifestStringResources))]
        [InlineData(typeof(ModuleManifestStringResources))]
        public void EveryStringPropertyHasATextInTheEmbeddedResx(Type resources)
        {
            var properties = resources.GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string)).ToList();
            Assert.NotEmpty(properties);
            var missing = properties.Where(p => string.IsNullOrEmpty((string)p.GetValue(null))).Select(p => p.Name);
            Assert.Empty(missing);
        }

        [Fact]
        public void KeysReadByNameAndTheirPlaceholdersResolve()
        {
            // Settings, PrivacyStatementPopUp and 016's FileManager read these through their own ResourceManager.
            var rm = new ResourceManager("Intel.Alrovel.UiControls.Lang.StringResources", typeof(StringResources).Assembly);
            var culture = CultureInfo.CurrentCulture;
            Assert.StartsWith("https://", rm.GetString("U4_PrivacyStatement_Url", culture));
            Assert.StartsWith("https://", rm.GetString("U4_Settings_PrivacyFAQsURL", culture));
            // PrivacyStatementPopUp puts the link where "{0}" stands; FileManager formats the file name and folder in.
            Assert.Contains("{0}", rm.GetString("U4_PrivacyStatement_Description", culture));
            var save = string.Format(rm.GetString("U4_SDK_Save_File_Description", culture), "a.txt", "Downloads");
            Assert.Contains("a.txt", save);
            Assert.Contains("Downloads", save);
            // The callers replace these tokens with a name, a number or a host.
            Assert.Contains("{username}", StringResources.U4_TeacherFeature_FailedToPreview);
            Assert.Contains("{0}", StringResources.U4_TeacherFeature_PreviewClientFeaturePreviewing);
            Assert.Contains("{1}", StringResources.U4_Pairing_DownloadingIntelAlrovelSoftware);
            Assert.Contains("{0}", StringResources.U4_PopupWarning_TheUnderlyingConnectionWasClosedDescription);
        }
    }
}
