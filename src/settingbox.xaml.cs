/*
 * Lets the user pick a server environment and a serial port, and stores both in AppConfig under
 * "evn" and "comm". The constructor fills two index-keyed dictionaries, binds them to the combo
 * boxes and preselects entries from the stored values. The selection handlers copy the chosen
 * labels into fields, and the save handler converts and writes them. ShowDialog dims the owner by
 * wrapping its content in an overlay grid, and HideSettingDialog restores that content before
 * closing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO.Ports;

namespace CydeVo
{
    /// <summary>
    /// SettingBox.xaml 的交互逻辑
    /// </summary>
    public partial class SettingBox : Window
    {
        //服务器集合
        private Dictionary<int, string> serverList = new Dictionary<int, string>();
        /// <summary>
        /// Keys are each port's position in GetPortNames, so a key equals the combo box index it is
        /// shown at.
        /// </summary>
        private Dictionary<int, string> comList = new Dictionary<int, string>();
        /// <summary>
        /// Holds the selected label until save converts it to "prod" or "intest"; starts empty.
        /// </summary>
        private string serverType = "";
        private string comNum = "";

        public SettingBox()
        {
            InitializeComponent();
            initServerList();
            initCOMList();
            init();
        }

        private void init()
        {
            // Index 1 is selected for "prod" and index 0 for "intest"; any other stored value
            // leaves the box unselected.
            string server = AppConfig.getValue("evn");
            if (server.Equals("prod"))
            {
                ServerComboBox.SelectedIndex = 1;
            }
            else if (server.Equals("intest"))
            {
                ServerComboBox.SelectedIndex = 0;
            }

            string com = AppConfig.getValue("comm");
            foreach (var kvp in comList)
            {
                if (kvp.Value.Equals(com))
                {
                    // A stored port that is not in the current port list leaves the port box
                    // unselected.
                    COMComboBox.SelectedIndex = kvp.Key;
                    break;
                }
            }
        }

        private void initServerList() {
            serverList.Add(0, "测试环境");
            serverList.Add(1, "正式环境");
            ServerComboBox.ItemsSource = serverList;
        }

        private void initCOMList()
        {
            string[] portNames = SerialPort.GetPortNames();

            for (int i = 0; i < portNames.Length; i++)
            {
                comList.Add(i, portNames[i]);
            }
            COMComboBox.ItemsSource = comList;
        }

        void ServerSelection_Changed(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, which matches no key, so serverType
            // keeps its last value.
            foreach (KeyValuePair<int, string> pair in serverList)
            {
                if (pair.Key == ServerComboBox.SelectedIndex)
                {
                    serverType = pair.Value;
                    break;
                }
            }
        }

        void ComSelection_Changed(object sender, RoutedEventArgs e)
        {
            foreach (KeyValuePair<int, string> pair in comList)
            {
                if (pair.Key == COMComboBox.SelectedIndex)
                {
                    comNum = pair.Value;
                    break;
                }
            }
        }

        public static void ShowDialog(Window owner)
        {
            Grid grid = new Grid();
            grid.Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
            // Detaching the content first lets it be placed in the container, with the
            // half-transparent black grid added after it so the grid draws on top.
            UIElement element = owner.Content as UIElement;
            owner.Content = null;
            Grid container = new Grid();
            container.Children.Add(element);
            container.Children.Add(grid);
            owner.Content = container;

            SettingBox settingBox = new SettingBox();
            settingBox.Owner = owner;
            // Blocks until the dialog closes.
            settingBox.ShowDialog();
        }

        private void CloseSettingBox(object sender, MouseEventArgs e)
        {
            HideSettingDialog();
        }

        private void SettingSave_Click(Object sender,RoutedEventArgs s) {
            // Only the two known labels are converted; any other value, including an empty string,
            // is stored as is.
            if (serverType.Equals("正式环境")) {
                serverType = "prod";
            } else if (serverType.Equals("测试环境")) {
                serverType = "intest";
            }
            // Read before writing so the old and new environments can be compared below.
            var oldserver = AppConfig.getValue("evn");
            AppConfig.setValue("evn", serverType);
            AppConfig.setValue("comm", comNum);

            // 设置环境改变
            if (!oldserver.Equals(serverType))
            {
                // Config is reloaded, and a logged-in owner switched, only when the environment
                // value changed; a port-only change just saves.
                Singleton.GetInstance().loadAppConfig();
                if (Singleton.GetInstance().isLogin)
                    (Owner as MainWindow).switchServer();
            }

            HideSettingDialog();
        }

        private void HideSettingDialog()
        {
            Grid container = Owner.Content as Grid;
            // Child 0 is the original content added first by ShowDialog; removing it from the
            // container lets it become the owner's content again.
            UIElement element = VisualTreeHelper.GetChild(container, 0) as UIElement;
            container.Children.Remove(element);
            Owner.Content = element;
            Close();
        }
    }
}
