/*
 * Shows a splash window that starts a spinner shortly after loading and, when CloseWindow is
 * called, stays visible for at least _durationTime before fading out over 1000 ms and closing.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Dialogs
{
	/// <summary>
	/// SplashDlg.xaml 的交互逻辑
	/// </summary>
	public partial class SplashDlg : Window
	{
		private const int _durationTime = 2000;	//动画运行时间
		private Int64 _timeStart;               //计时开始时间

		public SplashDlg()
		{
			InitializeComponent();
			SourceInitialized += SplashDlg_SourceInitialized;
			Loaded += SplashDlg_Loaded;
			ContentRendered += SplashDlg_ContentRendered;
		}

		private void SplashDlg_SourceInitialized(object sender, EventArgs e)
		{
		}

		private void SplashDlg_Loaded(object sender, RoutedEventArgs e)
		{
			ToolLibrary.TimerEx.GetCurrentTime(out _timeStart);

			// The spinner starts from a background task after a 100 ms sleep and goes through
			// Dispatcher.Invoke, since WPF elements may only be touched on their owning thread.
			Task.Run(new Action(() =>
			{
				System.Threading.Thread.Sleep(100);
				this.Dispatcher.Invoke(new Action(() =>
				{
					UiLibrary.AnimationEffect.RoateEasingAnimationShow(imgWait, 0, 360, 1, TimeSpan.FromSeconds(1), null);
				}));
			}));
		}

		private void SplashDlg_ContentRendered(object sender, EventArgs e)
		{
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		public void CloseWindow()
		{
			int costtime;
			ToolLibrary.TimerEx.GetTimeCost(_timeStart, out costtime, false);
			// Pads the visible time: with 1500 elapsed it waits 500 more, and at 2000 or beyond it
			// fades at once.
			if(_durationTime - costtime >0)
				ToolLibrary.TimerEx.Delay(_durationTime - costtime);

			imgWait.Visibility = Visibility.Hidden;
			UiLibrary.AnimationEffect.OpacityAnimationShow(this, 1.0, 0.0, 1000, CloseWindowAnimation_Completed);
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
