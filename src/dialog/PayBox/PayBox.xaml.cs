using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Web;
using System.Net.Http.Formatting;
using System.Net.Http;
using ToastNotifications.Messages;

namespace CydeVo.dialog.PayBox
{
    /// <summary>
    /// PayBox.xaml 的交互逻辑
    /// </summary>
    public partial class PayBox : Window
    {
        private DispatcherTimer dispatcherTimer;



        public module.PayOrder payOrder;
        public PayBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示支付二维码
        /// </summary>
        /// <param name="payOrder">支付订单</param>
        /// <param name="RechargeMoney">充值金额</param>
        /// <param name="owner">引用父类</param>
        public static void ShowPayBox(module.PayOrder payOrder, string RechargeMoney, Window owner)
        {
            //创建背景层 用于遮罩
            var grid = new Grid()
            {
                Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0))//背景层设置为黑色背景
            };

            //引用父类
            var oldControl = owner.Content as UIElement;
            // Detach the content first: an element has only one parent, so adding it to newGrid
            // while the window still holds it would fail.
            owner.Content = null;

            //创建新的Grid元素
            var newGrid = new Grid();
            newGrid.Children.Add(oldControl);//添加原元素
            newGrid.Children.Add(grid); //添加背景遮罩层

            owner.Content = newGrid; //显示在父类

            //获取窗体
            var dialog = new PayBox() { Owner = owner, ReChargeMoney=  {Text=RechargeMoney}, payOrder=payOrder};

            //加载二维码
            dialog.loadQRCodeImage(payOrder.qrCode);
            // loadQRCodeImage returns at its first await, so the dialog opens while the image is
            // still downloading.
            dialog.ShowDialog();
        }

        /// <summary>
        /// 加载二维码
        /// </summary>
        /// <param name="qrCode"></param>
        public async void loadQRCodeImage(String qrCode)
        {
            try
            {
                // The 249x249 size matches the QRCode image; qrCode is encoded because it travels in
                // the query string.
                String url = "admin/cardMgr/recharge/getQRCode?content=" + HttpUtility.UrlEncode(qrCode) + "&height=249&width=249";
                var httpClient = Singleton.GetInstance().client;
                var data = await httpClient.GetByteArrayAsync(url);
     

                // 创建新的BitmapImage
                var bitmap = new BitmapImage();
                // 通过字节数组创建一个用于图片源的新MemoryStream
                bitmap.BeginInit();
                MemoryStream ms = new MemoryStream(data);
                bitmap.StreamSource = ms;
                bitmap.EndInit();

                QRCode.Source = bitmap;
            }
            catch (Exception)
            {
                Singleton.GetInstance().notifier.ShowError("网络请求失败");
                return;
            }

            // Polling starts only after the image is shown, and runs every five seconds until a
            // tick reports success. A box closed during the download has no presentation source
            // left and starts none.
            if (PresentationSource.FromVisual(this) == null)
            {
                return;
            }
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(CheckPayResult);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 5);
            dispatcherTimer.Start();
        }


        private async void CheckPayResult(object sender, EventArgs e)
        {

            try
            {
                FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string>()
                                {{ "tradeNo",payOrder.payOrderNo}
                                });
                // The JSON reply must hold a boolean "isSucc", or the lookup or cast throws.
                if ((bool)(await Singleton.GetInstance().client.PostAsync("admin/cardMgr/recharge/isSucc", form)
                    .ContinueWith(x => x.Result.Content.ReadAsAsync<Dictionary<object, object>>(
                                 new List<MediaTypeFormatter>() { new JsonMediaTypeFormatter() }
                                ))).Result["isSucc"])
                {
                    var window = Owner as MainWindow;
                    window.paySuccess();
                    ClosePayBox();
                }
            }
            catch (Exception)
            {
                // A failed check or an unexpected reply leaves the answer to the next tick.
            }

        }

        private void ClosePayBox()
        {
            // 停止计时器; there is none yet while the QR image is still loading.
            dispatcherTimer?.Stop();
            // 获取父类
            var parent = Owner.Content as Grid;
            // Child 0 is the original content; it leaves the wrapper before it is set back as the
            // window content.
            var oldControl = VisualTreeHelper.GetChild(parent, 0) as UIElement;
            parent.Children.Remove(oldControl);
            Owner.Content = oldControl;
            Close();
        }

        /// <summary>
        /// 隐藏回归父类
        /// </summary>
        private void HidePayBox(object sender, MouseEventArgs e)
        {
            ClosePayBox();
        }

    }
}
