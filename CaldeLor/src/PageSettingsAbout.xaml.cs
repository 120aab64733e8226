/*
 * Builds the about page from localised captions, shows link buttons whose icons and text colour
 * follow the current light or dark mode, and draws the dividers between them in the theme colour.
 * The captions and dividers are set once in the constructor, while the icons and colours are
 * chosen again on every Load. Two buttons open web pages in the default browser, and one opens a
 * QR code dialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using UiLibrary;
using UiLibrary;

namespace CaldeLor
{
	public partial class PageSettingsAbout : NavigationPage
	{
		#region Construction and destructor
		public PageSettingsAbout()
		{
			InitializeComponent();
			InitPage();

			// The theme is read on each Load rather than only in the constructor, so returning to
			// the page after a theme switch shows the matching icons.
			this.Loaded += PageSettingsAbout_Loaded;
			this.Unloaded += PageSettingsAbout_Unloaded;
		}
		private void PageSettingsAbout_Loaded(object sender, RoutedEventArgs e)
		{
			ThemeChanged();
		}
		private void PageSettingsAbout_Unloaded(object sender, RoutedEventArgs e)
		{
		}
		public override void PreInit() { }

		#endregion

		#region Private methods

		private void InitPage()
		{
			// SetResourceReference keeps each caption tied to its resource key, so a language
			// switch updates the text without rebuilding the page.
			btnWebset.SetResourceReference(Page.ContentProperty, "LangKey.OfficialWebsit");
			btnWechat.SetResourceReference(Page.ContentProperty, "LangKey.OfficialWechat");
			btnWeibo.SetResourceReference(Page.ContentProperty, "LangKey.SinaWeibo");
			lbCopyright.SetResourceReference(Page.ContentProperty, "LangKey.CopyrightLanbeRio");

			// All three dividers share this one brush, and it is set only here, so they keep the
			// colour that applied when the page was built.
			Brush brush = new SolidColorBrush(Global.COLOR_THEME);
			divider01.Background = divider02.Background = divider03.Background = brush;
		}
		private void ThemeChanged()
		{
			// Tag holds the icon path for each button. Light mode picks the White icons and white
			// text, and any other mode picks the Black set.
			if (Global.theme.Mode == ThemeColorIndex.Light)
			{
				btnWebset.Tag = "/Images/Link/Webset_White.png";
				btnTelephone.Tag = "/Images/Link/Telephone_White.png";
				btnWechat.Tag = "/Images/Link/Wechat_White.png";
				btnWeibo.Tag = "/Images/Link/Weibo_White.png";

				Brush brush = new SolidColorBrush(Global.COLOR_WHITE);
				btnWebset.Foreground = btnTelephone.Foreground = btnWechat.Foreground = btnWeibo.Foreground = lbCopyright.Foreground = brush;
			}
			else
			{
				btnWebset.Tag = "/Images/Link/Webset_Black.png";
				btnTelephone.Tag = "/Images/Link/Telephone_Black.png";
				btnWechat.Tag = "/Images/Link/Wechat_Black.png";
				btnWeibo.Tag = "/Images/Link/Weibo_Black.png";

				Brush brush = new SolidColorBrush(Global.COLOR_BLACK);
				btnWebset.Foreground = btnTelephone.Foreground = btnWechat.Foreground = btnWeibo.Foreground = lbCopyright.Foreground = brush;
			}
		}

		#endregion

		#region Event Handler
		private void btnWebset_Click(object sender, RoutedEventArgs e)
		{
			// On .NET Framework, UseShellExecute defaults to true, so the shell opens the URL in
			// the default browser.
			System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo
			{
				FileName = "https://www.vendor.example/",
			};
			System.Diagnostics.Process proc = new System.Diagnostics.Process
			{
				StartInfo = psi
			};
			proc.Start();
		}
		private void btnWechat_Click(object sender, RoutedEventArgs e)
		{
			// Setting Owner keeps the dialog above the main window and closes it with that window.
			// Show is modeless, so the page stays usable while the dialog is open.
			QRCodeDlg frmQRCode = new QRCodeDlg
			{
				ShowInTaskbar = false,
				Owner = Global.MainWndHadle,
			};

			frmQRCode.Show();
		}
		private void btnWeibo_Click(object sender, RoutedEventArgs e)
		{
			System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo
			{
				FileName = "https://social.example/p/0000000000000000/home",
			};
			System.Diagnostics.Process proc = new System.Diagnostics.Process
			{
				StartInfo = psi
			};
			proc.Start();
		}

		#endregion
	}
}
