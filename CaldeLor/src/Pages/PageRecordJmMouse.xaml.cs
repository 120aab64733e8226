/*
 * Keeps a live tally of mouse activity, and reads and writes per-axis sensitivity and sensor angle
 * through a JmDevice. While recording, raw reports from MainWindow.MouseDataArrived go through
 * ParseMouseData into a MouseRecordParam of counters. Each new count is pushed into one of twelve
 * RecordLabelParam objects, which are the DataContext of labels built in BindingLabelParam. A
 * background thread polls the lift count every 300 ms for as long as recording lasts. Loaded and
 * Unloaded subscribe and unsubscribe the events, and pause recording on unload so that the next
 * load resumes it. Sensitivity and angle are read on load and on profile change, and written back
 * by the button and radio handlers.
 */
using BelteTor;
using LangLibrary;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using UiLibrary;
using System.Text.RegularExpressions;

namespace CaldeLor.Pages
{
	public partial class PageRecordJmMouse : NavigationPage
	{
		/// <summary>
		/// Holds the three texts of one tally tile: a caption, the current count and a unit line.
		/// Only MiddleText changes after construction; ParseMouseData, ClearUI, btnRecord_Click and
		/// the polling thread update it.
		/// </summary>
		public class RecordLabelParam : NotifyUserControl
		{
			private string _leftTopText;

			private string _middleText;

			private string _bottomText;
			
			public RecordLabelParam()
			{
			}

			public RecordLabelParam(string leftTopText, string middleText, string bottomText)
			{
				LeftTopText = leftTopText;
				MiddleText = middleText;
				BottomText = bottomText;
			}

			public string LeftTopText
			{
				get
				{
					return _leftTopText;
				}
				set
				{
					SetValue(ref this._leftTopText, value, true, "LeftTopText");
				}
			}

			public string MiddleText
			{
				get
				{
					return _middleText;
				}
				set
				{
					SetValue(ref this._middleText, value, true, "MiddleText");
				}
			}

			public string BottomText
			{
				get
				{
					return _bottomText;
				}
				set
				{
					SetValue(ref this._bottomText, value, true, "BottomText");
				}
			}
		}

		/// <summary>
		/// Running tallies for one recording session. Button and wheel fields count events. The
		/// four move fields add up movement magnitudes taken from the report deltas, so each stays
		/// zero or more.
		/// </summary>
		public class MouseRecordParam
		{
			public int LeftButtonPressed;

			public int RightButtonPressed;

			public int MiddleButtonPressed;

			public int ForwardButtonPressed;

			public int BackwardButtonPressed;

			public int Lifted;

			public int XMoveRight;

			public int XMoveLeft;

			public int YMoveForward;
			public int YMoveBackward;

			public int VWheelForward;
			public int VWheelBackward;

			public void Clear()
			{
				// Resets all twelve counters. ClearUI calls this when a new recording starts, but
				// not when recording resumes after a reload.
				LeftButtonPressed = RightButtonPressed = MiddleButtonPressed = ForwardButtonPressed = BackwardButtonPressed = Lifted = XMoveRight = YMoveForward = XMoveLeft = VWheelForward = VWheelBackward = YMoveBackward = 0;
			}
		}

		/// <summary>
		/// SensitivityShow fills this from the device array in the order X+, X−, Y+, Y−, which
		/// differs from the field order here.
		/// </summary>
		public struct XYSensitivity
		{
			public float X_Positive;
			public float Y_Positive;
			public float X_Negative;
			public float Y_Negative;
		}

		/// <summary>
		/// Set only by the constructor that takes a device; the radio handlers write through it.
		/// </summary>
		private JmDevice _jmDevice;
		/// <summary>
		/// Stays false until SetAngleInfo has run once with a JmDevice. The radio buttons checked
		/// in code during that first call therefore don't write the same setting back to the
		/// device.
		/// </summary>
		private bool _isManual = false;
		private bool _isRecording;
		/// <summary>
		/// Set on unload while recording, so that the next load restarts recording instead of
		/// leaving it stopped.
		/// </summary>
		private bool _resumeRecording;
		/// <summary>
		/// Volatile because the polling loop compares its own thread against this field from
		/// another thread. Assigning a new thread makes the previous loop exit on its next pass.
		/// </summary>
		private volatile Thread _liftedThread;

