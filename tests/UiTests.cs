using System;
using System.IO;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// The logic of the UI assembly that runs without WPF: the string table, the file access checks.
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
