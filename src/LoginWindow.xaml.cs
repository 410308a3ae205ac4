/*
 * The settings image opens the settings dialog, and the login button handles the login. The button
 * checks that both fields are filled, then sends the user name and the RSA-encrypted password as a
 * form to admin/login on the shared HTTP client. It reads the reply as a Message holding a string
 * dictionary. On success it stores the user, the station and the login flag on the Singleton for
 * the rest of the program, opens the main window and closes this one. Any failure shows a message
 * box instead.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Windows;
using System.Windows.Input;
using CydeVo.dialog.HyMessageBox;
using CydeVo.module;

namespace CydeVo
{
    /// <summary>
    /// The start window: the operator logs in here, and may change the settings first.
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
        }

        private void LoginSettingImg_Click(object sender, MouseEventArgs e)
        {
            SettingBox.ShowDialog(this);
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            // An empty user name or password stops here, before any request is made.
            if (UserNameTxt.Text.Length == 0 || PasswordTxt.Password.Length == 0)
            {
                HyMessageBox.ShowDialog("登录", "请输入用户名和密码", this);
                return;
            }
            // The password is sent RSA-encrypted, like the program's other private values.
            var formData = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "username", UserNameTxt.Text },
                    { "password", new RSA().Encrypt(PasswordTxt.Password) }
                }
            );
            PostLogin(formData);
        }

        private async void PostLogin(FormUrlEncodedContent formData)
        {
            // The button stays disabled while the request runs, so a second click can't send
            // another login. The failure path and the normal path below both turn it back on.
            BtnLogin.IsEnabled = false;
            Message<Dictionary<string, string>> msg;
            try
            {
                var response = await Singleton.GetInstance().client.PostAsync("admin/login", formData);
                msg = await response.Content.ReadAsAsync<Message<Dictionary<string, string>>>(
                    new[] { new JsonMediaTypeFormatter() });
            }
            catch (Exception)
            {
                BtnLogin.IsEnabled = true;
                HyMessageBox.ShowDialog("登录失败", "网络请求失败", this);
                return;
            }
            BtnLogin.IsEnabled = true;
            // Any type other than "success" counts as a refusal, and the reply's content is shown
            // as the reason.
            if (msg.type != "success")
            {
                HyMessageBox.ShowDialog("登录失败", msg.content, this);
                return;
            }
            Singleton singleton = Singleton.GetInstance();
            singleton.userId = msg.result["userId"];
            singleton.username = msg.result["username"];
            singleton.stationId = msg.result["stationId"];
            singleton.stationName = msg.result["stationName"];
            singleton.isLogin = true;
            new MainWindow().Show();
            Close();
        }
    }
}