		/// <summary>
		/// True between pressing and releasing the left button on btnRecord; ParseMouseData uses it
		/// to skip one left release.
		/// </summary>
		private bool _isBtnLeftClick;

		/// <summary>
		/// Indexed 0 to 11 in label order: left, right, middle, forward, backward, lift, move
		/// right, move left, move forward, move backward, wheel forward, wheel backward.
		/// BindingLabelParam creates the entries.
		/// </summary>
		private RecordLabelParam[] _recordLabelParams = new RecordLabelParam[12];

		private PageRecordJmMouse.MouseRecordParam mouseRecordParam = new PageRecordJmMouse.MouseRecordParam();

		private List<string> _degreeItem = new List<string>() { "-30", "-10", "0", "+15", "+30" };

		private XYSensitivity _xYSensitivity;
		public override PageIndex PageId => CaldeLor.PageIndex.DPICalibration;

        public PageRecordJmMouse()
		{
			InitializeComponent();
			base.Loaded += PageRecordJmMouse_Loaded;
			base.Unloaded += PageRecordJmMouse_Unloaded;
			InitPage();
		}

		public PageRecordJmMouse(DeviceBase device)
		{
			InitializeComponent();
			base.Loaded += PageRecordJmMouse_Loaded;
			base.Unloaded += PageRecordJmMouse_Unloaded;
			fm = device;
			InitPage();

			_jmDevice = device as JmDevice;
		}
        
