// Stand-in for the Panuon.UI.Silver library (no registry here serves it): a small replacement with
// only the members that the program calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Panuon.UI.Silver
{
    /// <summary>
    /// The date and time are edited as text; text that doesn't parse makes SelectedDateTime throw.
    /// </summary>
    public class DateTimePicker : TextBox
    {
        public DateTimePicker()
        {
            SelectedDateTime = DateTime.Now;
            VerticalContentAlignment = VerticalAlignment.Center;
        }

        public DateTime SelectedDateTime
        {
            get { return DateTime.Parse(Text); }
            set { Text = value.ToString("yyyy-MM-dd HH:mm:ss"); }
        }
    }

    public enum ButtonStyle
    {
        Hollow
    }

    public static class ButtonHelper
    {
        public static void SetButtonStyle(Button button, ButtonStyle style)
        {
            // The style argument is ignored and only the background is cleared. Panuon.UI.Silver
            // instead stores it as an attached property that restyles the button.
            button.Background = Brushes.Transparent;
        }
    }

    public static class ColorExtensions
    {
        public static Color ToColor(this string text)
        {
            return (Color)ColorConverter.ConvertFromString(text);
        }

        public static SolidColorBrush ToBrush(this Color color)
        {
            return new SolidColorBrush(color);
        }
    }

    public static class PendingBox
    {
        /// <summary>
        /// Shows a small window with the message and a running progress bar, without blocking.
        /// </summary>
        public static Core.IPendingHandler Show(string message, string caption, bool cancelable, Window owner, Core.PendingBoxConfigurations configurations)
        {
            TextBlock text = new TextBlock { Text = message, Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap };
            ProgressBar bar = new ProgressBar { IsIndeterminate = true, Height = 6, Margin = new Thickness(10, 0, 10, 10), Foreground = configurations.LoadingForeground };
            // cancelable and ButtonBrush are not used, so no cancel button is shown.
            // Panuon.UI.Silver offers one when cancelable is true.
            bool shown_owner = owner != null && owner.IsVisible;
            StackPanel panel = new StackPanel();
            panel.Children.Add(text);
            panel.Children.Add(bar);
            Window window = new Window
            {
                Title = caption,
                Content = panel,
                Width = 300,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = shown_owner ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                Owner = shown_owner ? owner : null
            };
            window.Show();
            return new Core.PendingHandler(window, text);
        }
    }
}

namespace Panuon.UI.Silver.Core
{
    public interface IPendingHandler
    {
        void UpdateMessage(string message);
        void Close();
    }

    public class PendingBoxConfigurations
    {
        public Brush LoadingForeground { get; set; }
        public Brush ButtonBrush { get; set; }
    }

    internal class PendingHandler : IPendingHandler
    {
        private readonly Window window;
        private readonly TextBlock text;

        public PendingHandler(Window window, TextBlock text)
        {
            this.window = window;
            this.text = text;
        }

        public void UpdateMessage(string message)
        {
            window.Dispatcher.Invoke(new Action(() => text.Text = message));
        }

        public void Close()
        {
            window.Dispatcher.Invoke(new Action(() => window.Close()));
        }
    }
}
