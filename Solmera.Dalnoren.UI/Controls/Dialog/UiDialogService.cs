using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Solmera.Dalnoren.UI.Controls.Dialog
{
    /// <summary>
    /// The dialogs of a UIP (<c>UipUiTools.Dialog</c>): WPF windows owned by the window that hosts the UIP.
    /// Every member may be called from any thread; the work is done on the UI thread of the UIP.
    /// </summary>
    public class UiDialogService : IUiDialogService
    {
        private readonly FrameworkElement ownerElement;
        private readonly Dispatcher dispatcher;
        private readonly UiMessageDialog message;
        private readonly UiProgressDialog progress;
        /// <summary>
        /// Windows shown through ShowModalWindow, so Hide can close them. It is read and changed on
        /// the UI thread and has no lock.
        /// </summary>
        private readonly List<Window> openModalWindows = new List<Window>();

        /// <summary>
        /// Initializes a new instance of the <see cref="UiDialogService" /> class for the UI thread of the application
        /// (or of the calling thread when there is no WPF application).
        /// </summary>
        public UiDialogService()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UiDialogService" /> class.
        /// </summary>
        /// <param name="owner">The element that shows the UIP (its user interface); the dialogs are owned by its window.</param>
        public UiDialogService(FrameworkElement owner)
        {
            this.ownerElement = owner;
            // Uses the owner's dispatcher, else the application's, else the constructing thread's.
            // Without an owner or application, construct the service on the thread that will show
            // the dialogs.
            this.dispatcher = owner != null
                ? owner.Dispatcher
                : (Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher);
            this.message = new UiMessageDialog(this);
            this.progress = new UiProgressDialog(this);
        }

        /// <summary>
        /// Gets the message dialog.
        /// </summary>
        public IUiMessageDialog Message
        {
            get { return this.message; }
        }

        /// <summary>
        /// Gets the progress dialog.
        /// </summary>
        public IUiProgressDialog Progress
        {
            get { return this.progress; }
        }

        /// <summary>
        /// Gets the dispatcher of the UI thread the dialogs live on.
        /// </summary>
        internal Dispatcher Dispatcher
        {
            get { return this.dispatcher; }
        }

        /// <summary>
        /// Shows a dialog page modally and waits until the user closes it with one of its buttons.
        /// </summary>
        /// <param name="page">The dialog page.</param>
        /// <returns>The result named by the tag of the button the user pressed; <see cref="DialogResult.None" /> if closed otherwise.</returns>
        public DialogResult ShowModal(IDialogPage page)
        {
            // Checked before Invoke so the exception is thrown on the caller's thread.
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            return this.Invoke(() => this.ShowPageWindow(page));
        }

        /// <summary>
        /// Hides every dialog this service shows (the progress dialog and any open modal dialog).
        /// </summary>
        public void Hide()
        {
            // The progress dialog marshals to the UI thread itself.
            this.progress.Hide();
            this.Invoke(() =>
            {
                // Iterates over a copy because ShowModalWindow removes each window from the list
                // when its ShowDialog returns, and that can happen while these windows close.
                foreach (var window in this.openModalWindows.ToArray())
                {
                    window.Close();
                }

                // Invoke needs a function; the value is not used.
                return true;
            });
        }

        /// <summary>
        /// Runs a function on the UI thread and returns its result.
        /// </summary>
        /// <typeparam name="T">The result type.</typeparam>
        /// <param name="function">The function.</param>
        /// <returns>The result.</returns>
        internal T Invoke<T>(Func<T> function)
        {
            // On the UI thread the function runs directly. From any other thread the call blocks
            // until the UI thread has run it, so a modal dialog blocks its caller until it is
            // closed.
            if (this.dispatcher.CheckAccess())
            {
                return function();
            }

            return (T)this.dispatcher.Invoke(function);
        }

        /// <summary>
        /// Creates a dialog window owned by the window that shows the UIP.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <returns>The window.</returns>
        internal Window CreateWindow(string title)
        {
            // The window sizes to its content, but its width stays between 320 and 800, so long
            // texts wrap instead of widening it.
            var window = new Window
            {
                Title = title ?? string.Empty,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.ToolWindow,
                MinWidth = 320,
                MaxWidth = 800,
            };

            // A hidden main window is not used as owner, because WPF only accepts an owner that
            // has been shown.
            var owner = this.ownerElement != null ? Window.GetWindow(this.ownerElement) : null;
            if (owner == null && Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
            {
                owner = Application.Current.MainWindow;
            }

            if (owner != null)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                // Without an owner the dialog has nothing to center on, so it opens in the middle
                // of the screen.
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            return window;
        }

        /// <summary>
        /// Shows a window modally and keeps it in the list of open modal windows while it is shown.
        /// </summary>
        /// <param name="window">The window.</param>
        internal void ShowModalWindow(Window window)
        {
            // Registered before ShowDialog so Hide can close the window while it is shown. The
            // finally removes it even when ShowDialog throws.
            this.openModalWindows.Add(window);
            try
            {
                window.ShowDialog();
            }
            finally
            {
                this.openModalWindows.Remove(window);
            }
        }

        private DialogResult ShowPageWindow(IDialogPage page)
        {
            var result = DialogResult.None;
            var window = this.CreateWindow(string.Empty);
            // Unlike message boxes, page windows can be resized.
            window.ResizeMode = ResizeMode.CanResize;

            var panel = new DockPanel { Margin = new Thickness(10), LastChildFill = true };
            var buttonPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 10, 0, 0),
            };
            // The button row is added before the page view, so LastChildFill gives the page view
            // the remaining space.
            DockPanel.SetDock(buttonPanel, Dock.Bottom);

            // Null Buttons gives a window without buttons; it can only be closed otherwise, and
            // the result stays None.
            var buttons = page.Buttons ?? new List<DialogButton>();
            foreach (var dialogButton in buttons)
            {
                var button = new Button
                {
                    Content = dialogButton.Label,
                    Tag = dialogButton.Tag,
                    MinWidth = 80,
                    Margin = new Thickness(5, 0, 0, 0),
                };
                var pressed = dialogButton;
                button.Click += (sender, e) =>
                {
                    // Read by ShowPageWindow after the window has closed.
                    result = pressed.Result;
                    window.Close();
                };
                buttonPanel.Children.Add(button);
            }

            panel.Children.Add(buttonPanel);
            panel.Children.Add(new ContentControl { Content = page, ContentTemplateSelector = PageViewSelector.Instance });
            window.Content = panel;

            // The page is loaded and translated as a page shown in the root view is.
            var shownPage = page as IPage;
            if (shownPage != null)
            {
                // Load and Translate run before the window is shown, so the view appears filled
                // and translated.
                shownPage.Load();
                shownPage.Translate();
            }

            this.ShowModalWindow(window);
            // Runs after ShowDialog has returned, that is, once the window is closed.
            shownPage?.Unload();
            return result;
        }
    }
}
