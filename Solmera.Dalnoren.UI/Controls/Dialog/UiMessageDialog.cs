/*
 * Builds and shows a message window through the dialog service, and returns the button the user
 * pressed. Every ShowModal overload ends in the five-argument one, which runs ShowWindow inside
 * service.Invoke. ShowWindow gets a window from the service and lays out a DockPanel: a bottom row
 * of buttons taken from the preset, an optional icon on the left, and the message with optional
 * details in the remaining space. It then calls service.ShowModalWindow. Each button's click
 * handler writes its result into a local that the closure captures and then closes the window, so
 * the value read after ShowModalWindow returns is the button pressed, or None.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls.Dialog
{
    /// <summary>
    /// A modal message box of a <see cref="UiDialogService" />.
    /// </summary>
    public class UiMessageDialog : IUiMessageDialog
    {
        /// <summary>
        /// Supplies the windows, the modal show and the Invoke wrapper; all calls of this instance
        /// share it.
        /// </summary>
        private readonly UiDialogService service;

        /// <summary>
        /// Initializes a new instance of the <see cref="UiMessageDialog" /> class.
        /// </summary>
        /// <param name="service">The dialog service the message box belongs to.</param>
        internal UiMessageDialog(UiDialogService service)
        {
            // Rejecting null here lets every later call use the service without checking it.
            this.service = service ?? throw new ArgumentNullException(nameof(service));
        }

        /// <summary>
        /// Returns the results in display order, and ShowWindow makes the first one the default
        /// button, so the order matters. Ok and any preset not listed fall to the single Ok button.
        /// </summary>
        private static IList<MessageResult> GetButtons(MessageButtonPreset preset)
        {
            switch (preset)
            {
                case MessageButtonPreset.OkCancel:
                    return new[] { MessageResult.Ok, MessageResult.Cancel };
                // Holds the same buttons as OkCancel in the other order, so Cancel becomes the
                // default button and Enter cancels.
                case MessageButtonPreset.CancelOk:
                    return new[] { MessageResult.Cancel, MessageResult.Ok };
                case MessageButtonPreset.YesNo:
                    return new[] { MessageResult.Yes, MessageResult.No };
                case MessageButtonPreset.YesNoCancel:
                    return new[] { MessageResult.Yes, MessageResult.No, MessageResult.Cancel };
                case MessageButtonPreset.CancelYesNo:
                    return new[] { MessageResult.Cancel, MessageResult.Yes, MessageResult.No };
                case MessageButtonPreset.RetryCancel:
                    return new[] { MessageResult.Retry, MessageResult.Cancel };
                case MessageButtonPreset.AbortRetryIgnore:
                    return new[] { MessageResult.Abort, MessageResult.Retry, MessageResult.Ignore };
                case MessageButtonPreset.CloseRetry:
                    return new[] { MessageResult.Close, MessageResult.Retry };
                case MessageButtonPreset.Close:
                    return new[] { MessageResult.Close };
                case MessageButtonPreset.Cancel:
                    return new[] { MessageResult.Cancel };
                case MessageButtonPreset.Abort:
                    return new[] { MessageResult.Abort };
                case MessageButtonPreset.Retry:
                    return new[] { MessageResult.Retry };
                case MessageButtonPreset.Accept:
                    return new[] { MessageResult.Accept };
                case MessageButtonPreset.Done:
                    return new[] { MessageResult.Done };
                case MessageButtonPreset.Yes:
                    return new[] { MessageResult.Yes };
                case MessageButtonPreset.No:
                    return new[] { MessageResult.No };
                default:
                    return new[] { MessageResult.Ok };
            }
        }

        /// <summary>
        /// Shows a message with an OK button and waits until the user closes it.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message text.</param>
        /// <returns>The button pressed.</returns>
        public MessageResult ShowModal(string title, string message)
        {
            // Empty details add no details block in ShowWindow, and MessageIcon.None adds no icon.
            return this.ShowModal(title, message, string.Empty, MessageButtonPreset.Ok, MessageIcon.None);
        }

        /// <summary>
        /// Shows a message with details and the given buttons, and waits until the user closes it.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message text.</param>
        /// <param name="details">Details shown below the message; may be null or empty.</param>
        /// <param name="buttons">The buttons.</param>
        /// <returns>The button pressed.</returns>
        public MessageResult ShowModal(string title, string message, string details, MessageButtonPreset buttons)
        {
            return this.ShowModal(title, message, details, buttons, MessageIcon.None);
        }

        /// <summary>
        /// Shows a message with details, the given buttons and an icon, and waits until the user closes it.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message text.</param>
        /// <param name="details">Details shown below the message; may be null or empty.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="icon">The icon.</param>
        /// <returns>The button pressed; <see cref="MessageResult.None" /> if the window was closed otherwise.</returns>
        public MessageResult ShowModal(string title, string message, string details, MessageButtonPreset buttons, MessageIcon icon)
        {
            // The whole window is built inside the delegate passed to Invoke, and ShowWindow's
            // result is passed back through Invoke's return value.
            return this.service.Invoke(() => this.ShowWindow(title, message, details, buttons, icon));
        }

        /// <summary>
        /// Ok, None and any result not listed get the STR_Ok label.
        /// </summary>
        private static string GetButtonText(MessageResult result)
        {
            switch (result)
            {
                case MessageResult.Cancel:
                    return ResourceManager.FindString("STR_Cancel");
                case MessageResult.Yes:
                    return ResourceManager.FindString("STR_Yes");
                case MessageResult.No:
                    return ResourceManager.FindString("STR_No");
                case MessageResult.Abort:
                    return ResourceManager.FindString("STR_Abort");
                case MessageResult.Retry:
                    return ResourceManager.FindString("STR_Retry");
                case MessageResult.Ignore:
                    return ResourceManager.FindString("STR_Ignore");
                case MessageResult.Close:
                    return ResourceManager.FindString("STR_Close");
                case MessageResult.Accept:
                    return ResourceManager.FindString("STR_Accept");
                case MessageResult.Done:
                    return ResourceManager.FindString("STR_Done");
                default:
                    return ResourceManager.FindString("STR_Ok");
            }
        }

        /// <summary>
        /// Returns null for None or an unlisted icon, and ShowWindow then docks nothing on the
        /// left, so the texts take that space.
        /// </summary>
        private static FrameworkElement CreateIcon(MessageIcon icon)
        {
            string symbol;
            Brush brush;
            switch (icon)
            {
                case MessageIcon.Information:
                    symbol = "i";
                    brush = Brushes.SteelBlue;
                    break;
                case MessageIcon.Question:
                    symbol = "?";
                    brush = Brushes.SteelBlue;
                    break;
                case MessageIcon.Warning:
                    symbol = "!";
                    brush = Brushes.Orange;
                    break;
                case MessageIcon.Error:
                    symbol = "\u00D7";
                    brush = Brushes.Firebrick;
                    break;
                default:
                    return null;
            }

            // A corner radius of half the 32-pixel size draws a circle, and the right margin of 12
            // keeps it away from the text.
            return new Border
            {
                Width = 32,
                Height = 32,
                CornerRadius = new CornerRadius(16),
                Background = brush,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 0, 12, 0),
                Child = new TextBlock
                {
                    Text = symbol,
                    Foreground = Brushes.White,
                    FontSize = 20,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                },
            };
        }

        private MessageResult ShowWindow(string title, string message, string details, MessageButtonPreset buttons, MessageIcon icon)
        {
            // Stays None when the window closes without a button click, which the last overload
            // documents as its result.
            var result = MessageResult.None;
            var window = this.service.CreateWindow(title);

            // With LastChildFill, the last child added fills the remaining space, so the docked
            // parts must be added before the texts.
            var root = new DockPanel { Margin = new Thickness(12), LastChildFill = true };

            var buttonPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 12, 0, 0),
            };
            // Added first so the button row takes the full width at the bottom, and the icon then
            // docks left only beside the texts.
            DockPanel.SetDock(buttonPanel, Dock.Bottom);
            root.Children.Add(buttonPanel);

            var iconElement = CreateIcon(icon);
            if (iconElement != null)
            {
                DockPanel.SetDock(iconElement, Dock.Left);
                root.Children.Add(iconElement);
            }

            var texts = new StackPanel();
            // A null message becomes an empty line rather than a null Text.
            texts.Children.Add(new TextBlock { Text = message ?? string.Empty, TextWrapping = TextWrapping.Wrap, FontWeight = FontWeights.SemiBold });
            // Both null and empty details skip the second block, so the two-argument overload
            // shows only the message.
            if (!string.IsNullOrEmpty(details))
            {
                texts.Children.Add(new TextBlock { Text = details, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 0) });
            }

            // Added last, so LastChildFill gives it all the space the button row and icon leave.
            root.Children.Add(texts);

            var results = GetButtons(buttons);
            for (int i = 0; i < results.Count; i++)
            {
                // Declared inside the loop, so each click handler captures its own result and not
                // the last one.
                var buttonResult = results[i];
                var button = new Button
                {
                    Content = GetButtonText(buttonResult),
                    MinWidth = 80,
                    Margin = new Thickness(6, 0, 0, 0),
                    IsDefault = i == 0,
                    IsCancel = buttonResult == MessageResult.Cancel || buttonResult == MessageResult.Close || (results.Count == 1),
                };
                button.Click += (sender, e) =>
                {
                    // Set before Close, so the value is in place when ShowModalWindow returns and
                    // ShowWindow reads it.
                    result = buttonResult;
                    window.Close();
                };
                buttonPanel.Children.Add(button);
            }

            // The content is complete before the window is shown.
            window.Content = root;
            this.service.ShowModalWindow(window);
            return result;
        }
    }
}
