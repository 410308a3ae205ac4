/*
 * Keeps one shared object for the whole process, holding the HTTP client and base address, login
 * and station fields, a toast notifier and a serial card-reader handle. GetInstance creates it on
 * first use, and its constructor calls loadAppConfig to choose the server from the "evn" and
 * "host" settings. ReadCard reopens the serial port through functions looked up in Module.dll,
 * reads a 4-byte card ID and returns it as a decimal string. On failure it shows an error through
 * notifier and returns null, so notifier must be assigned before a read.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Windows;
using ToastNotifications;
using ToastNotifications.Lifetime;
using ToastNotifications.Position;
using ToastNotifications.Displayer;
using ToastNotifications.Messages;

namespace CydeVo
{
    class Singleton
    {
        
        private static readonly object locker = new object();
        private static Singleton uniqueInstance;
        public HttpClient client { get; set; }
        public string userId { get; set; }
        public string username { get; set; }
        public string stationId { get; set; }
        public string stationName { get; set; }
        public bool isLogin = false;
        public IntPtr hComHandle { get; set; }
        public string host { get; set; }
        public Notifier notifier { get; set; }
        DllInvoke dll = new DllInvoke("Module.dll");
        private Singleton()
        {
            loadAppConfig();
            hComHandle = IntPtr.Zero;
        }
        public void loadAppConfig()
        {
            string evn = AppConfig.getValue("evn");
            string baseAddress = "https://iccard.cardservice.example/";
            // Only "intest" selects the test server; any other value keeps the production address.
            if (evn.Equals("intest"))
            {
                baseAddress = "http://test-site.cardservice.example/";
            }
            // An optional "host" setting, such as a card service on this machine, takes the place
            // of the evn server.
            string configuredHost = AppConfig.getValue("host");
            if (!string.IsNullOrEmpty(configuredHost))
            {
                baseAddress = configuredHost;
            }
            client = new HttpClient();
            client.BaseAddress = new Uri(baseAddress);
            host = baseAddress;
        }

        public static Singleton GetInstance()
        {

            // The outer check skips the lock once the instance exists; the inner check stops two
            // threads that both passed the outer check from each creating an instance.
            if (uniqueInstance == null)
            {
                //只有第一次会new Singleton()
                lock (locker)
                {
                    if (uniqueInstance == null)
                    {
                        uniqueInstance = new Singleton();
                    }

                }
            }
            return uniqueInstance;
        }
        public delegate int CommClose(IntPtr hComHandle);

        public delegate IntPtr CommOpen(string a, int b);

        public delegate int GetCardID(IntPtr hComHandle, byte[] _CardID);


        private bool CommOpenWithBaut()
        {
            // Closes the handle from an earlier read so each call opens the port fresh; the handle
            // starts at IntPtr.Zero, so the first call skips this.
            if (hComHandle.ToInt32() > 0)
            {
                CommClose commClose = dll.Invoke("CommClose", typeof(CommClose)) as CommClose;
                commClose(hComHandle);
            }
            CommOpen commOpen = dll.Invoke("CommOpenWithBaut", typeof(CommOpen)) as CommOpen;
            // The "\\.\" prefix makes a Windows device path from the configured port name, opened
            // at 9600 baud.
            hComHandle = commOpen("\\\\.\\" + AppConfig.getValue("comm"), 9600);
            return hComHandle.ToInt32() > 0;
        }
        public string ReadCard()
        {
            if (CommOpenWithBaut())
            {
                GetCardID getCardID = dll.Invoke("RF_GetCardID", typeof(GetCardID)) as GetCardID;
                byte[] _CardID = new byte[4];
                int i = getCardID(hComHandle, _CardID);
                if (i == 0)
                {
                    // Combines the bytes with the first as most significant, e.g.
                    // 0x12,0x34,0x56,0x78 gives 305419896; for 0x80,0,0,0 the int product wraps to
                    // -2147483648 and the UInt32 cast gives 2147483648.
                    return ((UInt32)(_CardID[0] * 256 * 256 * 256 + _CardID[1] * 256 * 256 + _CardID[2] * 256 + _CardID[3])).ToString();
                }
                else if (i == -1)
                {
                    this.notifier.ShowError("通信失败");
                }
                else if (i == 0x45)
                {
                    this.notifier.ShowError("卡机内无卡");
                }
                else if (i == 0x4E)
                {
                    this.notifier.ShowError("卡机内无卡");
                }
                else
                {
                    this.notifier.ShowError("读卡失败，原因未知。");
                }

            }
            else
            {
                this.notifier.ShowError("串口不可用，请重新设置。");
            }
            // Every failure path ends here after showing its toast.
            return null;
        }
    }
}
