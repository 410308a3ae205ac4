// Stand-in for the ToastNotifications package (not served here): the error notice the program
// shows.
namespace ToastNotifications.Messages
{
    public static class NotifierExtensions
    {
        public static void ShowError(this Notifier notifier, string message)
        {
            notifier.Show(message);
        }
    }
}
