/*
 * Shows a wait window with a tip text, an OK button and a spinning hourglass image, optionally
 * laid over an owning MainWindow. Each constructor loads the XAML, applies one InitDialog
 * overload, then hooks Loaded, where the start time is recorded and, when an owner exists, the
 * window is placed over it and the image rotated. The tip is either fixed text or bound to a named
 * property of a supplied context object. CloseWindow uses the recorded start time to keep the
 * window open for at least _durationTime before closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using UiLibrary;
using LangLibrary;
using BelteTor;
using System.Windows.Media;
using ToolLibrary;

namespace CaldeLor.WPFWindows {
	/// <summary>
	/// WndWait.xaml 的交互逻辑
	/// </summary>
	public partial class WndWait : Window {
		/// <summary>
		/// Chooses between a dark translucent backdrop (alpha 160) and an almost transparent one
		/// (alpha 1), and whether Loaded sizes the window to the owner; true by default for the
		/// parameterless constructor.
		/// </summary>
		private bool _showDialog = true;
		public WndWait() {
			this.InitializeComponent();
			InitDialog();
			this.Loaded += new RoutedEventHandler(WaitDlg_Loaded);
		}

		public WndWait(MainWindow mainWindow, string tips, bool showDialog) {
			this.InitializeComponent();
			InitDialog(mainWindow, tips, showDialog);
			this.Loaded += new RoutedEventHandler(WaitDlg_Loaded);
		}

		public WndWait(MainWindow mainWindow, object context, string contextName, bool showDialog) {
			this.InitializeComponent();
			InitDialog(mainWindow, context, contextName, showDialog);
			this.Loaded += new RoutedEventHandler(WaitDlg_Loaded);
		}

		/// <summary>
		/// Stays null with the parameterless constructor, in which case Loaded only records the
		/// start time.
		/// </summary>
		private MainWindow _mainWindow;
		private void WaitDlg_SourceInitialized(object sender, EventArgs e) {
         
		}

		/// <summary>
		/// Minimum display time enforced by CloseWindow, in the units TimerEx reports.
		/// </summary>
		private const int _durationTime = 200;
		private long _timeStart;
		private void WaitDlg_Loaded(object sender, RoutedEventArgs e) {
			if (_mainWindow != null) {
				if (_showDialog) {
					this.Width = _mainWindow.Width;
					this.Height = _mainWindow.Height;
					// Width and height were just copied from the owner, so the offset is
					// (ActualWidth minus Width) halved, e.g. 0 when they match, which lays the
					// window exactly over the owner.
					this.Left = _mainWindow.Left + (this._mainWindow.ActualWidth - this.Width) / 2;
					this.Top = _mainWindow.Top + (this._mainWindow.ActualHeight - this.Height) / 2;
				}
				// Taking the stamp on Loaded rather than in the constructor makes the minimum
				// display time count from when the window is loaded.
				TimerEx.GetCurrentTime(out _timeStart);
				// Rotates imgWait from 0 to 360 over one second, only when an owner is present.
				AnimationEffect.RoateEasingAnimationShow(
							this.imgWait,
							0,
							360,
							1,
							TimeSpan.FromSeconds(1));
			} else {
				TimerEx.GetCurrentTime(out _timeStart);
			}
		}

		private void WaitDlg_ContentRendered(object sender, EventArgs e) {
		}

		private void InitDialog() {
			this.Opacity = 0;

			this.gdMain.Background = this._showDialog ? new SolidColorBrush(Color.FromArgb(160, 0, 0, 0)) : new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
			this.tbTip.Foreground = new SolidColorBrush(Global.COLOR_THEME);
			this.ShowInTaskbar = false
				;this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
			this.btnOK.Content = Global.CurrentLang.GetString(LangIndex.IDS_OK);
		}

		private void InitDialog(MainWindow win, string tips, bool showDialog) {
			this._mainWindow = win;
			this.Owner = win;
			this._showDialog = showDialog;
			this.gdMain.Background = this._showDialog ? new SolidColorBrush(Color.FromArgb(160, 0, 0, 0)) : new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
			this.tbTip.Foreground = new SolidColorBrush(Global.COLOR_THEME);
			this.tbTip.Text = tips;
			this.ShowInTaskbar = false;
			// Initial placement centres on the owner; Loaded then moves the window over the owner
			// when _showDialog is true.
			this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
			this.btnOK.Content = Global.CurrentLang.GetString(LangIndex.IDS_OK);
			this.imgWait.Source = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE("/images/Hourglass_Yellow.png")));
		}
		private void InitDialog(MainWindow win, object context, string contexName,bool showDialog) {
			this._mainWindow = win;
			this.Owner = win;
			this._showDialog = showDialog;
			this.gdMain.Background = this._showDialog ? new SolidColorBrush(Color.FromArgb(160, 0, 0, 0)) : new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
			this.tbTip.Foreground = new SolidColorBrush(Global.COLOR_THEME);
			// The tip text comes from a binding to the property named contexName on context, so
			// the tip follows that property's value.
			this.tbTip.DataContext = context;
			Binding b = new Binding(contexName);
			this.tbTip.SetBinding(TextBlock.TextProperty, b);
			this.ShowInTaskbar = false;
			this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
			this.btnOK.Content = Global.CurrentLang.GetString(LangIndex.IDS_OK);
			this.imgWait.Source = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE("/images/Hourglass_Yellow.png")));
		}


		private void btnOK_Click(object sender, RoutedEventArgs e) {
			this.Close();
		}

		/// <summary>
		/// Pads the close so the window stays up at least _durationTime: with 50 elapsed it delays
		/// 150 before closing, and with 250 elapsed it closes at once.
		/// </summary>
		public void CloseWindow() {
			int timeDelay;
			TimerEx.GetTimeCost(_timeStart, out timeDelay);
			if (_durationTime - timeDelay > 0) {
				TimerEx.Delay(_durationTime - timeDelay);
			}
			this.Close();
		}
		private void QuitWindowAnimation_Completed(object sender, EventArgs e) {
			this.Close();
		}

		private void CloseWindowAnimation_Completed(object sender, EventArgs e) {
			this.Close();
		}
	} // end of class
} // end of namespace
