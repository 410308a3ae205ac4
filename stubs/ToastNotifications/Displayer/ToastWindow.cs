// Stand-in for the ToastNotifications package (not served here): one notice, a small borderless
// window that closes itself when its lifetime ends.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace ToastNotifications.Displayer
{
    public class ToastWindow : Window
    {
        public ToastWindow(string message, TimeSpan lifetime)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            Topmost = true;
            Width = 260;
            Height = 56;
            Background = new SolidColorBrush(Color.FromRgb(0xD9, 0x53, 0x4F));
            Content = new TextBlock
            {
                Text = message,
                Foreground = Brushes.White,
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(12, 0, 12, 0)
            };
            var timer = new DispatcherTimer { Interval = lifetime };
            timer.Tick += (sender, e) => Close();
            Closed += (sender, e) => timer.Stop();
            timer.Start();
        }
    }
}
