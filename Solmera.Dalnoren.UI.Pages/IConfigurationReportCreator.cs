/*
 * Starts or cancels a configuration report to a file and exposes progress and outcome flags.
 */
namespace Solmera.Dalnoren.UI.Pages
{
   public interface IConfigurationReportCreator
   {
      int Progress { get; }

      bool ExecutionOk { get; }

      bool SaveReportOk { get; }

      void StartReport(string reportFileName);

      void CancelReport();
   }
}
