using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// The logic of the UI assembly that runs without WPF: the string table.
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
    }
}
