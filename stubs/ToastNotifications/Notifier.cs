// Stand-in for the ToastNotifications package (not served here): the notifier that the program
// configures once and shows its notices through.
using System;
using System.Collections.Generic;
using System.Windows;
using ToastNotifications.Core;
using ToastNotifications.Displayer;

namespace ToastNotifications
{
    public class Notifier
    {
        private readonly NotifierConfiguration configuration = new NotifierConfiguration();
        private readonly List<Window> toasts = new List<Window>();

        public Notifier(Action<NotifierConfiguration> configureAction)
        {
            configureAction(configuration);
        }

        /// <summary>
        /// Shows the text as a toast on the configured dispatcher. When the count is reached the
        /// oldest toast is closed first; each toast closes by itself when its lifetime ends.
        /// </summary>
        internal void Show(string message)
        {
            configuration.Dispatcher.Invoke(() =>
            {
                if (toasts.Count >= configuration.LifetimeSupervisor.MaximumNotificationCount.Count)
                {
                    toasts[0].Close();
                }
                var toast = new ToastWindow(message, configuration.LifetimeSupervisor.NotificationLifetime);
                toast.Closed += (sender, e) =>
                {
                    toasts.Remove(toast);
                    Arrange();
                };
                toasts.Add(toast);
                Arrange();
                toast.Show();
            });
        }

        private void Arrange()
        {
            for (int i = 0; i < toasts.Count; i++)
            {
                Point position = configuration.PositionProvider.GetPosition(i, toasts[i].Width, toasts[i].Height);
                toasts[i].Left = position.X;
                toasts[i].Top = position.Y;
            }
        }
    }
}
