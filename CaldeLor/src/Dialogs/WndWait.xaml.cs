/*
 * Shows a wait window with a tip and, when a main window is given, a spinner over that window
 * until CloseWindow is called. The constructors differ in where the tip comes from: fixed text, or
 * a binding to a named property of a context object. The parameterless one sets no owner, keeps
 * the dimmed backdrop, starts at Opacity 0 and centres on screen. CloseWindow keeps the window up
 * for at least _durationTime from loading before it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldeLor.Dialogs
{
	/// <summary>
	/// WndWait.xaml 的交互逻辑
	/// </summary>
	public partial class WndWait : Window
	{
		private MainWindow _mainWindow;
		
		/// <summary>
		/// True gives a dimmed backdrop and, with an owner, sizing to cover it; false gives an
		/// almost transparent backdrop with alpha 0x01.
		/// </summary>
		private bool _showDialog = true;

		private const int _durationTime = 200;	//动画运行时间  毫秒
		private Int64 _timeStart;               //计时开始时间

		public WndWait()
		{
			InitializeComponent();
			InitDialog();
			Loaded += WaitDlg_Loaded;
		}

		public WndWait(MainWindow mainWindow, string tips, bool showDialog)
		{
			InitializeComponent();
			InitDialog(mainWindow, tips, showDialog);
			Loaded += WaitDlg_Loaded;
		}

		public WndWait(MainWindow mainWindow, object context, string contextName, bool showDialog)
		{
			InitializeComponent();
			InitDialog(mainWindow, context, contextName, showDialog);
			Loaded += WaitDlg_Loaded;
		}

		private void WaitDlg_SourceInitialized(object sender, EventArgs e)
		{
		}

		private void WaitDlg_Loaded(object sender, RoutedEventArgs e)
		{
			if (null != _mainWindow)
			{
				if (_showDialog)
				{
					// Matches the owner's size and centres on it; when the sizes are equal the
					// offsets are zero, so Left and Top equal the owner's.
					this.Width = _mainWindow.Width;
					this.Height = _mainWindow.Height;
					Left = _mainWindow.Left + (_mainWindow.ActualWidth - Width) / 2;
					Top = _mainWindow.Top + (_mainWindow.ActualHeight - Height) / 2;
				}

				#region 显示动画指针
				ToolLibrary.TimerEx.GetCurrentTime(out _timeStart);

				UiLibrary.AnimationEffect.RoateEasingAnimationShow(imgWait, 0, 360, 1, TimeSpan.FromSeconds(1), null);
				#endregion
			}
			else
			{
				// Without a main window no spinner starts; only the start time is recorded for
				// CloseWindow.
				ToolLibrary.TimerEx.GetCurrentTime(out _timeStart);
			}
		}

		private void WaitDlg_ContentRendered(object sender, EventArgs e)
		{
		}

		private void InitDialog()
		{
			Opacity = 0.0;

			gdMain.Background = _showDialog ? new SolidColorBrush(Color.FromArgb(0xA0, 0, 0, 0)) : new SolidColorBrush(Color.FromArgb(0x01, 0, 0, 0));
			tbTip.Foreground = new SolidColorBrush(Global.COLOR_THEME);
			ShowInTaskbar = false;
			WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}

		private void InitDialog(MainWindow win, string tips, bool showDialog)
		{
			_mainWindow = win;
			Owner = win;
			_showDialog = showDialog;
			gdMain.Background = _showDialog ? new SolidColorBrush(Color.FromArgb(0xA0, 0, 0, 0)) : new SolidColorBrush(Color.FromArgb(0x01, 0, 0, 0));
			tbTip.Foreground = new SolidColorBrush(Global.COLOR_THEME);
			tbTip.Text = tips;

			ShowInTaskbar = false;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}

		private void InitDialog(MainWindow win, object context, string contexName, bool showDialog)
		{
			_mainWindow = win;
			_showDialog = showDialog;
			Owner = win;
			gdMain.Background = _showDialog ? new SolidColorBrush(Color.FromArgb(0xA0, 0, 0, 0)) : new SolidColorBrush(Color.FromArgb(0x01, 0, 0, 0));
			tbTip.Foreground = new SolidColorBrush(Global.COLOR_THEME);
			tbTip.DataContext = context;
			// The path contexName is resolved against context, so the tip follows later changes
			// when context raises property-change notifications.
			System.Windows.Data.Binding binding = new System.Windows.Data.Binding(contexName);
			tbTip.SetBinding(TextBlock.TextProperty, binding);

			ShowInTaskbar = false;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		public void CloseWindow()
		{
			int costtime;
			ToolLibrary.TimerEx.GetTimeCost(_timeStart, out costtime, false);
			// Waits out the rest of the 200 ms minimum: closed 50 after loading, it waits 150 more
			// before closing.
			if (_durationTime - costtime > 0)
				ToolLibrary.TimerEx.Delay(_durationTime - costtime);
			Close();
		}

		


		private void QuitWindowAnimation_Completed(object sender, EventArgs e)
		{
			Close();
		}

		private void CloseWindowAnimation_Completed(object sender, EventArgs e)
		{
			Close();
		}
	}
}
