/*
 * One table row: its number, distance and width parameters, and whether it is listed.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    public class EchoRowData
    {
        public uint Number { get; set; }

        public FloatParameterViewModel Distance { get; set; }

        public FloatParameterViewModel Width { get; set; }

        public bool IsAdded { get; set; }
    }
}
