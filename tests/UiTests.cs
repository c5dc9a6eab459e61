using System;
using System.IO;
using System.Reflection;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.GARTAREX.Pages;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// The logic of the UI assembly that runs without WPF: the string table, the page view lookup, the file access checks.
    /// </summary>
    public class UiTests
    {
        [Fact]
        public void StringTableGivesEnglishTextsAndTheBackupFileProtocolNames()
        {
            Assert.Equal("Cancel", ResourceManager.FindString("STR_Cancel"));
            Assert.Equal("STR_NoSuchText", ResourceManager.FindString("STR_NoSuchText"));
            Assert.EndsWith("/Images/IconBlank.png", ResourceManager.FindString("IMG_IconBlank"));

            // A backup file names its protocol with these texts; the plug-in reads them back.
            Assert.Equal(ProtocolType.Hart, ProtocolTypeProvider.GetProtocolType(ResourceManager.FindString("STR_Hart")));
            Assert.Equal(ProtocolType.Fieldbus, ProtocolTypeProvider.GetProtocolType(ResourceManager.FindString("STR_FF")));
        }

        [Fact]
        public void PagesOfThePageMapsFindTheirViewsAndTheTextsTheCodeAsksForResolve()
        {
            // Mono has no WPF: the first type it loads on a WPF base fails once; the views loaded after it keep their names.
            try
            {
                typeof(ResourceManager).Assembly.GetType("Solmera.Dalnoren.UI.LocalizableView");
            }
            catch (FileNotFoundException)
            {
            }

            Assembly uip = typeof(Solmera.Dalnoren.GARTAREX.Hart.UipNavigation).Assembly;
            Func<Type, string> view = pageType => PageViews.FindViewType(pageType, uip)?.FullName;
            Assert.Equal("Solmera.Dalnoren.GARTAREX.Hart.GuidedSetupView", view(typeof(Solmera.Dalnoren.GARTAREX.Hart.GuidedSetupViewModel)));
            Assert.Equal("Solmera.Dalnoren.UI.Pages.PrimaryVariablesView", view(typeof(PrimaryVariablesHartViewModel)));
            Assert.Equal("Solmera.Dalnoren.UI.Pages.VerifyLevelView", view(typeof(Solmera.Dalnoren.GARTAREX.Hart.VerifyLevelViewModel)));
            Assert.Equal("Solmera.Dalnoren.GARTAREX.Hart.DiagOverviewView", view(typeof(DiagOverviewViewModelHart)));
            Assert.Equal("Solmera.Dalnoren.UI.Pages.GsTankShapeView", view(typeof(GsTankTopShapeViewModel)));
            Assert.Equal("Solmera.Dalnoren.GARTAREX.Pages.PtFeatureView", view(typeof(PtFeatureAViewModel)));
            Assert.Equal("Solmera.Dalnoren.UI.Pages.SmartMeterVerificationSimpleResultView", view(typeof(SmartMeterVerificationRecordViewModel)));
            Assert.Null(view(typeof(StartupRefreshSettingsViewModel)));

            foreach (string key in new[] { "STR_UnsavedChanges", "STR_UnsavedChangesMsg", "STR_Back", "STR_Distance", "STR_Level" })
            {
                Assert.NotEqual(key, ResourceManager.FindString(key));
            }
        }

        [Fact]
        public void FileAccessCheckTellsMissingReadOnlyAndWritablePaths()
        {
            string folder = Path.Combine(Path.GetTempPath(), "UiTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string readOnlyFile = Path.Combine(folder, "report.pdf");
            File.WriteAllText(readOnlyFile, "x");
            File.SetAttributes(readOnlyFile, FileAttributes.ReadOnly);
            var fileAccess = new UiFileAccessService(folder, folder);

            try
            {
                Assert.Equal(FileCheckState.Ok, fileAccess.CheckPathForAccessByACL(folder, true));
                Assert.Equal(FileCheckState.FolderNotFound, fileAccess.CheckPathForAccessByACL(Path.Combine(folder, "missing"), true));
                Assert.Equal(FileCheckState.FileNotFound, fileAccess.CheckPathForAccessByACL(Path.Combine(folder, "new.rmbak"), false));
                Assert.Equal(FileCheckState.FileNoAccess, fileAccess.CheckPathForAccessByACL(readOnlyFile, false));
                Assert.EndsWith(Path.DirectorySeparatorChar.ToString(), fileAccess.RootDataFolderPath);
            }
            finally
            {
                File.SetAttributes(readOnlyFile, FileAttributes.Normal);
                Directory.Delete(folder, true);
            }
        }
    }
}
