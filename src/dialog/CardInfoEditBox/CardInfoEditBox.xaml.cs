/*
 * Shows a modal editor for a card's holder name and mobile number while dimming the owner window
 * behind it. ShowDialog wraps the owner's current content in a new Grid, with the original element
 * as child 0 and a half-transparent black layer above it. It then fills the dialog's fields from
 * the card and blocks until the dialog closes. Save, cancel and the mouse handler all close
 * through CloseCardInfoBox, which restores child 0 as the owner's content. Only saving writes the
 * edited text back into the shared CardInfo.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CydeVo.dialog.CardInfoEditBox
{
    /// <summary>
    /// CardInfoEditBox.xaml 的交互逻辑
    /// </summary>
    public partial class CardInfoEditBox : Window
    {

        public module.CardInfo cardInfo { get; set; }
        public CardInfoEditBox()
        {
            InitializeComponent();
        }

        private void updateCardInfo(object sender, RoutedEventArgs e)
        {
            // Writes into the caller's own CardInfo object, whose setters raise PropertyChanged so
            // bound views refresh; card number and balance are shown but never written back.
            cardInfo.cardholderName = cusNameTxt.Text;
            cardInfo.cardholderMobile = cusPhoneNum.Text;
            CloseCardInfoBox();
        }

        /// <summary>
        /// 显示卡信息编辑框
        /// </summary>
        public static void ShowDialog(module.CardInfo cardInfo, Window owner)
        {

            //创建背景层 用于遮罩 在父窗体上显示全黑一层
            var grid = new Grid()
            {
                Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0))//背景层设置为黑色背景
            };

            //父窗体上过度背景全开
            var oldControl = owner.Content as UIElement;
            // The original element must be detached from the window before newGrid can take it as
            // a child.
            owner.Content = null;

            //创建新的Grid元素
            var newGrid = new Grid();
            newGrid.Children.Add(oldControl);//添加原元素
            newGrid.Children.Add(grid); //添加背景遮罩层

            //重新把父窗体全开
            owner.Content = newGrid; //显示在父类

            //获取编辑界面
            var dialog = new CardInfoEditBox() {
                Owner = owner,
                cusNameTxt = { Text = cardInfo.cardholderName },
                cusPhoneNum = { Text = cardInfo.cardholderMobile },
                cardNo = { Text = cardInfo.cardNo },
                balance = { Text=cardInfo.balance.ToString() },
                cardInfo=cardInfo
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// 关闭卡信息编辑框
        /// </summary>
        private void CloseCardInfoBox()
        {
            // 获取父类
            var parent = Owner.Content as Grid;
            // Child 0 is the original content added first by ShowDialog; removing it from the grid
            // lets it become the owner's Content again.
            var oldControl = VisualTreeHelper.GetChild(parent, 0) as UIElement;
            parent.Children.Remove(oldControl);
            Owner.Content = oldControl;
            Close();
        }

        private void HideCardInfoBox(object sender, MouseEventArgs e)
        {
            CloseCardInfoBox();
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseCardInfoBox();
        }
    }
}
