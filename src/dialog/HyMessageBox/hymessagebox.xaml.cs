using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CydeVo.dialog.HyMessageBox
{
    /// <summary>
    /// HyMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class HyMessageBox : Window
    {
        public HyMessageBox()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 显示消息框
        /// </summary>
        public static void ShowDialog(string title, string content, Window owner)
        {

            //创建背景层 用于遮罩 在父窗体上显示全黑一层
            var grid = new Grid()
            {
                Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0))//背景层设置为黑色背景
            };

            //父窗体上过度背景全开
            var oldControl = owner.Content as UIElement;
            // Clearing Content detaches the original element so it can join newGrid as child 0,
            // which CloseMessageBox restores.
            owner.Content = null;

            //创建新的Grid元素
            var newGrid = new Grid();
            newGrid.Children.Add(oldControl);//添加原元素
            newGrid.Children.Add(grid); //添加背景遮罩层

            //重新把父窗体全开
            owner.Content = newGrid; //显示在父类

            //获取消息框
            var dialog = new HyMessageBox() { Owner = owner,MsgTitle={Text=title},MsgContent= { Text=content } };
            // Modal: the caller waits here until the box is closed.
            dialog.ShowDialog();
        }

        /// <summary>
        /// 关闭消息框
        /// </summary>
        private void CloseMessageBox()
        {
            // 获取父类
            var parent = Owner.Content as Grid;
            // The element must be removed from the wrapper before it can become the window's
            // content again.
            var oldControl = VisualTreeHelper.GetChild(parent, 0) as UIElement;
            parent.Children.Remove(oldControl);
            Owner.Content = oldControl;
            Close();
        }


        private void closeBox(object sender, MouseEventArgs e)
        {
            CloseMessageBox();
        }
    }
}
