/*
 * Shows a fixed QR code image centered on its owner and closes itself once it loses activation.
 * The close is posted back to the application dispatcher from a short-lived thread, not run inside
 * the Deactivated event.
 */
using System;

using System.Windows;
using System.Windows.Media.Imaging;
using System.Threading;

namespace CaldeLor
{
    /// <summary>
    /// QRCodeDlg.xaml 的交互逻辑
    /// </summary>
    public partial class QRCodeDlg : Window
    {
        public QRCodeDlg()
        {
            InitializeComponent();

            InitDialog();

            this.Loaded += QRCodeDlg_Loaded;

            this.Deactivated += QRCodeDlg_Deactivated;
        }

        private void QRCodeDlg_Loaded(object sender, RoutedEventArgs e)
        {
        }

#pragma warning disable CS0618 // 类型或成员已过时
        void QRCodeDlg_Deactivated(object sender, EventArgs e)
        {
            // Unsubscribing first means a later deactivation, before the queued close runs, starts
            // no further thread.
            Deactivated -= QRCodeDlg_Deactivated;
            Thread closeThead = new Thread(ThreadClose);
            closeThead.Start();
        }
#pragma warning restore CS0618 // 类型或成员已过时

        private void ThreadClose()
        {
            // BeginInvoke only queues the call, so Close runs later on the UI thread; the window
            // may only be touched on the thread that owns it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Close();
            }));
        }

        void InitDialog()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            imgQR.Source = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE(@"/Images/Link/WechatQRCode_LanbeRio.png")));
        }
    }
}
