namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A page that takes part in a wizard: it can be stepped forward and back.
    /// </summary>
    public interface IWizardPage : IPage
    {
        /// <summary>
        /// Gets the index of the wizard step the page shows (0 for the first).
        /// </summary>
        int StepIndex { get; }

        /// <summary>
        /// Gets the number of steps.
        /// </summary>
        int StepCount { get; }

        /// <summary>
        /// Checks whether the wizard may go to the next step.
        /// </summary>
        bool CanMoveToNextPage();

        /// <summary>
        /// Checks whether the wizard may go back one step.
        /// </summary>
        bool CanMoveToPreviousPage();

        /// <summary>
        /// Moves on; returns 'True' if the page is done and the wizard should go to its next page.
        /// </summary>
        bool MoveToNextPage();

        /// <summary>
        /// Moves back; returns 'True' if the wizard should go to its previous page.
        /// </summary>
        bool MoveToPreviousPage();
    }
}
