// Stand-in for the ToastNotifications package (not served here): places notices against a corner
// of the parent window, the newest under the older ones.
using System.Windows;

namespace ToastNotifications.Position
{
    public enum Corner
    {
        TopRight
    }

    public class WindowPositionProvider
    {
        private readonly Window parentWindow;
        private readonly double offsetX;
        private readonly double offsetY;

        public WindowPositionProvider(Window parentWindow, Corner corner, double offsetX, double offsetY)
        {
            this.parentWindow = parentWindow;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
        }

        /// <summary>
        /// The top-left point of the notice at this place in the stack: its right edge offsetX
        /// left of the parent's right edge, the first one offsetY below the parent's top.
        /// </summary>
        internal Point GetPosition(int index, double width, double height)
        {
            return new Point(parentWindow.Left + parentWindow.ActualWidth - offsetX - width,
                parentWindow.Top + offsetY + index * (height + 4));
        }
    }
}
