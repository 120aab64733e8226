/*
 * Shows a list of mouse-style functions for the device's current button and lets the user assign
 * one of them: button clicks, double click, scroll, and cursor moves. It also sets an optional
 * turbo rate for that function. Releasing the mouse on a list item builds a KeyButtonParamBase,
 * writes it with SetKeyButtonFunction and reports the change through KeyButtonFunctionChanged. The
 * turbo panel turns a rate of 1 to 100 into an interval of 1000 divided by the rate and switches
 * between plain and turbo function ids (1/3, 4/5, 31/32). ReLoad must run before list clicks and
 * Save or Cancel are used: it fills buttonParamBackup, lastTurboParam, selectedId and the wheel
 * and gesture flags that the other methods read. Cancel writes buttonParamBackup back to the
 * device.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelteTor;
using LangLibrary;
using UiLibrary;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CaldeLor.Properties;

namespace CaldeLor.Pages.FunctionMenu;

public partial class MenuButtonV1 : MenuButton
{
	/// <summary>
	/// List positions of the function entries, in the order LanguageChanged adds them; the click
	/// handler casts the ListView's SelectedIndex to this type.
	/// </summary>
	private enum BUTTON_ITEM
	{
		leftButton,
		rightButton,
		middleButton,
		forwardButton,
		backwardButton,
		doubleClick,
		scrollUp,
		scrollDown,
		scrollLeft,
		scrollRight,
		cursorUp,
		cursorDown,
		cursorLeft,
		cursorRight
	}

	/// <summary>
	/// Backing list for the ListView, rebuilt on each language change.
	/// </summary>
	private List<MenuItemDataEx> _listDetail = new List<MenuItemDataEx>();

	/// <summary>
	/// Set by ReLoad for gaming-keyboard key ids 16 to 19; disables the cursor entries and hides
	/// the turbo panel.
	/// </summary>
	private bool isGustureKey;

	/// <summary>
	/// Set by ReLoad for gaming-keyboard key ids 10 to 13; the turbo panel is then hidden unless
	/// the function is scroll (4 or 5).
	/// </summary>
	private bool isWheel;

	/// <summary>
	/// Upper bound of the turbo rate; the same bound also appears as the literal 100.0 in the range
	/// checks.
	/// </summary>
	private const int maxTurbo = 100;

	/// <summary>
	/// Last turbo function saved or loaded. It lets a re-selected list entry on the same key keep
	/// its turbo interval; a FunctionId of 0 turns that reuse off.
	/// </summary>
	protected KeyButtonParamBase lastTurboParam = new ButtonParam(Global.CurrDevice);

	/// <summary>
	/// Turbo rate implied by the function now stored on the device, as round(1000 / interval). Save
	/// is enabled only when the slider or text differs from it.
	/// </summary>
	private double turboPre;

	/// <summary>
	/// List index of the function now applied, or -1 for none; CetFunctionSelectedIndex also writes
	/// it as a side effect.
	/// </summary>
	private int selectedId = -1;

	public List<MenuItemDataEx> listDetail
	{
		get
		{
			return _listDetail;
		}
		set
		{
			_listDetail = value;
			// Raises the change notification so bindings to listDetail refresh.
			NotifyPropertyChanged("listDetail");
		}
	}

	public MenuButtonV1(MainWindow mainWindow, DeviceBase device)
	{
		InitializeComponent();
		// InitParam runs first because InitPage and the later handlers use the device and window
		// it stores.
		InitParam(mainWindow, device);
		InitPage();
		// Subscriptions are paired with Loaded and Unloaded so the handlers on global events run
		// only while the page is shown and are not added twice when the page loads again.
		base.Loaded += MenuButton_Loaded;
		base.Unloaded += MenuButton_Unloaded;
	}

	private void MenuButton_Loaded(object sender, RoutedEventArgs e)
	{
		LanguageChanged();
		ThemeChanged();
		MouseDown += MenuButton_MouseDown;
		lvFunctionDetail.SelectionChanged += LvFunctionDetail_SelectionChanged;
		Global.LanguageChanged += LanguageChanged;
		Global.ThemeChanged += ThemeChanged;
		// This is a shared event raised for list views in general, so the handler filters by
		// sender.
		ControlEventSetter.lvMouseButtonEvent += LvMouseLeftButtonDownEvent;
	}

	private void MenuButton_Unloaded(object sender, RoutedEventArgs e)
	{
		MouseDown -= MenuButton_MouseDown;
		lvFunctionDetail.SelectionChanged -= LvFunctionDetail_SelectionChanged;
		Global.LanguageChanged -= LanguageChanged;
		Global.ThemeChanged -= ThemeChanged;
		ControlEventSetter.lvMouseButtonEvent -= LvMouseLeftButtonDownEvent;
	}

	/// <summary>
	/// Applies the clicked list entry to the current button. It acts only on button release and
	/// only when the choice differs from the function already stored.
	/// </summary>
	public void LvMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
	{
        KeyButtonParamBase tmpParam;
        ListView lv = sender as ListView;
		if (lv == null || lv != lvFunctionDetail)
		{
			return;
		}
		// Only a Released state gets past this check.
		if (e.ButtonState == MouseButtonState.Pressed || e.ButtonState != MouseButtonState.Released)
		{
			return;
		}
		int itemIndex = lv.SelectedIndex;
		if (-1 == itemIndex)
		{
			// Nothing is selected, so the turbo controls just reflect the button as it is.
			SetTurboController(_currentDevice.CurrentButton);
			return;
		}
		selectedId = CetFunctionSelectedIndex(buttonParamBackup);
		if (itemIndex == selectedId)
		{
			// Re-clicking the current function writes nothing and only refreshes the turbo panel.
			SetTurboController(buttonParamBackup);
			return;
		}
		tmpParam = new KeyButtonParamBase(_currentDevice);
		tmpParam.Copy(buttonParamBackup);
		KeyButtonParamBase keyButtonParamBase = new KeyButtonParamBase(_currentDevice);
		keyButtonParamBase.Copy(_currentDevice.CurrentButton);
		// Turbo settings are reused only when this entry is the one lastTurboParam maps to and the
		// key is the same key lastTurboParam was saved for.
		bool reuseTurbo = itemIndex == CetFunctionSelectedIndex(lastTurboParam) && keyButtonParamBase.KeyId == (int)lastTurboParam.KeyId;
		// The call above overwrote selectedId, so it is set back to the index of the backed-up
		// function.
		selectedId = CetFunctionSelectedIndex(buttonParamBackup);
		// A fresh 5-byte payload. Data[0] holds the button or scroll direction; Data[1..2] hold
		// the high and low bytes of the turbo interval; cursor moves use Data[0..3] for X and Y
		// and Data[4] for their turbo interval.
		tmpParam.Data = new byte[5];
		switch ((BUTTON_ITEM)itemIndex)
		{
		case BUTTON_ITEM.leftButton:
		case BUTTON_ITEM.rightButton:
		case BUTTON_ITEM.middleButton:
			// Left, right and middle are list indices 0 to 2 and are written as button codes 1 to
			// 3.
			tmpParam.Data[0] = (byte)(itemIndex + 1);
			if (reuseTurbo)
			{
				tmpParam.Data[1] = lastTurboParam.Data[1];
				tmpParam.Data[2] = lastTurboParam.Data[2];
			}
			// IsCustom is set when the key is remapped to a different button, or when turbo is
			// added. For example, left (code 1) on key id 1 without turbo is not custom.
			tmpParam.IsCustom = tmpParam.KeyId != itemIndex + 1 || reuseTurbo;
			tmpParam.Name = $"{MouseBase.GetMouseButtonString(itemIndex + 1)}";
			tmpParam.FunctionId = (byte)(reuseTurbo ? 3 : 1);
			break;
		case BUTTON_ITEM.forwardButton:
			// The forward and backward codes (5 and 4) do not follow the list order, where forward
			// comes first.
			tmpParam.Data[0] = 5;
			if (reuseTurbo)
			{
				tmpParam.Data[1] = lastTurboParam.Data[1];
				tmpParam.Data[2] = lastTurboParam.Data[2];
			}
			tmpParam.IsCustom = tmpParam.KeyId != 5 || reuseTurbo;
			tmpParam.Name = $"{MouseBase.GetMouseButtonString(5)}";
			tmpParam.FunctionId = (byte)(reuseTurbo ? 3 : 1);
			break;
		case BUTTON_ITEM.backwardButton:
			tmpParam.Data[0] = 4;
			if (reuseTurbo)
			{
				tmpParam.Data[1] = lastTurboParam.Data[1];
				tmpParam.Data[2] = lastTurboParam.Data[2];
			}
			tmpParam.IsCustom = tmpParam.KeyId != 4 || reuseTurbo;
			tmpParam.Name = $"{MouseBase.GetMouseButtonString(4)}";
			tmpParam.FunctionId = (byte)(reuseTurbo ? 3 : 1);
			break;
		case BUTTON_ITEM.doubleClick:
			tmpParam.Data[0] = 1;
			tmpParam.IsCustom = true;
			tmpParam.Name = LangLibrary.Language.GetText(LangKey.MB_DOUBLE_CLICK);
			// Double click has its own function id; it has no turbo variant, so reuseTurbo is
			// ignored here.
			tmpParam.FunctionId = 2;
			break;
		case BUTTON_ITEM.scrollUp:
			tmpParam.Data[0] = 1;
			if (reuseTurbo)
			{
				tmpParam.Data[1] = lastTurboParam.Data[1];
				tmpParam.Data[2] = lastTurboParam.Data[2];
			}
			tmpParam.IsCustom = tmpParam.KeyId != 10 || reuseTurbo;
			tmpParam.Name = $"{MouseBase.GetMouseButtonString(10)}";
			// Vertical scroll uses function 4, or 5 with turbo. Data[0] of 1 or 255 tells up and
			// down apart, as CetFunctionSelectedIndex expects.
			tmpParam.FunctionId = (byte)(reuseTurbo ? 5 : 4);
			break;
		case BUTTON_ITEM.scrollDown:
			tmpParam.Data[0] = byte.MaxValue;
			if (reuseTurbo)
			{
				tmpParam.Data[1] = lastTurboParam.Data[1];
				tmpParam.Data[2] = lastTurboParam.Data[2];
			}
			tmpParam.IsCustom = tmpParam.KeyId != 11 || reuseTurbo;
			tmpParam.Name = $"{MouseBase.GetMouseButtonString(11)}";
			tmpParam.FunctionId = (byte)(reuseTurbo ? 5 : 4);
			break;
		case BUTTON_ITEM.scrollLeft:
			tmpParam.Data[0] = byte.MaxValue;
			if (reuseTurbo)
			{
				tmpParam.Data[1] = lastTurboParam.Data[1];
				tmpParam.Data[2] = lastTurboParam.Data[2];
			}
			tmpParam.IsCustom = true;
			tmpParam.Name = $"{MouseBase.GetMouseButtonString(12)}";
			// Horizontal scroll uses function 34; with turbo reused it takes function 5.
			tmpParam.FunctionId = (byte)(reuseTurbo ? 5 : 34);
			break;
		case BUTTON_ITEM.scrollRight:
			tmpParam.Data[0] = 1;
			if (reuseTurbo)
			{
				tmpParam.Data[1] = lastTurboParam.Data[1];
				tmpParam.Data[2] = lastTurboParam.Data[2];
			}
			tmpParam.IsCustom = true;
			tmpParam.Name = $"{MouseBase.GetMouseButtonString(13)}";
			tmpParam.FunctionId = (byte)(reuseTurbo ? 5 : 34);
			break;
		case BUTTON_ITEM.cursorUp:
			// Cursor up is X 0 and Y -CURSOR_UNIT. CetFunctionSelectedIndex maps a zero X and a
			// negative Y back to index 10.
			Global.ByteFromShort(0, (short)(-1 * Global.CURSOR_UNIT), ref tmpParam.Data);
			if (reuseTurbo)
			{
				// Cursor turbo keeps its interval in the single byte Data[4].
				tmpParam.Data[4] = lastTurboParam.Data[4];
			}
			tmpParam.IsCustom = true;
			tmpParam.Name = LangLibrary.Language.GetText(LangKey.MB_CURSORUP);
			tmpParam.FunctionId = (byte)(reuseTurbo ? 32 : 31);
			break;
		case BUTTON_ITEM.cursorDown:
			Global.ByteFromShort(0, (short)Global.CURSOR_UNIT, ref tmpParam.Data);
			if (reuseTurbo)
			{
				tmpParam.Data[4] = lastTurboParam.Data[4];
			}
			tmpParam.IsCustom = true;
			tmpParam.Name = LangLibrary.Language.GetText(LangKey.MB_CURSORDOWN);
			tmpParam.FunctionId = (byte)(reuseTurbo ? 32 : 31);
			break;
		case BUTTON_ITEM.cursorLeft:
			Global.ByteFromShort((short)(-1 * Global.CURSOR_UNIT), 0, ref tmpParam.Data);
			if (reuseTurbo)
			{
				tmpParam.Data[4] = lastTurboParam.Data[4];
			}
			tmpParam.IsCustom = true;
			tmpParam.Name = LangLibrary.Language.GetText(LangKey.MB_CURSORLEFT);
			tmpParam.FunctionId = (byte)(reuseTurbo ? 32 : 31);
			break;
		case BUTTON_ITEM.cursorRight:
			Global.ByteFromShort((short)Global.CURSOR_UNIT, 0, ref tmpParam.Data);
			if (reuseTurbo)
			{
				tmpParam.Data[4] = lastTurboParam.Data[4];
			}
			tmpParam.IsCustom = true;
			tmpParam.Name = LangLibrary.Language.GetText(LangKey.MB_CURSORRIGHT);
			tmpParam.FunctionId = (byte)(reuseTurbo ? 32 : 31);
			break;
		}
		if (_currentDevice.DevType == DeviceType.SILENT_KEYBOARD)
		{
			// On this device type every assignment is marked custom, whatever the case above
			// decided.
			tmpParam.IsCustom = true;
		}
		// The turbo panel is updated before the write, so it shows the requested function even if
		// the device rejects it.
		SetTurboController(tmpParam);
        if (_currentDevice.SetKeyButtonFunction(tmpParam, false))
		{
            KeyButtonFunctionChanged(tmpParam, buttonParamBackup);
			// After a successful write the backup follows the device's current button, so later
			// comparisons and Cancel start from the new state.
			buttonParamBackup.Copy(_currentDevice.CurrentButton);
			selectedId = itemIndex;
		}
	}

	/// <summary>
	/// Rebuilds the localized entry list and restores the selection. It runs on load and on each
	/// language change.
	/// </summary>
	private void LanguageChanged()
	{
		bool isLargeLang = false;
		// Japanese and Korean get the large-text flag on every entry.
		if (LangLibrary.Language.LangId == LanguageIndex.Japanese || LangLibrary.Language.LangId == LanguageIndex.Korean)
		{
			isLargeLang = true;
		}
		else
		{
			isLargeLang = false;
		}
		List<MenuItemDataEx> list = new List<MenuItemDataEx>();
		list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_LEFT_BUTTON), 0, false, isEnabled: true, isLargeLang));
		list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_RIGHT_BUTTON), 1, false, isEnabled: true, isLargeLang));
		list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_MIDDLE_BUTTON), 2, false, isEnabled: true, isLargeLang));
		list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_FORWARD_BUTTON), 3, false, isEnabled: true, isLargeLang));
		list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_BACKWARD_BUTTON), 4, false, isEnabled: true, isLargeLang));
		list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_DOUBLE_CLICK), 5, false, isEnabled: true, isLargeLang));
		// For QfDevice the four scroll entries are added only when the device reports wheel
		// support.
		if (_currentDevice is QfDevice)
		{
			QfDevice qfDevice = _currentDevice as QfDevice;
			if (qfDevice.IsSupportWheel)
			{
				list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_SCROLLUP), 6, false, qfDevice.IsSupportWheel, isLargeLang));
				list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_SCROLLDOWN), 7, false, qfDevice.IsSupportWheel, isLargeLang));
				list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_SCROLLLEFT), 8, false, qfDevice.IsSupportWheel, isLargeLang));
				list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_SCROLLRIGHT), 9, false, qfDevice.IsSupportWheel, isLargeLang));
			}
		}
		else
		{
			list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_SCROLLUP), 6, false, isEnabled: true, isLargeLang));
			list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_SCROLLDOWN), 7, false, isEnabled: true, isLargeLang));
			list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_SCROLLLEFT), 8, false, isEnabled: true, isLargeLang));
			list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_SCROLLRIGHT), 9, false, isEnabled: true, isLargeLang));
		}
		// Cursor entries are disabled while the button is a gesture key.
		list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_CURSORUP), 10, false, !isGustureKey, isLargeLang));
		list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_CURSORDOWN), 11, false, !isGustureKey, isLargeLang));
		list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_CURSORLEFT), 12, false, !isGustureKey, isLargeLang));
		list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MB_CURSORRIGHT), 13, false, !isGustureKey, isLargeLang));
		listDetail = list;
		lvFunctionDetail.ItemsSource = listDetail;
		// Selection and scroll position are reapplied because replacing ItemsSource drops them.
		lvFunctionDetail.SelectedIndex = selectedId;
		if (selectedId > -1)
		{
			lvFunctionDetail.ScrollIntoView(listDetail[selectedId]);
		}
	}

	private void ThemeChanged()
	{
		if (Global.theme.Mode == ThemeColorIndex.Dark)
		{
			sliderTurbo.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 49, 49));
			tbTurbo.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(43, 43, 43));
			sliderTurbo.BorderBrush = (chkbTurbo.BorderBrush = new SolidColorBrush(Global.COLOR_THEME));
			// Tag carries the tip button's background color as a hex string.
			btnTip.Tag = "#313131";
			btnTip.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(224, 224, 224));
			btnSave.Background = (btnCancel.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(67, 67, 67)));
		}
		else
		{
			tbTurbo.Background = (sliderTurbo.Background = new SolidColorBrush(Global.COLOR_WHITE));
			sliderTurbo.BorderBrush = (chkbTurbo.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY));
			btnTip.Tag = "#F0F0F0";
			btnTip.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 49, 49));
			btnSave.Background = (btnCancel.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(176, 176, 176)));
		}
	}

	/// <summary>
	/// Clicking anywhere on the page while turbo is on commits the typed rate. It is rounded and
	/// clamped to 1 to 100: "150" becomes 100, "0" becomes 1, and empty or non-numeric text becomes
	/// 1.
	/// </summary>
	private void MenuButton_MouseDown(object sender, MouseButtonEventArgs e)
	{
		double double1;
		if (chkbTurbo.IsChecked == true)
		{
			string text = tbTurbo.Text;
			if (text != "" && double.TryParse(text, out double1))
			{
				double1 = Math.Round(double1);
				if (double1 < 1.0)
				{
					tbTurbo.Text = "1";
					double1 = 1.0;
				}
				if (double1 > 100.0) 
				{
					tbTurbo.Text = maxTurbo.ToString();
					double1 = 100.0;
				}
				sliderTurbo.Value = double1;
				btnSave.IsEnabled = double1 != turboPre;
			}
			else
			{
				tbTurbo.Text = "1";
				sliderTurbo.Value = 1.0;
				btnSave.IsEnabled = turboPre != 1.0;
			}
			// Moving focus to the slider takes it out of the text box after the commit.
			sliderTurbo.Focus();
		}
	}

	private void InitPage()
	{
		chkbTurbo.IsChecked = false;
		sliderTurbo.Maximum = 100.0;
	}

	/// <summary>
	/// Shows, hides and presets the turbo panel for a function id. Ids 1, 4 and 31 are
	/// turbo-capable but off; ids 3, 5 and 32 are their turbo forms; any other id hides the panel.
	/// </summary>
	private void SetTurboController(KeyButtonParamBase param)
	{
		bool isEnabled = false;
		// Wheel keys show turbo only for scroll functions; gesture keys never show it.
		if (isWheel && param.FunctionId != 4 && param.FunctionId != 5 || isGustureKey)
		{
			gdTurbo.Visibility = Visibility.Hidden;
			chkbTurbo.IsChecked = false;
		}
		else if (param.FunctionId == 1 || param.FunctionId == 4 || (int)param.FunctionId == 31)
		{
			gdTurbo.Visibility = Visibility.Visible;
			bool wasChecked = chkbTurbo.IsChecked == true;
			chkbTurbo.IsChecked = false;
			// If the box was already unchecked, assigning false raises no event, so the handler is
			// called directly to lay out the panel and Save.
			if (!wasChecked)
			{
				chkbTurbo_CheckChanged(chkbTurbo, null);
			}
			// A turbo-capable function without turbo starts the editor at a rate of 20.
			tbTurbo.Text = $"20";
			sliderTurbo.Value = 20.0;
		}
		else if (param.FunctionId == 3 || param.FunctionId == 5 || (int)param.FunctionId == 32)
		{
			gdTurbo.Visibility = Visibility.Visible;
			bool wasChecked = chkbTurbo.IsChecked == true;
			chkbTurbo.IsChecked = true;
			// Same reason as above: if the box was already checked, no change event fires.
			if (wasChecked)
			{
				chkbTurbo_CheckChanged(chkbTurbo, null);
			}
			// The rate comes back from the stored interval: Data[4] for cursor turbo, otherwise
			// (Data[1] << 8) | Data[2]. For example, an interval of 50 gives 1000 / 50 = 20.
			turboPre = Math.Round(1000.0 / (double)((param.FunctionId == 32) ? param.Data[4] : ((param.Data[1] << 8) | param.Data[2])));
			tbTurbo.Text = $"{turboPre}";
			sliderTurbo.Value = Math.Round(turboPre);
			btnSave.IsEnabled = false;
		}
		else
		{
			gdTurbo.Visibility = Visibility.Hidden;
			chkbTurbo.IsChecked = false;
			tbTurbo.Text = $"20";
			sliderTurbo.Value = 20.0;
		}
		btnCancel.IsEnabled = false;
		// isEnabled never changes, so every branch ends with both Save and Cancel disabled.
		btnSave.IsEnabled = isEnabled;
	}

	private void LvFunctionDetail_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
	}

	/// <summary>
	/// Applies the turbo checkbox and rate to the current button's function and writes it. The
	/// pre-save state is kept in buttonParamBackup for Cancel.
	/// </summary>
	private void btnSave_Click(object sender, RoutedEventArgs e)
	{
		// lastTurboParam is replaced on every Save, before the no-change check below can return.
		lastTurboParam = new ButtonParam(_currentDevice);
		KeyButtonParamBase keyButtonParamBase = new KeyButtonParamBase(_currentDevice);
		keyButtonParamBase.Copy(_currentDevice.CurrentButton);
		// Snapshot of the state before this save, which Cancel restores.
		buttonParamBackup.Copy(_currentDevice.CurrentButton);
		bool turboOn = chkbTurbo.IsChecked == true;
		if (turboOn)
		{
			double turboRate;
			if (!double.TryParse(tbTurbo.Text, out turboRate))
			{
				turboRate = 1.0;
				tbTurbo.Text = "1";
			}
			if (turboRate > 100.0)
			{
				turboRate = 100.0;
				tbTurbo.Text = maxTurbo.ToString();
			}
			else if (turboRate < 1.0)
			{
				turboRate = 1.0;
				tbTurbo.Text = "1";
			}
			sliderTurbo.Value = Math.Round(turboRate);
			turboPre = turboRate;
			// The interval is truncated: a rate of 20 gives 50, and a rate of 3 gives 333.
			int intervalMs = (int)(1000.0 / turboRate);
			if (keyButtonParamBase.FunctionId == 31)
			{
				keyButtonParamBase.FunctionId = 32;
			}
			else if (keyButtonParamBase.FunctionId == 1)
			{
				keyButtonParamBase.FunctionId = 3;
			}
			// This is a separate check, but a 1 that has just become 3 cannot match it, so at most
			// one id changes. Ids with no turbo form, such as 2 or 34, keep their id and get no
			// interval.
			if (keyButtonParamBase.FunctionId == 4)
			{
				keyButtonParamBase.FunctionId = 5;
			}
			if (keyButtonParamBase.FunctionId == 32)
			{
				// Cursor turbo fits the interval into one byte, so 333 is capped at 255.
				keyButtonParamBase.Data[4] = (byte)((intervalMs > 255) ? 255 : intervalMs);
			}
			else if (keyButtonParamBase.FunctionId == 3 || keyButtonParamBase.FunctionId == 5)
			{
				// The interval is stored high byte first: 333 becomes Data[1] = 1 and Data[2] =
				// 77.
				keyButtonParamBase.Data[1] = (byte)((intervalMs >> 8) & 0xFF);
				keyButtonParamBase.Data[2] = (byte)(intervalMs & 0xFF);
			}
		}
		else if (keyButtonParamBase.FunctionId == 32)
		{
			keyButtonParamBase.Data[4] = 0;
			keyButtonParamBase.FunctionId = 31;
		}
		else
		{
			// Turning turbo off clears the interval and restores the plain id.
			keyButtonParamBase.Data[1] = 0;
			keyButtonParamBase.Data[2] = 0;
			if (keyButtonParamBase.FunctionId == 3)
			{
				keyButtonParamBase.FunctionId = 1;
			}
			else if (keyButtonParamBase.FunctionId == 5)
			{
				keyButtonParamBase.FunctionId = 4;
			}
		}
		// If the result equals what the device already has, nothing is written.
		if (_currentDevice.CurrentButton.CompareFunction(keyButtonParamBase))
		{
			btnSave.IsEnabled = false;
			return;
		}
		if (turboOn)
		{
			lastTurboParam.Copy(keyButtonParamBase);
		}
		else
		{
			// FunctionId 0 maps to index -1 in CetFunctionSelectedIndex, so no list click reuses
			// these turbo settings.
			lastTurboParam.FunctionId = 0;
		}
		if (_currentDevice.SetKeyButtonFunction(keyButtonParamBase, false))
		{
            KeyButtonFunctionChanged(keyButtonParamBase, buttonParamBackup);
			btnSave.IsEnabled = false;
			btnCancel.IsEnabled = true;
		}
	}

	/// <summary>
	/// Writes buttonParamBackup back to the device. It reports the change with the backup as the
	/// new state and the current button, captured before the write, as the old state.
	/// </summary>
	private void btnCancel_Click(object sender, RoutedEventArgs e)
	{
		KeyButtonParamBase keyButtonParamBase = new KeyButtonParamBase(_currentDevice);
		keyButtonParamBase.Copy(_currentDevice.CurrentButton);
		if (_currentDevice.SetKeyButtonFunction(buttonParamBackup, false))
		{
			KeyButtonFunctionChanged(buttonParamBackup, keyButtonParamBase);
			btnSave.IsEnabled = true;
			btnCancel.IsEnabled = false;
			// SetTurboController runs last and ends by disabling Save and Cancel, overriding the
			// Save state set just above.
			SetTurboController(buttonParamBackup);
		}
	}

	/// <summary>
	/// When the slider is released, the rounded value is copied into the text box. Save is enabled
	/// if the value differs from the rate stored on the device.
	/// </summary>
	private void sliderTurbo_PreviewMouseUp(object sender, MouseButtonEventArgs e)
	{
		tbTurbo.Text = Math.Round(sliderTurbo.Value).ToString();
		KeyButtonParamBase currentButton = _currentDevice.CurrentButton;
		turboPre = Math.Round(1000.0 / (double)((currentButton.FunctionId == 32) ? currentButton.Data[4] : ((currentButton.Data[1] << 8) | currentButton.Data[2])));
		double value = sliderTurbo.Value;
		btnSave.IsEnabled = value != turboPre;
	}

	/// <summary>
	/// Filters typing in the rate box so it holds at most three digits. Enter commits the value.
	/// </summary>
	private void tbTurbo_PreviewTextInput(object sender, TextCompositionEventArgs e)
	{
		KeyButtonParamBase currentButton = _currentDevice.CurrentButton;
		turboPre = Math.Round(1000.0 / (double)((currentButton.FunctionId == 32) ? currentButton.Data[4] : ((currentButton.Data[1] << 8) | currentButton.Data[2])));
		string text = e.Text;
		TextBox textBox = sender as TextBox;
		string input = textBox.Text;
		if (text == "\r")
		{
			double double1;
			// On Enter the value must be one to three digits; it is then clamped to 1 to 100, and
			// anything else resets it to 1.
			if (input != "" && Regex.IsMatch(input, "^[0-9]{1,3}$"))
			{
				double1 = Math.Round(double.Parse(input));
				if (double1 < 1.0)
				{
					tbTurbo.Text = "1";
					double1 = 1.0;
				}
				if (double1 > 100.0)
				{
					tbTurbo.Text = maxTurbo.ToString();
					double1 = 100.0;
				}
				sliderTurbo.Value = double1;
				btnSave.IsEnabled = double1 != turboPre;
			}
			else
			{
				tbTurbo.Text = "1";
				sliderTurbo.Value = 1.0;
				btnSave.IsEnabled = turboPre != 1.0;
			}
			sliderTurbo.Focus();
			return;
		}
		bool isMatch = Regex.IsMatch(text, "^[0-9]$");
		if (isMatch)
		{
			// Each digit is checked against the text it would produce, with the selection
			// replaced. With "12" and the caret at the end, typing "3" is allowed, but a fourth
			// digit is blocked.
			isMatch = Regex.IsMatch(input: input.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, text), pattern: "^[0-9]{0,3}$");
		}
		if (isMatch)
		{
			e.Handled = false;
		}
		else
		{
			// Handled = true discards the keystroke.
			e.Handled = true;
		}
	}

	/// <summary>
	/// Shows or hides the rate editor and moves the button row to match. Save is enabled only when
	/// the new checkbox state differs from the turbo state of the stored function.
	/// </summary>
	private void chkbTurbo_CheckChanged(object sender, RoutedEventArgs e)
	{
		CheckBox checkBox = sender as CheckBox;
		if (checkBox.IsChecked == true)
		{
			gdTurboParam.Visibility = Visibility.Visible;
			Grid.SetRow(gdButton, 2);
			// Checking is a change only if the stored function is not already a turbo id (3, 5 or
			// 32).
			btnSave.IsEnabled = _currentDevice.CurrentButton.FunctionId != 3 && _currentDevice.CurrentButton.FunctionId != 5 && (int)_currentDevice.CurrentButton.FunctionId != 32;
		}
		else
		{
			gdTurboParam.Visibility = Visibility.Hidden;
			Grid.SetRow(gdButton, 1);
			// Unchecking is a change only if the stored function is not already a plain
			// turbo-capable id (1, 4 or 31).
			btnSave.IsEnabled = _currentDevice.CurrentButton.FunctionId != 1 && _currentDevice.CurrentButton.FunctionId != 4 && (int)_currentDevice.CurrentButton.FunctionId != 31;
		}
		btnTip.Visibility = ((checkBox.IsChecked == true) ? Visibility.Visible : Visibility.Hidden);
	}

	/// <summary>
	/// Maps a function to its list index, or -1 when no entry matches. It also stores the result in
	/// selectedId.
	/// </summary>
	public int CetFunctionSelectedIndex(KeyButtonParamBase param)
	{
		selectedId = -1;
		// Click functions, plain or turbo, are mapped by the button code in Data[0].
		if (param.FunctionId == 1 || param.FunctionId == 3)
		{
			switch ((ButtonIndex)param.Data[0])
			{
			case ButtonIndex.Left:
				selectedId = 0;
				break;
			case ButtonIndex.Right:
				selectedId = 1;
				break;
			case ButtonIndex.Middle:
				selectedId = 2;
				break;
			case ButtonIndex.Forward:
				selectedId = 3;
				break;
			case ButtonIndex.Backward:
				selectedId = 4;
				break;
			case ButtonIndex.ScrollUp:
				selectedId = 6;
				break;
			case ButtonIndex.ScrollDown:
				selectedId = 7;
				break;
			case ButtonIndex.ScrollLeft:
				selectedId = 8;
				break;
			case ButtonIndex.ScrollRight:
				selectedId = 9;
				break;
			}
		}
		else if (param.FunctionId == 2)
		{
			selectedId = 5;
		}
		else if (param.FunctionId == 4 || param.FunctionId == 5)
		{
			// Vertical scroll: a Data[0] of 1 gives scroll up (6), 255 gives scroll down (7), and
			// any other value gives -1.
			if (param.Data[0] == 1)
			{
				selectedId = 6;
			}
			else if (param.Data[0] == byte.MaxValue)
			{
				selectedId = 7;
			}
		}
		else if (param.FunctionId == 34 || param.FunctionId == 5)
		{
			// For horizontal scroll, 255 gives left (8) and 1 gives right (9).
			if (param.Data[0] == byte.MaxValue)
			{
				selectedId = 8;
			}
			else if (param.Data[0] == 1)
			{
				selectedId = 9;
			}
		}
		else if (param.FunctionId == 31 || (int)param.FunctionId == 32)
		{
			// X comes from Data[0..1] and Y from Data[2..3]. Only a purely vertical or purely
			// horizontal move matches an entry; a diagonal or zero move gives -1.
			int moveX = Global.ByteToShort(param.Data[0], param.Data[1]);
			int moveY = Global.ByteToShort(param.Data[2], param.Data[3]);
			if (moveX == 0 && moveY < 0)
			{
				selectedId = 10;
			}
			else if (moveX == 0 && moveY > 0)
			{
				selectedId = 11;
			}
			else if (moveX < 0 && moveY == 0)
			{
				selectedId = 12;
			}
			else if (moveX > 0 && moveY == 0)
			{
				selectedId = 13;
			}
		}
		return selectedId;
	}

	/// <summary>
	/// Refreshes all state for the device's current button. Nothing changes when the device has no
	/// current button.
	/// </summary>
	public override void ReLoad()
	{
		if (_currentDevice.CurrentButton != null)
		{
			buttonParamBackup = new KeyButtonParamBase(_currentDevice);
			buttonParamBackup.Copy(_currentDevice.CurrentButton);
			// Only click or scroll turbo (3 or 5) is remembered here for reuse by list clicks.
			if (buttonParamBackup.FunctionId == 3 || buttonParamBackup.FunctionId == 5)
			{
				lastTurboParam = new KeyButtonParamBase(_currentDevice);
				lastTurboParam.Copy(buttonParamBackup);
			}
			selectedId = CetFunctionSelectedIndex(buttonParamBackup);
			if (_currentDevice.DevType == DeviceType.GAMING_KEYBOARD)
			{
				isWheel = _currentDevice.CurrentButton.KeyId == 10 || _currentDevice.CurrentButton.KeyId == 11 || _currentDevice.CurrentButton.KeyId == 12 || _currentDevice.CurrentButton.KeyId == 13;
				isGustureKey = _currentDevice.CurrentButton.KeyId == 16 || _currentDevice.CurrentButton.KeyId == 18 || _currentDevice.CurrentButton.KeyId == 17 || _currentDevice.CurrentButton.KeyId == 19;
			}
			else
			{
				// Other device types have neither wheel nor gesture keys, so both restrictions are
				// off.
				isGustureKey = (isWheel = false);
			}
			lvFunctionDetail.SelectedIndex = selectedId;
			// The panel is built from the live button, which matches the backup that was just
			// copied.
			SetTurboController(_currentDevice.CurrentButton);
		}
	}
}
