using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A page (screen or part of a screen) of the UIP, created and shown by the navigation.
    /// </summary>
    public interface IPage : ILocalizable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the internal name of the page (the navigation path element that shows it).
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the localized title of the page.
        /// </summary>
        LocalizedString Label { get; }

        /// <summary>
        /// Gets the page that holds this page, or null for the root page.
        /// </summary>
        IPage ParentPage { get; }

        /// <summary>
        /// Gets the breadcrumbs the page wants shown instead of the navigation history, or null.
        /// </summary>
        List<PathElement> BreadcrumbsLabels { get; }

        /// <summary>
        /// Called when the page is about to be shown.
        /// </summary>
        void Load();

        /// <summary>
        /// Called when the page is no longer shown.
        /// </summary>
        void Unload();

        /// <summary>
        /// Called before the page is shown, with the navigation path that starts with the page's own name.
        /// </summary>
        /// <param name="path">The path from this page's element on (elements separated by '\').</param>
        /// <param name="isBackAvailable">'True' if the user may navigate back from the page.</param>
        /// <param name="currentPage">The page shown until now, or null.</param>
        /// <param name="history">The navigation history; its last element is this page's.</param>
        void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history);

        /// <summary>
        /// Asks whether the page may be left for another page (e.g. unsaved changes).
        /// </summary>
        /// <returns>'True' if the navigation may go on.</returns>
        bool CheckNavigateOutConfirmation();

        /// <summary>
        /// Asks whether the page may be left by navigating back.
        /// </summary>
        /// <returns>'True' if the navigation may go on.</returns>
        bool CheckNavigateBackConfirmation();

        /// <summary>
        /// Reads the page's values (from the cache where valid).
        /// </summary>
        /// <param name="operationCallback">Called when the refresh has finished, or null.</param>
        /// <returns>'True' if the refresh started.</returns>
        bool RefreshValues(Action operationCallback);

        /// <summary>
        /// Reads the page's values from the device, bypassing the cache.
        /// </summary>
        /// <param name="operationCallback">Called when the refresh has finished, or null.</param>
        /// <returns>'True' if the refresh started.</returns>
        bool ForceRefreshValues(Action operationCallback);

        /// <summary>
        /// Closes the page and its sub pages and releases them.
        /// </summary>
        /// <param name="silentMode">'True' to close without asking the user anything.</param>
        void Close(bool silentMode);
    }
}