        /// <summary>
        /// Subscribes to theme, language, raw mouse data and profile changes. If the page was
        /// unloaded mid-recording, recording restarts here with a new polling thread. Counts are
        /// kept because ClearUI is not called, and LanguageChanged then rebuilds the labels from
        /// them.
        /// </summary>
        private void PageRecordJmMouse_Loaded(object sender, RoutedEventArgs e)
		{
			Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);
			Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);
			MainWindow.MouseDataArrived += new MainWindow.MouseDataArrivedEvent(MouseDataArrived);
            fm.ProfileSelectedChanged += new DeviceBase.ProfileSelectedChangedEvent(ProfileSelectedChanged);
			if (_resumeRecording)
			{
				_resumeRecording = false;
				_isRecording = true;
				DataSource.SetMouseFileter(true);
				if (fm is JmDevice)
				{
					(fm as JmDevice).SetMouseRecord(true);
					ThreadGetLiftedCount();
				}
			}
			LanguageChanged();
            SensitivityShow();
            SetAngleInfo();
		}

		/// <summary>
		/// Unsubscribes with fresh delegate instances; removal still matches because delegates
		/// compare by target and method. Setting _isRecording to false also ends the polling loop,
		/// which checks it on each pass.
		/// </summary>
		private void PageRecordJmMouse_Unloaded(object sender, RoutedEventArgs e)
		{
			Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
			Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);
			MainWindow.MouseDataArrived -= new MainWindow.MouseDataArrivedEvent(MouseDataArrived);
            fm.ProfileSelectedChanged -= new DeviceBase.ProfileSelectedChangedEvent(ProfileSelectedChanged);
			if (_isRecording)
			{
				_isRecording = false;
				_resumeRecording = true;
				DataSource.SetMouseFileter(false);
				if (fm is JmDevice)
				{
					(fm as JmDevice).SetMouseRecord(false);
				}
			}
        }

		/// <summary>
		/// Refreshes the sensitivity and angle fields from the device after a profile switch.
		/// </summary>
		private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
		{
            SensitivityShow();
            SetAngleInfo();
        }

		public void ThemeChanged()
		{
			BindingLabelParam();
		}

		/// <summary>
		/// Rebuilds the labels with the new texts, then sets the sensor-angle column to 250 for
		/// Chinese and 350 for any other language.
		/// </summary>
		public void LanguageChanged()
		{
			BindingLabelParam();
			if (Language.LangId == LanguageIndex.Chinese)
			{
				gdSensorAngle.ColumnDefinitions[1].Width = new GridLength(250);
            }
			else
			{
                gdSensorAngle.ColumnDefinitions[1].Width = new GridLength(350);
            }
		}
		
		public void InitPage()
		{
			_isRecording = false;
			_isManual = false;
		}

		/// <summary>
		/// Replaces all twelve RecordLabelParam objects and their labels. Counts are taken from
		/// mouseRecordParam, so totals survive a theme or language change. ParseMouseData and the
		/// polling thread index the array at update time, so later updates reach the new objects.
		/// </summary>
		public void BindingLabelParam()
		{
			_recordLabelParams[0] = new RecordLabelParam(string.Format("{0}{1}", Language.GetText(LangKey.Mouse_LeftKey), Language.GetText(LangKey.MouseDriver_Count)), string.Format("{0}", mouseRecordParam.LeftButtonPressed), string.Format("{0}{1}{2}", Language.GetText(LangKey.MouseDriver_TSwith), Language.GetText(LangKey.MediaCenter_Star), Language.GetText(LangKey.MouseDriver_Count)));
			_recordLabelParams[1] = new RecordLabelParam(string.Format("{0}{1}", Language.GetText(LangKey.Mouse_RightKey), Language.GetText(LangKey.MouseDriver_Count)), string.Format("{0}", mouseRecordParam.RightButtonPressed), string.Format("{0}{1}{2}", Language.GetText(LangKey.MouseDriver_TSwith), Language.GetText(LangKey.MediaCenter_Star), Language.GetText(LangKey.MouseDriver_Count)));
			_recordLabelParams[2] = new RecordLabelParam(string.Format("{0}{1}", Language.GetText(LangKey.Mouse_MiddleKey), Language.GetText(LangKey.MouseDriver_Count)), string.Format("{0}", mouseRecordParam.MiddleButtonPressed), string.Format("{0}{1}{2}", Language.GetText(LangKey.MouseDriver_TSwith), Language.GetText(LangKey.MediaCenter_Star), Language.GetText(LangKey.MouseDriver_Count)));
			_recordLabelParams[3] = new RecordLabelParam(string.Format("{0}{1}", Language.GetText(LangKey.Mouse_ForwardKey), Language.GetText(LangKey.MouseDriver_Count)), string.Format("{0}", mouseRecordParam.ForwardButtonPressed), string.Format("{0}{1}{2}", Language.GetText(LangKey.MouseDriver_TSwith), Language.GetText(LangKey.MediaCenter_Star), Language.GetText(LangKey.MouseDriver_Count)));
			_recordLabelParams[4] = new RecordLabelParam(string.Format("{0}{1}", Language.GetText(LangKey.Mouse_BackwardKey), Language.GetText(LangKey.MouseDriver_Count)), string.Format("{0}", mouseRecordParam.BackwardButtonPressed), string.Format("{0}{1}{2}", Language.GetText(LangKey.MouseDriver_TSwith), Language.GetText(LangKey.MediaCenter_Star), Language.GetText(LangKey.MouseDriver_Count)));
			_recordLabelParams[5] = new RecordLabelParam(string.Format("{0}{1}", Language.GetText(LangKey.MouseDriver_Lift), Language.GetText(LangKey.MouseDriver_Count)), string.Format("{0}", mouseRecordParam.Lifted), string.Format("{0}{1}", Language.GetText(LangKey.MouseDriver_TSwith), Language.GetText(LangKey.MouseDriver_Count)));
			_recordLabelParams[6] = new RecordLabelParam(string.Format("{0}{1}", Language.GetText(LangKey.MouseDriver_MoveRight), Language.GetText(LangKey.MouseDriver_Count)), string.Format("{0}", mouseRecordParam.XMoveRight), string.Format("{0}", Language.GetText(LangKey.MouseDriver_Pixel)));
			_recordLabelParams[7] = new RecordLabelParam(string.Format("{0}{1}", Language.GetText(LangKey.MouseDriver_MoveLeft), Language.GetText(LangKey.MouseDriver_Count)), string.Format("{0}", mouseRecordParam.XMoveLeft), string.Format("{0}", Language.GetText(LangKey.MouseDriver_Pixel)));
			_recordLabelParams[8] = new RecordLabelParam(string.Format("{0}{1}", Language.GetText(LangKey.MouseDriver_MoveForward), Language.GetText(LangKey.MouseDriver_Count)), string.Format("{0}", mouseRecordParam.YMoveForward), string.Format("{0}", Language.GetText(LangKey.MouseDriver_Pixel)));
			_recordLabelParams[9] = new RecordLabelParam(string.Format("{0}{1}", Language.GetText(LangKey.MouseDriver_MoveBackward), Language.GetText(LangKey.MouseDriver_Count)), string.Format("{0}", mouseRecordParam.YMoveBackward), string.Format("{0}", Language.GetText(LangKey.MouseDriver_Pixel)));
			_recordLabelParams[10] = new RecordLabelParam(string.Format("{0}{1}", Language.GetText(LangKey.MouseDriver_WheelForward), Language.GetText(LangKey.MouseDriver_Count)), string.Format("{0}", mouseRecordParam.VWheelForward), string.Format("{0}{1}", Language.GetText(LangKey.MouseDriver_TSwith), Language.GetText(LangKey.MouseDriver_Cell)));
			_recordLabelParams[11] = new RecordLabelParam(string.Format("{0}{1}", Language.GetText(LangKey.MouseDriver_WheelBackward), Language.GetText(LangKey.MouseDriver_Count)), string.Format("{0}", mouseRecordParam.VWheelBackward), string.Format("{0}{1}", Language.GetText(LangKey.MouseDriver_TSwith), Language.GetText(LangKey.MouseDriver_Cell)));
			if (!_isRecording)
			{
				btnRecord.Content = Language.GetText(LangKey.MouseDriver_StartRecord);
			}
			else
			{
				btnRecord.Content = Language.GetText(LangKey.MouseDriver_StopRecord);
			}
			// Clearing first keeps repeated calls from stacking a second set of twelve labels.
			wpContent.Children.Clear();
			for (int i = 0; i < 12; i++)
			{
				Label label = new Label();
				label.Style = (Style)FindResource("lbAimlabs");
				label.Width = 171.0;
				label.Height = 110.0;
				label.Background = (SolidColorBrush)FindResource("Theme.Color.ThirdBackground");
				label.Foreground = (SolidColorBrush)FindResource("Theme.Color.Foreground");
				label.BorderBrush = (SolidColorBrush)FindResource("Theme.Color.Button.BorderBrush");
				label.DataContext = _recordLabelParams[i];
				wpContent.Children.Add(label);
			}
			imgLogo.Source = (ImageSource)FindResource("Theme.Logo.AimlabsBig");
		}

		private void RecordPage_SizeChanged(object sender, SizeChangedEventArgs e)
		{
		}

		public IntPtr MouseDataArrived(MOUSE_INPUT_DATA data)
		{
			ParseMouseData(data);
			return IntPtr.Zero;
		}

		/// <summary>
		/// Ignores reports unless recording is on and fm is a JmDevice. A button is counted on a
		/// report whose up bit is set and down bit is clear. In the Windows mouse flag layout,
		/// 0x01/0x02 are left down/up, 0x04/0x08 right and 0x10/0x20 middle. This code counts
		/// 0x100/0x200 as forward and 0x40/0x80 as backward.
		/// </summary>
		private void ParseMouseData(MOUSE_INPUT_DATA mouseData)
		{
			if (!_isRecording || !(fm is JmDevice))
			{
				return;
			}

			int mouseXAxisMoved = mouseData.LastX;
			int mouseYAxisMoved = mouseData.LastY;
			
			if ((mouseData.ButtonFlags & 0x01) == 0 && (mouseData.ButtonFlags & 0x02) > 0)
			{
				// After a press on btnRecord, the first left release is not counted; the flag is
				// cleared instead.
				if (!_isBtnLeftClick)
				{
					mouseRecordParam.LeftButtonPressed++;
                    _recordLabelParams[0].MiddleText = string.Format("{0}", mouseRecordParam.LeftButtonPressed);
				}
				else
				{
					_isBtnLeftClick = false;
				}
				
			}
			if ((mouseData.ButtonFlags & 0x04) == 0 && (mouseData.ButtonFlags & 0x08) > 0)
			{
				mouseRecordParam.RightButtonPressed++;
                _recordLabelParams[1].MiddleText = string.Format("{0}", mouseRecordParam.RightButtonPressed);
            }
			if ((mouseData.ButtonFlags & 0x10) == 0 && (mouseData.ButtonFlags & 0x20) > 0)
			{
				mouseRecordParam.MiddleButtonPressed++;
                _recordLabelParams[2].MiddleText = string.Format("{0}", mouseRecordParam.MiddleButtonPressed);
            }
			if ((mouseData.ButtonFlags & 0x100) == 0 && (mouseData.ButtonFlags & 0x200) > 0)
			{
				mouseRecordParam.ForwardButtonPressed++;
                _recordLabelParams[3].MiddleText = string.Format("{0}", mouseRecordParam.ForwardButtonPressed);
            }
			if ((mouseData.ButtonFlags & 0x40) == 0 && (mouseData.ButtonFlags & 0x80) > 0)
			{
				mouseRecordParam.BackwardButtonPressed++;
                _recordLabelParams[4].MiddleText = string.Format("{0}", mouseRecordParam.BackwardButtonPressed);
            }

			// A positive X adds to the right tally. Zero or negative goes to the left tally, where
			// zero adds nothing.
			if (mouseXAxisMoved > 0)
			{
				mouseRecordParam.XMoveRight += mouseXAxisMoved;
                _recordLabelParams[6].MiddleText = $"{mouseRecordParam.XMoveRight}";
				
            }
			else
			{
				// ~x + 1 is two's complement negation, so a delta of -5 adds 5 to XMoveLeft.
				mouseRecordParam.XMoveLeft += (~mouseXAxisMoved + 1);
                _recordLabelParams[7].MiddleText = $"{mouseRecordParam.XMoveLeft}";
            }

			// A negative Y counts as forward movement and is negated the same way, e.g. LastY = -3
			// adds 3 to YMoveForward. A Y of 0 or more goes to the backward tally.
			if (mouseYAxisMoved < 0)
			{
				mouseRecordParam.YMoveForward += (~mouseYAxisMoved + 1);
                _recordLabelParams[8].MiddleText = $"{mouseRecordParam.YMoveForward}";
            }
			else
			{
				mouseRecordParam.YMoveBackward += mouseYAxisMoved;
                _recordLabelParams[9].MiddleText = $"{mouseRecordParam.YMoveBackward}";
            }

			// 0x400 marks a vertical wheel report. A positive ButtonData counts one forward notch
			// and zero or negative counts one backward notch, whatever the size of the wheel
			// delta.
			if ((mouseData.ButtonFlags & 0x400) > 0)
			{
				if (mouseData.ButtonData > 0)
				{
					mouseRecordParam.VWheelForward++;
					
                    _recordLabelParams[10].MiddleText = $"{mouseRecordParam.VWheelForward}";
                }
				else
				{
					mouseRecordParam.VWheelBackward++;
					
                    _recordLabelParams[11].MiddleText = $"{mouseRecordParam.VWheelBackward}";
                }
				
			}
		}
		

		/// <summary>
		/// Toggles recording. Stopping turns off the filter and device recording, then reads the
		/// lift count once more so the tile shows the final value after polling ends. Starting
		/// zeroes all tallies, enables the filter and device recording, and launches a new polling
		/// thread.
		/// </summary>
		private void btnRecord_Click(object sender, RoutedEventArgs e)
		{
			_isRecording = !_isRecording;
			if (!_isRecording)
			{
				DataSource.SetMouseFileter(false);
                btnRecord.Content = Language.GetText(LangKey.MouseDriver_StartRecord);
				if(fm is JmDevice)
				{
					(fm as JmDevice).SetMouseRecord(false);
					int count;
					(fm as JmDevice).GetMouseLifedCount(out count);
					mouseRecordParam.Lifted = count;
                    _recordLabelParams[5].MiddleText = $"{mouseRecordParam.Lifted}";
                }
				
			}
			else
			{
				ClearUI();
				DataSource.SetMouseFileter(true);
                btnRecord.Content = Language.GetText(LangKey.MouseDriver_StopRecord);
				if (fm is JmDevice)
				{
					(fm as JmDevice).SetMouseRecord(true);
					ThreadGetLiftedCount();
				}
			}
		}

		/// <summary>
		/// Zeroes the counters and the shown counts; it needs BindingLabelParam to have filled the
		/// array first.
		/// </summary>
		public void ClearUI()
		{
			mouseRecordParam.Clear();
			foreach(var paramter in _recordLabelParams)
			{
				paramter.MiddleText = string.Format("0");
			}
		}
		

		private void btnRecord_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			_isBtnLeftClick = false;

			Global.DebugString(string.Format("Button Up"));
        }

		/// <summary>
		/// Together with the button-up handler, this brackets one click on the record button for
		/// ParseMouseData.
		/// </summary>
		private void btnRecord_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_isBtnLeftClick = true;

			Global.DebugString(string.Format("Button Down"));
        }

		/// <summary>
		/// Reads four floats from the device and shows each to one decimal, e.g. 1.5 as "1.5" and 2
		/// as "2.0". When GetXYSensitivity returns false, the previous texts stay.
		/// </summary>
		public void SensitivityShow()
        {
			float[] arr;

			if (fm is JmDevice)
			{
				if((fm as JmDevice).GetXYSensitivity(out arr))
				{
					_xYSensitivity = new XYSensitivity();
					_xYSensitivity.X_Positive = arr[0];
					_xYSensitivity.X_Negative = arr[1];
					_xYSensitivity.Y_Positive = arr[2];
					_xYSensitivity.Y_Negative = arr[3];
					tbkX_P.Text = string.Format("{0:F1}", _xYSensitivity.X_Positive);
                    tbkX_N.Text = string.Format("{0:F1}", _xYSensitivity.X_Negative);
                    tbkY_P.Text = string.Format("{0:F1}", _xYSensitivity.Y_Positive);
                    tbkY_N.Text = string.Format("{0:F1}", _xYSensitivity.Y_Negative);
                }
			}
        }

		/// <summary>
		/// The index 0 to 3 follows the device array order X+, X−, Y+, Y−. Returns false when fm is
		/// not a JmDevice.
		/// </summary>
		public bool SetSensitivity(int index,float value)
        {
			bool result = false;
			if (fm is JmDevice)
			{
				result = (fm as JmDevice).SetXYSensitivity(index,value);
			}

			return result;
        }

		/// <summary>
		/// Builds the text as it would read after this keystroke by replacing the selection. The
		/// input is accepted only if that text parses as a number from 0.1 to 10.0. For example,
		/// typing 0 after "5" gives "50", which is above 10 and is blocked.
		/// </summary>
		private void tbkPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			TextBox textBox = sender as TextBox;
			if (textBox == null)
				return;
			int start = textBox.SelectionStart; 
			int counts = textBox.SelectionLength;
			string Tres = textBox.Text; 
			string str = ""; 
			if (counts > 0)
				str = Tres.Substring(0, start) + e.Text + Tres.Substring(counts + start);
			else
				str = Tres.Substring(0, start) + e.Text + Tres.Substring(start);

			// The check reads the current text, so a second decimal point is blocked even when it
			// would replace a selected existing one.
			if (Tres.IndexOf(".") >= 0 && e.Text == ".")
			{
				e.Handled = true;
				return;
			}

			if (double.TryParse(str, out var num))
			{
				e.Handled = false;
			}
			else
			{
				e.Handled = true;
			}

			// This range check sets the final result. A text that failed to parse leaves num at 0,
			// which is below 0.1 and so is blocked.
			if (num >= 0.1 && num <= 10.0)
			{
				e.Handled = false;
				return;
			}

			e.Handled = true;
		}

		/// <summary>
		/// Splices the keystroke into the text the same way as tbkPreviewTextInput, but the result
		/// must be a whole-number angle.
		/// </summary>
		private void tbkPreviewTextInputAngle(object sender, TextCompositionEventArgs e)
		{
            TextBox textBox = sender as TextBox;
            if (textBox == null)
                return;
            int start = textBox.SelectionStart;
            int counts = textBox.SelectionLength;
            string Tres = textBox.Text;
            string str = "";
            if (counts > 0)
                str = Tres.Substring(0, start) + e.Text + Tres.Substring(counts + start);
            else
                str = Tres.Substring(0, start) + e.Text + Tres.Substring(start);
            Regex regex = new Regex(@"[0-9.-]+");
            if(!regex.IsMatch(e.Text))
                e.Handled = true;
            // The resulting text must parse as an int from -30 to 30.
            int num = 0;
            if (int.TryParse(str, out num))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
                // A lone minus sign is kept so that a negative angle can be typed.
                if (str != "-")
                    return;
            }

            // For a lone "-", the failed parse left num at 0, which is in range, so the minus is
            // accepted.
            if (num >= -30 && num <= 30)
            {
                e.Handled = false;
                return;
            }

            e.Handled = true;
        }

		/// <summary>
		/// The button's Tag must hold an integer as text. Values 0 to 3 pick X+, X−, Y+ or Y− and
		/// the matching text box, and the same value is the index sent to SetSensitivity. Empty or
		/// non-numeric text does nothing, and the cached struct changes only when the device
		/// accepts the value.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
        {
			Button btn = sender as Button;
			if (btn == null) return;
			int paramterType = int.Parse(btn.Tag.ToString());
			if (paramterType == 0)
			{
				if (tbkX_P.Text == null || tbkX_P.Text.Length == 0) return;
				float result;
				if (!float.TryParse(tbkX_P.Text, out result)) return;
				if (SetSensitivity(paramterType, result))
				{
					_xYSensitivity.X_Positive = result;
				}
			}
			else if (paramterType == 1)
			{
				if (tbkX_N.Text == null || tbkX_N.Text.Length == 0) return;
				float result;
				if (!float.TryParse(tbkX_N.Text, out result)) return;
				if (SetSensitivity(paramterType, result))
				{
					_xYSensitivity.X_Negative = result;
				}
			}
			else if (paramterType == 2)
			{
				if (tbkY_P.Text == null || tbkY_P.Text.Length == 0) return;
				float result;
				if (!float.TryParse(tbkY_P.Text, out result)) return;
				if (SetSensitivity(paramterType, result))
				{
					_xYSensitivity.Y_Positive= result;
				}
			}
			else if(paramterType == 3)
            {
				if (tbkY_N.Text == null || tbkY_N.Text.Length == 0) return;
				float result;
				if (!float.TryParse(tbkY_N.Text, out result)) return;
				if (SetSensitivity(paramterType, result))
				{
					_xYSensitivity.Y_Negative = result;
				}
			}
		}

		/// <summary>
		/// Starts a new background polling thread and stores it in _liftedThread, which makes any
		/// earlier polling loop exit at its next check.
		/// </summary>
		public void ThreadGetLiftedCount()
		{
			_liftedThread = new Thread(GetLiftedCallBack)
			{
				IsBackground = true
			};
			_liftedThread.Start();
		}

		/// <summary>
		/// Polls the lift count every 300 ms. It runs on a background thread and ends when
		/// _isRecording turns false or a newer polling thread replaces it.
		/// </summary>
		public void GetLiftedCallBack()
		{
			// fm is cast without a check here; both callers of ThreadGetLiftedCount test that fm
			// is a JmDevice first.
			while (_isRecording && Thread.CurrentThread == _liftedThread)
			{
				int count;
				(fm as JmDevice).GetMouseLifedCount(out count);
				mouseRecordParam.Lifted = count;
				_recordLabelParams[5].MiddleText = $"{mouseRecordParam.Lifted}";

                Thread.Sleep(300);
			}

		}

		/// <summary>
		/// Checks the Open or Close radio from the device's angle-adjustment setting and shows the
		/// stored angle byte as signed degrees. Setting _isManual afterwards lets later clicks on
		/// the radios reach the device.
		/// </summary>
		public void SetAngleInfo()
        {
			if (fm is JmDevice)
            {
				JmDevice jmDevice = fm as JmDevice;
				bool isEnabled;
				if (jmDevice.GetAngleAdjustment(out isEnabled))
				{
					if(isEnabled)
                    {
						radioBtnOpen.IsChecked = true;
					}
					else
                    {
                        radioBtnClose.IsChecked = true;
                    }
				}
				byte angleVule;
				if(jmDevice.GetAngle(out angleVule))
                {
					int result = ByteToAngle(angleVule);
					tbkAngle.Text = string.Format("{0}", result);
				}

                _isManual = true;
            }
        }

		private void radioBtnOpen_Checked(object sender, RoutedEventArgs e)
		{
            if (_isManual)
            {
                _jmDevice.SetAngleAdjustment(true);
            }
        }

		private void radioBtnClose_Checked(object sender, RoutedEventArgs e)
        {
            if (_isManual)
            {
                _jmDevice.SetAngleAdjustment(false);
            }
        }

		/// <summary>
		/// Maps degrees to a byte. A negative angle becomes 0xE2 + angle + 30, so -30 gives 0xE2
		/// (226) and -1 gives 0xFF (255). Angles 1 to 30 map to themselves, and angles above 30
		/// fall through to 0.
		/// </summary>
		public byte AngleToByte(int angle)
        {
			byte result = 0;

			if (angle < 0)
				result = (byte)(0xE2 + angle + 30);
			if (angle == 0)
				result = 0;
			if (angle > 0 && angle <= 30)
				result = (byte)angle;

			return result;
        }

		/// <summary>
		/// Reverses AngleToByte: 0xE2 to 0xFF give -30 to -1, and 0 to 0x1E give 0 to 30, since 30
		/// - (30 - data) equals data. Bytes 0x1F to 0xE1 give 0.
		/// </summary>
		public int ByteToAngle(byte data)
        {
			int result = 0;
			if (data >= 0xE2)
				result = -30 + (data - 0xE2);
			if (data <= 0x1E)
				result = 30 - (30 - data);
			return result;
        }

		/// <summary>
		/// Writes the angle only when the text parses as an int. AngleToByte then maps it, e.g. -10
		/// becomes 226 - 10 + 30 = 246 (0xF6).
		/// </summary>
		private void btnSetAngle_Click(object sender, RoutedEventArgs e)
        {
            string Test = tbkAngle.Text;
			int angle = 0;
			if (int.TryParse(Test, out angle))
			{
				byte angleData = AngleToByte(angle);
				var device = fm as JmDevice;
				if(device != null)
                {
					device.SetAngle(angleData);
                }
				
			}
		}
    }
}
