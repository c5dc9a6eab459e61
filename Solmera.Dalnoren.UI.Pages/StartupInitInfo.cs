/*
 * Holds a startup page's follow-up navigation target, last-page flag and title resource key.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    public class StartupInitInfo
    {
        public string NavigateAfter { get; set; } = string.Empty;
        public bool IsLast { get; set; } = true;
        public string LabelReference { get; set; } = "STR_Startup";
    }
}
