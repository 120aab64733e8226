/*
 * Runs a dialog that walks the user through manual sensor calibration of the current device as a
 * small state machine held in _caliStutas. The start button moves the dialog from Ready or Fail to
 * Prepare, where a red point blinks. Raw mouse input from MainWindow's static events drives the
 * rest. A left-button press in Prepare sends command 0x02 and enters Begin, and movement reports
 * are then counted. A second press sends 0x03, polls the result and ends in Succeeded or Fail,
 * while closing during Begin sends 0x04 instead and restores the LED effect and battery polling
 * that Begin suspended.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BelteTor;

namespace CaldeLor.Dialogs
{
	/// <summary>
	/// SensorCalibratieDlg.xaml 的交互逻辑
	/// </summary>
	public partial class SensorCalibratieDlg : Window
	{
		/// <summary>
		/// Dialog stages; SetUiStutas has no branch for Cancel, so entering it only changes the
		/// stored stage and leaves the controls as they were.
		/// </summary>
		private enum CalibrationStutas
		{
			//初始状态
			Ready,
			//按下开始按钮, 准备进行校准数据
			Prepare,
			//按下鼠标左键, 开始进行校准数据
			Begin,
			//校准数据成功
			Succeeded,
			//校准数据失败
			Fail,
			//校准过程被人为中断
			Cancel,
		}

		MainWindow _mainWindow;
		DeviceBase _currentDevice;
		CalibrationStutas _caliStutas;
		/// <summary>
		/// Movement reports counted while in Begin; it is reset on each entry to Begin and must
		/// exceed MIN_CALIBRATION_DATA before the second click attempts the read-back.
		/// </summary>
		int _mouseDataCount;

		/// <summary>
		/// Filled only by a successful read-back: the ParamLength bytes that follow the status byte
		/// of the device reply.
		/// </summary>
		public byte[] CaliData;
		/// <summary>
		/// Copied from tbxName only when the dialog closes with a true result.
		/// </summary>
		public string TemplateName;

		/// <summary>
		/// With 10, at least 11 counted movement reports are needed; the non-zero checks on it also
		/// switch the mouse filter on and off around the Begin stage.
		/// </summary>
		private readonly int MIN_CALIBRATION_DATA = 10;
		private Storyboard _storyboardMouseMove = new Storyboard();

		public SensorCalibratieDlg(MainWindow mainWindow, DeviceBase device, string name)
		{
			InitializeComponent();
			InitDialog(mainWindow, device, name);
			Loaded += SensorCalibratieDlg_Loaded;
			Unloaded += SensorCalibratieDlg_Unloaded;
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
		}

		private void SensorCalibratieDlg_Loaded(object sender, RoutedEventArgs e)
		{
			// Subscribed on Loaded and removed on Unloaded so the static events stop calling into
			// this window once it leaves the tree.
			MainWindow.MouseCalibrateDataArrived += MouseDataArrived;
			MainWindow.KbdDataArrived += KeyboardDataArrived;
		}


		private void SensorCalibratieDlg_Unloaded(object sender, RoutedEventArgs e)
		{
			MainWindow.MouseCalibrateDataArrived -= MouseDataArrived;
			MainWindow.KbdDataArrived -= KeyboardDataArrived;
		}


		private void InitDialog(MainWindow mainWindow, DeviceBase device, string name)
		{
			_mainWindow = mainWindow;
			_currentDevice = device;
			tbxName.Text = name;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;

			btnClose.SetResourceReference(UiLibrary.OneImageButtonEx.HoverColorProperty, "Theme.Color.SecondBackground");
			btnClose.SetResourceReference(UiLibrary.ImageButtonBase.TipBackColorProperty, "Theme.Color.ThirdBackground");
			btnClose.SetResourceReference(UiLibrary.OneImageButton.ForegroundProperty, "Theme.Color.Foreground");

			SetUiStutas(CalibrationStutas.Ready);
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			// The close button plays a 250 ms scale animation and only then runs the cancel
			// handling and sets the false result.
			UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, TimeSpan.FromMilliseconds(250), CloseWindowScaleAnimation_Completed);
		}

		private void QuitWindowScaleAnimation_Completed(object sender, EventArgs e)
		{
			TemplateName = tbxName.Text;
			// Setting DialogResult closes a window shown with ShowDialog; the caller can then read
			// CaliData and TemplateName.
			this.DialogResult = true;
		}

		private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
		{
			// Only an interrupted Begin stage needs undoing; in other stages nothing has been sent
			// to the device or suspended.
			if (CalibrationStutas.Begin == _caliStutas)
			{
				SetUiStutas(CalibrationStutas.Cancel);
				if (0 != MIN_CALIBRATION_DATA)
				{
					DataSource.SetMouseFileter(false);
				}
				StopMouseImageMoveAnimation();
				ISensorCalibrate iSensorCalibrate = _currentDevice as ISensorCalibrate;
				if (null != iSensorCalibrate)
				{
					// Command buffers hold one byte ahead of the ParamLength parameter bytes, the
					// same layout the read-back in ParseMouseData uses.
					byte[] cailPara = new byte[iSensorCalibrate.ParamLength + 1];
					SensorCalibrateInterface.SetSensorManualCalibration(iSensorCalibrate, 0x04, cailPara);
				}
				if (_currentDevice.IsSupportLed)
				{
					LedController.StartLedEffect(null, null);
				}
				if (_currentDevice is IBattery)
				{
					Global.MainWndHadle.SetGetBatteryThread(true);
				}
			}
			this.DialogResult = false;
		}

		private void btnCalibrate_Click(object sender, RoutedEventArgs e)
		{
			// Prepare and Begin hide the button by setting its height to 0, so clicks arrive only
			// in Ready, Fail and Succeeded; in Fail the button shows the cancel text but starts a
			// new Prepare round.
			if (CalibrationStutas.Ready == _caliStutas || CalibrationStutas.Fail == _caliStutas)
			{
				SetUiStutas(CalibrationStutas.Prepare);
				SetRedPointOpacityAnimation();
			}
			else if (CalibrationStutas.Succeeded == _caliStutas)
			{
				UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, TimeSpan.FromMilliseconds(250), QuitWindowScaleAnimation_Completed);
			}
		}

		/// <summary>
		/// Blinks the red point: each 800 ms fade runs toward the opposite of the current opacity
		/// and chains back into this handler while the stage stays Prepare; any other stage ends
		/// the chain with a 20 ms fade to 0.
		/// </summary>
		private void OpacityAnimation_Completed(object sender, EventArgs e)
		{
			System.Windows.UIElement element = this.redPoint;

			if (CalibrationStutas.Prepare == _caliStutas)
			{
				double from, to;
				// The 0.5 threshold picks the direction: after a fade to 1 the next runs 1 to 0,
				// and after a fade to 0 the next runs 0 to 1.
				if (element.Opacity < 0.5)
				{
					from = 0.0;
					to = 1.0;
				}
				else
				{
					from = 1.0;
					to = 0.0;
				}
				UiLibrary.AnimationEffect.OpacityAnimationShow(element, from, to, 800.0, OpacityAnimation_Completed);
			}
			else
			{
				UiLibrary.AnimationEffect.OpacityAnimationShow(element, 0.0, 0.0, 20.0, null);
			}
		}

		private void SetRedPointOpacityAnimation()
		{
			// A 20 ms hold at full opacity whose completion starts the blink loop in
			// OpacityAnimation_Completed.
			UiLibrary.AnimationEffect.OpacityAnimationShow(this.redPoint, 1.0, 1.0, 20.0, OpacityAnimation_Completed);
		}


		private void StartMouseImageMoveAnimation()
		{
			if (null == _storyboardMouseMove)
			{
				_storyboardMouseMove = new Storyboard();
			}
			// Keyframes and the Completed handler are built only while the storyboard is empty, so
			// restarts from MouseImageMove_Completed reuse them and the handler is attached once.
			if (0 == _storyboardMouseMove.Children.Count)
			{
				DoubleAnimationUsingKeyFrames doubleAnimationHZ = new DoubleAnimationUsingKeyFrames();
				DoubleAnimationUsingKeyFrames doubleAnimationV = new DoubleAnimationUsingKeyFrames();


				const int ROW = 11;
				// Both tracks share 11 key times 600 ms apart, so each index pairs a Left with a
				// Top: the image sweeps rows at Top 0, 100 and 200 across Left 0 to 380, then
				// zigzags back to Left 0 in steps of 76, 6600 ms in total.
				double[] hzValue = { 0, 380, 0, 380, 0, 380, 304, 228, 152, 76, 0 };
				double[] vValue = { 0, 0, 100, 100, 200, 200, 0, 200, 0, 200, 0 };

				doubleAnimationHZ.Duration = new Duration(TimeSpan.FromMilliseconds(600 * ROW));
				doubleAnimationV.Duration = new Duration(TimeSpan.FromMilliseconds(600 * ROW));

				LinearDoubleKeyFrame[] linearDoubleKeyFramesHZ = new LinearDoubleKeyFrame[ROW];
				for (int ii=0; ii<ROW; ii++)
				{
					linearDoubleKeyFramesHZ[ii] = new LinearDoubleKeyFrame();
					linearDoubleKeyFramesHZ[ii].KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(600 * (ii + 1)));
					linearDoubleKeyFramesHZ[ii].Value = hzValue[ii];
					doubleAnimationHZ.KeyFrames.Add(linearDoubleKeyFramesHZ[ii]);
				}

				LinearDoubleKeyFrame[] linearDoubleKeyFramesV = new LinearDoubleKeyFrame[ROW];
				for (int ii=0; ii<ROW; ii++)
				{
					linearDoubleKeyFramesV[ii] = new LinearDoubleKeyFrame();
					linearDoubleKeyFramesV[ii].KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(600 * (ii + 1)));
					linearDoubleKeyFramesV[ii].Value = vValue[ii];
					doubleAnimationV.KeyFrames.Add(linearDoubleKeyFramesV[ii]);
				}


				_storyboardMouseMove.Completed += MouseImageMove_Completed;
				_storyboardMouseMove.AutoReverse = false;
				Storyboard.SetTarget(doubleAnimationHZ, imgMouse);
				Storyboard.SetTargetProperty(doubleAnimationHZ, new PropertyPath(Canvas.LeftProperty));
				_storyboardMouseMove.Children.Add(doubleAnimationHZ);

				Storyboard.SetTarget(doubleAnimationV, imgMouse);
				Storyboard.SetTargetProperty(doubleAnimationV, new PropertyPath(Canvas.TopProperty));
				_storyboardMouseMove.Children.Add(doubleAnimationV);
			}

			_storyboardMouseMove.Begin();
		}

		private void StopMouseImageMoveAnimation()
		{
			if(null != _storyboardMouseMove && _storyboardMouseMove.Children.Count > 0)
			{
				_storyboardMouseMove.Stop();

				// Puts the image back at the canvas origin, where the path starts and ends.
				Canvas.SetLeft(imgMouse, 0.0);
				Canvas.SetTop(imgMouse, 0.0);
			}
		}

		private void MouseImageMove_Completed(object sender, EventArgs e)
		{
			// Loops the path for as long as calibration runs; once the stage leaves Begin the
			// chain ends.
			if (CalibrationStutas.Begin == _caliStutas)
			{
				StartMouseImageMoveAnimation();
			}
		}
		
		private void SetUiStutas(CalibrationStutas stutas)
		{
			_caliStutas = stutas;
			// Each stage sets the red point, the button height (0 hides it) and the tip text; the
			// button label changes only where the button is visible.
			if (CalibrationStutas.Ready == _caliStutas)
			{
				redPoint.Opacity = 0.0;
				btnCalibrate.Height = 30;
				btnCalibrate.Content = LangLibrary.Language.GetText(LangLibrary.LangKey.imgStart);
				tbCalibrate.Text = LangLibrary.Language.GetText(LangLibrary.LangKey.CALIBRATE_TIP_2_1);
			}
			else if (CalibrationStutas.Prepare == _caliStutas)
			{
				redPoint.Opacity = 1.0;
				btnCalibrate.Height = 0;
				tbCalibrate.Text = LangLibrary.Language.GetText(LangLibrary.LangKey.CALIBRATE_TIP_2_2);
			}
			else if (CalibrationStutas.Begin == _caliStutas)
			{
				redPoint.Opacity = 0.0;
				btnCalibrate.Height = 0;
				tbCalibrate.Text = LangLibrary.Language.GetText(LangLibrary.LangKey.CALIBRATE_TIP_2_3);
			}
			else if (CalibrationStutas.Succeeded == _caliStutas)
			{
				redPoint.Opacity = 0.0;
				btnCalibrate.Height = 30;
				btnCalibrate.Content = LangLibrary.Language.GetText(LangLibrary.LangKey.OK);
				tbCalibrate.Text = LangLibrary.Language.GetText(LangLibrary.LangKey.CALIBRATE_TIP_2_4);
			}
			else if (CalibrationStutas.Fail == _caliStutas)
			{
				redPoint.Opacity = 0.0;
				btnCalibrate.Height = 30;
				btnCalibrate.Content = LangLibrary.Language.GetText(LangLibrary.LangKey.CANCEL);
				tbCalibrate.Text = LangLibrary.Language.GetText(LangLibrary.LangKey.CALIBRATE_TIP_2_5);
			}
		}

		public IntPtr MouseDataArrived(MOUSE_INPUT_DATA data)
		{
			ParseMouseData(data);
			return System.IntPtr.Zero;
		}

		public IntPtr KeyboardDataArrived(int vk, int usageId, ushort flags)
		{
			ParseKeyboardData(vk, usageId, flags);
			return System.IntPtr.Zero;
		}

		/// <summary>
		/// 解析每个鼠标移动数据
		/// </summary>
		/// <param name="mouseData"></param>
		private void ParseMouseData(MOUSE_INPUT_DATA mouseData)
		{
			Int32 x = mouseData.LastX;
			Int32 y = mouseData.LastY;

			// Button presses are read only from reports with a zero X or Y; reports with both axes
			// non-zero count as movement instead.
			if (x == 0 || y == 0)
			{
				if ((mouseData.ButtonFlags & (UInt16)MOUSE_INPUT_DATA.RI_MOUSE.LEFT_BUTTON_DOWN) != 0)
				{
					Global.DebugString(string.Format("left button down , status={0}", _caliStutas));
					// First click: suspend LED effects and battery polling, reset the count, enter
					// Begin, send 0x02 and filter mouse input, then start the guide animation.
					if (CalibrationStutas.Prepare == _caliStutas) //第一次点击"开始"按钮
					{
						if (_currentDevice.IsSupportLed)
						{
							LedController.StopLedEffect();
						}
						if (_currentDevice is IBattery)
						{
							Global.MainWndHadle.SetGetBatteryThread(false);
						}
						_mouseDataCount = 0;
						SetUiStutas(CalibrationStutas.Begin);

						ISensorCalibrate iSensorCalibrate = _currentDevice as ISensorCalibrate;
						if (null != iSensorCalibrate)
						{
							byte[] cailPara = new byte[iSensorCalibrate.ParamLength + 1];
							SensorCalibrateInterface.SetSensorManualCalibration(iSensorCalibrate, 0x02, cailPara);
							if (0 != MIN_CALIBRATION_DATA)
							{
								DataSource.SetMouseFileter(true);
							}
						}

						StartMouseImageMoveAnimation();
					}
					else if (CalibrationStutas.Begin == _caliStutas)
					{
						if (0 != MIN_CALIBRATION_DATA)
						{
							DataSource.SetMouseFileter(false);
						}
						StopMouseImageMoveAnimation();
						// For example, 12 counted reports go on to the read-back, while 10 fall to
						// the else branch, which sends 0x04 and shows Fail.
						if (0==MIN_CALIBRATION_DATA || _mouseDataCount>MIN_CALIBRATION_DATA)
						{
							ISensorCalibrate iSensorCalibrate = _currentDevice as ISensorCalibrate;
							if (null != iSensorCalibrate)
							{
								byte[] cailPara = new byte[iSensorCalibrate.ParamLength + 1];
								bool ret = SensorCalibrateInterface.SetSensorManualCalibration(iSensorCalibrate, 0x03, cailPara);
								if (ret)
								{
									int count = 0;
									// Polls at most three times, 20 ms apart: a successful read
									// with status byte 1 ends at once; otherwise the loop stops
									// after the third read, and ret is true only when the last
									// read succeeded with status 1.
									do
									{
										ToolLibrary.TimerEx.Delay(20);
										ret = SensorCalibrateInterface.GetSensorManualCalibration(iSensorCalibrate, 0x05, ref cailPara);
										if (ret)
										{
											//*** 组织需要从芯片读回的数据 ****************************//
											CaliData = new byte[iSensorCalibrate.ParamLength];
											// Byte 0 of the reply is the status and is skipped;
											// CaliData is overwritten on each successful read,
											// even when the status is not 1.
											Buffer.BlockCopy(cailPara, 1, CaliData, 0, iSensorCalibrate.ParamLength);
											ret = cailPara[0] == 1;


											Global.DebugString(string.Format("data = 0x{0:X2}, 0x{1:X2}, 0x{2:X2}, 0x{3:X2}, Mouse Data Count={4}",
												cailPara[0], cailPara[1], cailPara[2], cailPara[3], _mouseDataCount));

											if (ret || count > 1)
											{
												break;
											}
											count++;
										}
										else if (++count > 2)
										{
											break;
										}

									} while (true);
								}
								// If sending 0x03 failed, ret is still false here and the stage
								// becomes Fail without polling.
								SetUiStutas(ret ? CalibrationStutas.Succeeded : CalibrationStutas.Fail);
							}
						}
						else
						{
							ISensorCalibrate iSensorCalibrate = _currentDevice as ISensorCalibrate;
							if (null != iSensorCalibrate)
							{
								byte[] cailPara = new byte[iSensorCalibrate.ParamLength + 1];
								SensorCalibrateInterface.SetSensorManualCalibration(iSensorCalibrate, 0x04, cailPara);
							}

							SetUiStutas(CalibrationStutas.Fail);
						}
						// After a 500 ms pause the LED effects and battery polling resume, whether
						// calibration succeeded or failed.
						System.Threading.Thread.Sleep(500);
						if (_currentDevice.IsSupportLed)
						{
							LedController.StartLedEffect(null, null);
						}
						if (_currentDevice is IBattery)
						{
							Global.MainWndHadle.SetGetBatteryThread(true);
						}
					}
				}
			}
			else
			{
				if (CalibrationStutas.Begin == _caliStutas)
				{
					// Counted only during Begin; movement in other stages is ignored.
					_mouseDataCount++;
				}
			}
		}

		private void ParseKeyboardData(int correctedVKey, int usageId, UInt16 flags)
		{
			// Virtual keys 0 and 0xFF are skipped; a report counts as key-down when its BREAK flag
			// is clear.
			if (correctedVKey != 0xFF && correctedVKey != 0)
			{
				bool keyDown = !(((RawInputDataReader.RI_KEY)flags & RawInputDataReader.RI_KEY.BREAK) == RawInputDataReader.RI_KEY.BREAK);

				// Usage ID 0x29 on key-down starts the same closing sequence as the close button,
				// including the cancel handling in Begin.
				if (0x29 == usageId && keyDown)
				{
					UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, TimeSpan.FromMilliseconds(250), CloseWindowScaleAnimation_Completed);
				}
			}
		}
	}
}
