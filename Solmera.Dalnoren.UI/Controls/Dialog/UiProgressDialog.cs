using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Solmera.Dalnoren.UI.Controls.Dialog
{
    /// <summary>
    /// The progress dialog of a <see cref="UiDialogService" />: a window with a text, a progress bar and an optional
    /// Cancel button, shown (not modally) while the UIP works.
    /// </summary>
    public class UiProgressDialog : IUiProgressDialog
    {
        private readonly UiDialogService service;
        /// <summary>
        /// All state is read and changed on the UI thread through service.Invoke. The window is
        /// null while the dialog is not shown.
        /// </summary>
        private Window window;
        private TextBlock textBlock;
        private ProgressBar progressBar;
        private Button cancelButton;
        private CancelProgressCallback cancelCallback;
        private DispatcherTimer hideTimer;
        /// <summary>
        /// Kept across Show calls, so Show() without text on an open dialog keeps the current text.
        /// </summary>
        private string text = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="UiProgressDialog" /> class.
        /// </summary>
        /// <param name="service">The dialog service the progress dialog belongs to.</param>
        internal UiProgressDialog(UiDialogService service)
        {
            this.service = service ?? throw new ArgumentNullException(nameof(service));
        }

        /// <summary>
        /// Shows the progress dialog without text (keeps the text when it is already shown).
        /// </summary>
        public void Show()
        {
            // Null text means the text of an already open dialog is kept.
            this.service.Invoke(() => this.ShowWindow(null, null));
        }

        /// <summary>
        /// Shows the progress dialog with a text.
        /// </summary>
        /// <param name="text">The text.</param>
        public void Show(string text)
        {
            this.service.Invoke(() => this.ShowWindow(text ?? string.Empty, null));
        }

        /// <summary>
        /// Shows the progress dialog with a text and a Cancel button.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="cancelCallback">Called (on the UI thread) when the user presses Cancel; null for no Cancel button.</param>
        public void Show(string text, CancelProgressCallback cancelCallback)
        {
            this.service.Invoke(() => this.ShowWindow(text ?? string.Empty, cancelCallback));
        }

        /// <summary>
        /// Changes the text of the progress dialog.
        /// </summary>
        /// <param name="text">The text.</param>
        public void UpdateText(string text)
        {
            this.service.Invoke(() =>
            {
                this.text = text ?? string.Empty;
                if (this.textBlock != null)
                {
                    this.textBlock.Text = this.text;
                }

                return true;
            });
        }

        /// <summary>
        /// Hides the progress dialog at once.
        /// </summary>
        public void Hide()
        {
            this.service.Invoke(() => this.CloseWindow());
        }

        /// <summary>
        /// Shows the progress as complete and hides the dialog after the given time.
        /// </summary>
        /// <param name="waitTime">Milliseconds to keep showing the complete state.</param>
        public void Hide(int waitTime)
        {
            // The one-argument overload always ends the progress as finished normally.
            this.Hide(true, waitTime);
        }

        /// <summary>
        /// Ends the progress and hides the dialog after the given time.
        /// </summary>
        /// <param name="closeOnlyIfCancelPressed">
        /// True when the operation finished normally: the dialog shows the complete state and closes after
        /// <paramref name="hideTimerMSec" /> or earlier when the user presses its button. False when it failed or was
        /// cancelled: the dialog shows the stopped state for that time and closes.
        /// </param>
        /// <param name="hideTimerMSec">Milliseconds to keep the dialog shown.</param>
        public void Hide(bool closeOnlyIfCancelPressed, int hideTimerMSec)
        {
            this.service.Invoke(() => this.EndProgress(closeOnlyIfCancelPressed, hideTimerMSec));
        }

        private bool ShowWindow(string newText, CancelProgressCallback callback)
        {
            // A Show during a delayed hide cancels that hide, so the dialog stays open.
            this.StopHideTimer();
            // An open dialog keeps its text when none is given; a new dialog starts empty.
            if (newText != null)
            {
                this.text = newText;
            }
            else if (this.window == null)
            {
                this.text = string.Empty;
            }

            // Replaced on every Show, so a Show without a callback removes the Cancel button of an
            // open dialog.
            this.cancelCallback = callback;

            // The window and its controls are built once and reused until the dialog closes.
            if (this.window == null)
            {
                this.window = this.service.CreateWindow(string.Empty);
                // Without a frame, the dialog cannot be closed from a title bar.
                this.window.WindowStyle = WindowStyle.None;
                this.window.MinWidth = 360;

                var panel = new StackPanel { Margin = new Thickness(16) };
                this.textBlock = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) };
                this.progressBar = new ProgressBar { Height = 16, Minimum = 0, Maximum = 100 };
                this.cancelButton = new Button
                {
                    MinWidth = 80,
                    Margin = new Thickness(0, 12, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    IsCancel = true,
                };
                // The same handler serves both the Cancel state and the Close state of the button.
                this.cancelButton.Click += this.OnCancelButtonClick;

                panel.Children.Add(this.textBlock);
                panel.Children.Add(this.progressBar);
                panel.Children.Add(this.cancelButton);
                this.window.Content = panel;
                // Clears the state when the window closes by any path other than CloseWindow, such
                // as its owner closing.
                this.window.Closed += this.OnWindowClosed;
                // Show, not ShowDialog: the call returns at once, so the worker thread can go on
                // while the dialog is shown.
                this.window.Show();
            }

            this.textBlock.Text = this.text;
            this.progressBar.IsIndeterminate = true;
            // Reset because EndProgress may have set the Close text.
            this.cancelButton.Content = ResourceManager.FindString("STR_Cancel");
            this.cancelButton.Visibility = this.cancelCallback != null ? Visibility.Visible : Visibility.Collapsed;
            // Re-enabled because an earlier Cancel press disabled it.
            this.cancelButton.IsEnabled = true;
            return true;
        }

        private bool EndProgress(bool finishedNormally, int hideTimerMSec)
        {
            if (this.window == null)
            {
                // Ending a progress that is not shown does nothing; callers ignore the value.
                return false;
            }

            // Without a callback, the button closes the dialog instead of cancelling.
            this.cancelCallback = null;
            this.progressBar.IsIndeterminate = false;
            // With Maximum 100, success shows a full bar (100) and failure an empty one (0).
            this.progressBar.Value = finishedNormally ? this.progressBar.Maximum : this.progressBar.Minimum;

            // Zero or a negative time closes the dialog at once.
            if (hideTimerMSec <= 0)
            {
                return this.CloseWindow();
            }

            if (finishedNormally)
            {
                // The user may close the finished dialog before the time is over.
                this.cancelButton.Content = ResourceManager.FindString("STR_Close");
                this.cancelButton.Visibility = Visibility.Visible;
            }
            else
            {
                this.cancelButton.Visibility = Visibility.Collapsed;
            }

            // A previous timer is stopped so only one delayed close is pending.
            this.StopHideTimer();
            // Bound to the service's dispatcher, so Tick runs on the UI thread.
            this.hideTimer = new DispatcherTimer(DispatcherPriority.Normal, this.service.Dispatcher)
            {
                Interval = TimeSpan.FromMilliseconds(hideTimerMSec),
            };
            // CloseWindow stops the timer, so it closes the dialog on the first tick only.
            this.hideTimer.Tick += (sender, e) => this.CloseWindow();
            this.hideTimer.Start();
            return true;
        }

        private bool CloseWindow()
        {
            this.StopHideTimer();
            this.cancelCallback = null;
            if (this.window != null)
            {
                var closing = this.window;
                // Cleared before Close so calls made during the close see the dialog as closed.
                this.window = null;
                // Detached so OnWindowClosed does not run again for a window already handled here.
                closing.Closed -= this.OnWindowClosed;
                closing.Close();
            }

            return true;
        }

        private void StopHideTimer()
        {
            if (this.hideTimer != null)
            {
                this.hideTimer.Stop();
                this.hideTimer = null;
            }
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            // The callback is cleared before it is called, so a Show inside the callback can set a
            // new one without it being wiped.
            var callback = this.cancelCallback;
            if (callback != null)
            {
                // Cancel requested: the worker ends the progress (Hide) when it has stopped.
                this.cancelButton.IsEnabled = false;
                this.cancelCallback = null;
                callback();
            }
            else
            {
                // With no callback, the button is in its Close state and closes the dialog at
                // once.
                this.CloseWindow();
            }
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            // Stops a pending delayed close so it does not act on a window that is already closed.
            this.StopHideTimer();
            this.window = null;
        }
    }
}
