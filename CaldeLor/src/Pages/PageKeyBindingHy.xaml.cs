/*
 * Draws one check box per keyboard key over the product image and lets the user give a key a DKS,
 * MT, TGL or macro function. Clicking an unbound key opens a four-button menu, and clicking a
 * bound key opens the editor straight away. The editor is hosted in frameBinding and slides up as
 * row 1 of gdKeyConfig. Key state lives in the device's HyKeyParams list: each KeyTravelLabelParam
 * holds a reference to its HyKeyParam plus a BindingType used for display, and KeyBindingItems
 * lists every key whose function is not None. Saves and deletes write to the device first, and
 * only on success call SaveProfiles, update HyKeyParams and the list, and refresh the tick marks
 * on the preset DKS page. Loaded hooks the language, theme and button-style events and the
 * device's profile change, and Unloaded unhooks them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CaldeLor.Dialogs;
using CaldeLor.WpfWindows;
using BelteTor;
using LangLibrary;
using UiLibrary;

namespace CaldeLor.Pages
{
	public partial class PageKeyBindingHy : NavigationPage
	{
		/// <summary>
		/// Preset page shown in framePresetDKS. Its four check marks, slots 0 to 3, are set by
		/// CheckPresetDKS, CheckDeleteInfo and CheckDKSAddInfo.
		/// </summary>
		private PagePresetDKS _PresetDksPage;

		/// <summary>
		/// Data contexts for the four menu buttons; the XAML binds Icon and Tip. ThemeChanged swaps
		/// the icons and hover colours, and LanguageChanged sets the tips.
		/// </summary>
		private KeyBindingMenuParam DksMenu = new KeyBindingMenuParam();

		private KeyBindingMenuParam MtMenu = new KeyBindingMenuParam();

		private KeyBindingMenuParam TglMenu = new KeyBindingMenuParam();

		private KeyBindingMenuParam MacroMenu = new KeyBindingMenuParam();

		/// <summary>
		/// Backing field of BindingNumber, which holds text such as "3 / 87".
		/// </summary>
		public string _bindingNumber;

		/// <summary>
		/// Number of key labels built by the last InitButtonInfo; used as the denominator of
		/// BindingNumber.
		/// </summary>
		private int _totalKeyCount;

		/// <summary>
		/// Holds one entry per key whose function is not None. It is the ItemsSource of
		/// BindingItem, and InitPage attaches CollectionChanged to this instance.
		/// </summary>
		private ObservableCollection<KeyBindingItemParam> _keyBindingItems = new ObservableCollection<KeyBindingItemParam>();

		/// <summary>
		/// True while the pointer is over a key check box, kept by Chkb_MouseEnter and
		/// Chkb_MouseLeave.
		/// </summary>
		private bool _isMouseEnter;

		/// <summary>
		/// Rebuilt on every InitButtonInfo, with one label per key in the same order as
		/// HyKeyParams.
		/// </summary>
		private List<KeyTravelLabelParam> _travelLabelParams;

		/// <summary>
		/// Raised by ButtonSelected_Event; when it is null, nothing is called.
		/// </summary>
		public ButtonSelected CharactorButtonSelected;

		/// <summary>
		/// The product image is fixed at 830 by 400. InitButtonInfo shifts each key by half of any
		/// amount the canvas exceeds these sizes, so the keys stay over the centred image.
		/// </summary>
		private readonly double PRODUCT_IMAGE_WIDTH = 830.0;

		private readonly double PRODUCT_IMAGE_HEIGHT = 400.0;

		public override PageIndex PageId => PageIndex.KeyBinding;

		/// <summary>
		/// Null when _mainWnd is not a MainWindow. Used as the owner of the modal dialogs.
		/// </summary>
		private MainWindow _mainWindow => _mainWnd as MainWindow;

		public ObservableCollection<KeyBindingItemParam> KeyBindingItems
		{
			get
			{
				return _keyBindingItems;
			}
			set
			{
				SetValue(ref _keyBindingItems, value, notify: true, "KeyBindingItems");
			}
		}

		public string BindingNumber
		{
			get
			{
				return _bindingNumber;
			}
			set
			{
				// Notifies so that lbBindingValue, whose DataContext is this page, shows the new
				// text.
				SetValue(ref _bindingNumber, value, notify: true);
			}
		}

		/// <summary>
		/// Null for any device that is not a HyKeyboard. Many methods below call it without a
		/// check, so this page needs a HyKeyboard device.
		/// </summary>
		private HyKeyboard _hyKeyboard => fm as HyKeyboard;

		public PageKeyBindingHy(MainWindow mainWindow, DeviceBase device)
		{
			// Must run before InitPage, because InitPage uses the named elements this call
			// creates.
			InitializeComponent();
			InitPage(mainWindow, device);
			// Handlers are hooked per Loaded rather than in the constructor because a page can be
			// loaded and unloaded many times.
			base.Loaded += PageAdvanceHy_Loaded;
			base.Unloaded += PageAdvanceHy_Unloaded;
		}

		/// <summary>
		/// gdMask2 is the topmost layer. While it is visible it covers the whole page, and a click
		/// on it runs HideConfigMenu.
		/// </summary>
		public void SetMaskTop(Visibility isVisible)
		{
			gdMask2.Visibility = isVisible;
		}

		public void ButtonSelected_Event(object obj)
		{
			if (CharactorButtonSelected != null)
			{
				CharactorButtonSelected(obj);
			}
		}

		/// <summary>
		/// Language and theme are reapplied on each load, since either may have changed while the
		/// page was unloaded. LanguageChanged also builds the key boxes, which needs the canvas to
		/// have its laid-out size.
		/// </summary>
		private void PageAdvanceHy_Loaded(object sender, RoutedEventArgs e)
		{
			KeyBindingItems.CollectionChanged -= KeyBindingItems_CollectionChanged;
			KeyBindingItems.CollectionChanged += KeyBindingItems_CollectionChanged;
			LanguageChanged();
			ThemeChanged();
			base.SizeChanged += PageAdvanceHy_SizeChanged;
			Global.LanguageChanged += LanguageChanged;
			Global.ThemeChanged += ThemeChanged;
			ButtonStyleEventSetter.ButtonClick += btnSelected_Click;
			ButtonStyleEventSetter.BtnDeleteClick += btnDelete_Click;
			PagePresetDKS.DKSPrstChanged += DksPrsetChanged;
			if (fm != null)
			{
				fm.ProfileSelectedChanged = (DeviceBase.ProfileSelectedChangedEvent)Delegate.Combine(fm.ProfileSelectedChanged, new DeviceBase.ProfileSelectedChangedEvent(ProfileSelectedChanged));
			}
		}

		/// <summary>
		/// Removing with a new delegate instance works because delegates compare equal when their
		/// target and method match.
		/// </summary>
		private void PageAdvanceHy_Unloaded(object sender, RoutedEventArgs e)
		{
			base.SizeChanged -= PageAdvanceHy_SizeChanged;
			Global.LanguageChanged -= LanguageChanged;
			Global.ThemeChanged -= ThemeChanged;
			ButtonStyleEventSetter.ButtonClick -= btnSelected_Click;
			ButtonStyleEventSetter.BtnDeleteClick -= btnDelete_Click;
			KeyBindingItems.CollectionChanged -= KeyBindingItems_CollectionChanged;
			PagePresetDKS.DKSPrstChanged -= DksPrsetChanged;
			if (fm != null)
			{
				fm.ProfileSelectedChanged = (DeviceBase.ProfileSelectedChangedEvent)Delegate.Remove(fm.ProfileSelectedChanged, new DeviceBase.ProfileSelectedChangedEvent(ProfileSelectedChanged));
			}
		}

		/// <summary>
		/// Rereads the layout into HyKeyParams, then refetches the DKS, MT and TGL details before
		/// rebuilding the boxes. The device may raise this event off the UI thread, so the rebuild
		/// runs directly when CheckAccess is true and otherwise through Dispatcher.Invoke. Mode 0
		/// leaves the travel array as all zeros.
		/// </summary>
		private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
		{
			HyKeyboard hyKeyboard = fm as HyKeyboard;
			if (hyKeyboard == null)
			{
				return;
			}
			hyKeyboard.ReadLayoutInfo(ref hyKeyboard.HyKeyParams);
			GetKeyTravelParams();
			if (System.Windows.Application.Current.Dispatcher.CheckAccess())
			{
				InitButtonInfo(fm, 0, new byte[512]);
				return;
			}
			System.Windows.Application.Current.Dispatcher.Invoke(delegate
			{
				InitButtonInfo(fm, 0, new byte[512]);
			});
		}

		/// <summary>
		/// The menu margin is computed from the key's position when the menu opens and does not
		/// follow later layout, so any resize closes the menu and the editor.
		/// </summary>
		private void PageAdvanceHy_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (base.IsLoaded)
			{
				HideConfigMenu();
			}
		}

		/// <summary>
		/// Example: 3 bindings on a board of 87 keys gives "3 / 87".
		/// </summary>
		private void KeyBindingItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (sender is Collection<KeyBindingItemParam>)
			{
				BindingNumber = $"{((Collection<KeyBindingItemParam>)sender).Count} / {_totalKeyCount}";
				btnDeleteAll.Visibility = Visibility.Collapsed;
			}
			else
			{
				btnDeleteAll.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Raised from a row of the binding list, whose button Tag holds the KeyId. The method
		/// finds the matching key box, lifts it into cvSelected and opens the editor at once,
		/// without the function menu. If no box matches, the editor page receives null.
		/// </summary>
		private void btnSelected_Click(object sender, RoutedEventArgs e)
		{
			if (!(sender is Button))
			{
				return;
			}
			int keyId = Convert.ToInt32(((Button)sender).Tag);
			KeyTravelLabelParam keyTravelLabelParam = null;
			foreach (UIElement child in cvButtons.Children)
			{
				if (child is CheckBox checkBox && checkBox.DataContext is KeyTravelLabelParam keyTravelLabelParam2 && keyTravelLabelParam2.KeyId == keyId)
				{
					keyTravelLabelParam = keyTravelLabelParam2;
					SetCheckBoxSelected(checkBox, isSelected: true);
					// The break is needed: SetCheckBoxSelected has just removed this box from
					// cvButtons.Children, and a foreach cannot go on over a collection that
					// changed.
					break;
				}
			}
			gdMask.Visibility = gdSelectedKey.Visibility = Visibility.Visible;
			frameBinding.Navigate(new PageKeyBinding(this, keyTravelLabelParam));
			// Grows editor row 1 to the height of gdConfig in 200; the completion handler then
			// fixes the final height.
			AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200.0, GridColumnHeightScale_Completed);
		}

		/// <summary>
		/// Raised by a row's delete button, whose Tag holds the KeyId. After confirmation it clears
		/// that key on the device, resets its stored function to None, clears its preset mark and
		/// drops the row from KeyBindingItems.
		/// </summary>
		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			if (!(sender is Button))
			{
				return;
			}
			bool? flag = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.Warning), LangLibrary.Language.GetText(LangKey.SureForDeleteBind), (int)MessageBoxButton.OKCancel)
			{
				ShowInTaskbar = false,
				Owner = _mainWindow
			}.ShowDialog();
			// Continues only when the dialog returned true; a null or false result cancels.
			if (!(!flag.HasValue || !flag.Value))
			{
				int keyId = Convert.ToInt32(((Button)sender).Tag);
				foreach (KeyBindingItemParam item in KeyBindingItems)
				{
					if (item.KeyId != keyId)
					{
						continue;
					}
					bool failed = false;
					foreach (UIElement child in cvButtons.Children)
					{
						if (!(child is CheckBox checkBox) || !(checkBox.DataContext is KeyTravelLabelParam keyTravelLabelParam) || keyTravelLabelParam.KeyId != keyId)
						{
							continue;
						}
						byte[] travelFunctionData = new byte[2] { 8, 0 };
						if (_hyKeyboard.SetKeyFunction(keyTravelLabelParam.HyKeyTravelParam.KeyId, travelFunctionData))
						{
							if (keyTravelLabelParam.BindingType == HyKeyTravelFunctionIndex.Macro)
							{
								// Macro bindings also live in the profile's button table. That
								// entry is reset to the default profile's entry, and the profile
								// is then copied into ObscProfileBackup and BackupHarddiskProfile.
								_currentProfile.ButtonsParam[keyTravelLabelParam.ID].Copy(fm.ProfileDefalut.ButtonsParam[keyTravelLabelParam.ID]);
								_hyKeyboard.ObscProfileBackup[_currentProfile.ID] = _hyKeyboard.Clone(_currentProfile);
								_hyKeyboard.BackupHarddiskProfile(_currentProfile.ID, _currentProfile);
							}
							// The label's BindingType and the shared HyKeyParams entry are both
							// reset, so the box and the device model agree.
							keyTravelLabelParam.BindingType = HyKeyTravelFunctionIndex.None;
							_hyKeyboard.HyKeyParams[keyTravelLabelParam.ID].FunctionId = HyKeyTravelFunctionIndex.None;
							CheckDeleteInfo(keyTravelLabelParam.HyKeyTravelParam.KeyId, flag: false);
						}
						else
						{
							failed = true;
						}
						break;
					}
					if (!failed)
					{
						KeyBindingItems.Remove(item);
					}
					// The break is required because the foreach runs over KeyBindingItems, which
					// was just modified.
					break;
				}
			}
		}

		/// <summary>
		/// Returns the BrushEelement of the first adorner on the page as a ContentControl. Returns
		/// null when there is no adorner layer, no adorner, or the element is not a ContentControl.
		/// The cast assumes that first adorner is a DragAdorner.
		/// </summary>
		public ContentControl GetCurrentDragElement()
		{
			ContentControl result = null;
			AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
			if (adornerLayer != null)
			{
				Adorner[] adorners = adornerLayer.GetAdorners(this);
				if (adorners != null)
				{
					Adorner[] array = adorners;
					for (int i = 0; i < array.Length; i++)
					{
						result = ((DragAdorner)array[i]).BrushEelement as ContentControl;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same lookup as GetCurrentDragElement, but returns the first DragAdorner itself, or null.
		/// </summary>
		public DragAdorner GetCurrentDragAdorner()
		{
			DragAdorner result = null;
			AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
			if (adornerLayer != null)
			{
				Adorner[] adorners = adornerLayer.GetAdorners(this);
				if (adorners != null)
				{
					Adorner[] array = adorners;
					for (int i = 0; i < array.Length; i++)
					{
						result = (DragAdorner)array[i];
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Order matters here. fm must be set before GetKeyTravelParams and CheckPresetDKS read it,
		/// and the preset page must exist before CheckPresetDKS ticks its boxes. The device is cast
		/// to HyDevice for its image, so it must be one.
		/// </summary>
		private void InitPage(MainWindow mainWindow, DeviceBase device)
		{
			_mainWnd = mainWindow;
			fm = device;
			imgProduct.Width = PRODUCT_IMAGE_WIDTH;
			imgProduct.Height = PRODUCT_IMAGE_HEIGHT;
			imgProduct.Source = ((HyDevice)device).ImgTravel;
			BindingItem.ItemsSource = KeyBindingItems;
			// Dark-theme icons as a starting state; ThemeChanged sets them again on load.
			DksMenu.Icon = "/Images/KeyTravel/DKS.png";
			MtMenu.Icon = "/Images/KeyTravel/MT.png";
			TglMenu.Icon = "/Images/KeyTravel/TGL.png";
			MacroMenu.Icon = "/Images/KeyTravel/MACRO.png";
			btnDks.DataContext = DksMenu;
			btnMt.DataContext = MtMenu;
			btnTgl.DataContext = TglMenu;
			btnMacro.DataContext = MacroMenu;
			lbBindingValue.DataContext = this;
			frameBindingTest.Navigate(new PageKeyTest());
			KeyBindingItems.CollectionChanged += KeyBindingItems_CollectionChanged;
			GetKeyTravelParams();
			_PresetDksPage = new PagePresetDKS();
			framePresetDKS.Navigate(_PresetDksPage);
			CheckPresetDKS();
		}

		/// <summary>
		/// Fills in the detail fields of every DKS, MT and TGL key from the device. The byte
		/// layouts match the ones SaveKeyBindingConfig writes. DKS uses 9 bytes: Key1 to Key4,
		/// conditions 1 to 4, then sensitivity. MT uses Key1, Key2 and a delay. TGL uses Key1 and a
		/// delay. A failed read leaves that key unchanged, and macro and None keys are not touched.
		/// </summary>
		private void GetKeyTravelParams()
		{
			byte[] dksData = default(byte[]);
			byte[] mtData = default(byte[]);
			byte[] tglData = default(byte[]);
			if (_hyKeyboard == null)
			{
				return;
			}
			// The three buffers are reused by reference across all keys, and each successful read
			// refills one of them.
			foreach (HyKeyParam hyKeyParam in _hyKeyboard.HyKeyParams)
			{
				switch (hyKeyParam.FunctionId)
				{
				case HyKeyTravelFunctionIndex.DKS:
					if (_hyKeyboard.GetTdksFunction(hyKeyParam.KeyId, out dksData))
					{
						hyKeyParam.DKS_Key1 = dksData[0];
						hyKeyParam.DKS_Key2 = dksData[1];
						hyKeyParam.DKS_Key3 = dksData[2];
						hyKeyParam.DKS_Key4 = dksData[3];
						hyKeyParam.TriggerCondition1 = dksData[4];
						hyKeyParam.TriggerCondition2 = dksData[5];
						hyKeyParam.TriggerCondition3 = dksData[6];
						hyKeyParam.TriggerCondition4 = dksData[7];
						hyKeyParam.Sensitivity_DKS = dksData[8];
					}
					break;
				case HyKeyTravelFunctionIndex.MT:
					if (_hyKeyboard.GetMtFunction(hyKeyParam.KeyId, out mtData))
					{
						hyKeyParam.DKS_Key1 = mtData[0];
						hyKeyParam.DKS_Key2 = mtData[1];
						hyKeyParam.Delay_MT = (short)mtData[2];
					}
					break;
				case HyKeyTravelFunctionIndex.TGL:
					if (_hyKeyboard.GetTglFunction(hyKeyParam.KeyId, out tglData))
					{
						hyKeyParam.DKS_Key1 = tglData[0];
						hyKeyParam.Delay_TGL = (short)tglData[1];
					}
					break;
				}
			}
		}

		/// <summary>
		/// Besides setting the tips, this rebuilds every key box and the binding list through
		/// InitButtonInfo, which makes it the first build of the canvas on load.
		/// </summary>
		private void LanguageChanged()
		{
			InitButtonInfo(fm, 0, new byte[512]);
			DksMenu.Tip = LangLibrary.Language.GetText(LangKey.DKS);
			MtMenu.Tip = LangLibrary.Language.GetText(LangKey.MT);
			TglMenu.Tip = LangLibrary.Language.GetText(LangKey.TGL);
			MacroMenu.Tip = LangLibrary.Language.GetText(LangKey.Macro2);
		}

		private void ThemeChanged()
		{
			// Only Dark gets the grey palette and white icons; every other mode gets the light
			// palette and the _Purple icon set.
			if (Global.theme.Mode == ThemeColorIndex.Dark)
			{
				pathSharp.Fill = (bdKeyConfigMenu.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, 37, 37, 37)));
				gdMask.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(64, 0, 0, 0));
				gdMask2.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(96, 0, 0, 0));
				gdConfig.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(64, 0, 0, 0));
				gdKeyUnitConfig.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, 16, 16, 16));
				// The chained assignment gives all four menu buttons the same hover colour.
				string hoverColor = (MacroMenu.HoverColor = (TglMenu.HoverColor = (MtMenu.HoverColor = (DksMenu.HoverColor = "#FF464646"))));
				DksMenu.Icon = "/Images/KeyTravel/DKS.png";
				MtMenu.Icon = "/Images/KeyTravel/MT.png";
				TglMenu.Icon = "/Images/KeyTravel/TGL.png";
				MacroMenu.Icon = "/Images/KeyTravel/MACRO.png";
			}
			else
			{
				pathSharp.Fill = (bdKeyConfigMenu.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, 224, 224, 224)));
				gdMask.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 224, 224, 224));
				gdMask2.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 224, 224, 224));
				gdConfig.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(64, 224, 224, 224));
				gdKeyUnitConfig.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, 224, 224, 224));
				string hoverColor;
				string hoverColor2 = (hoverColor = (TglMenu.HoverColor = (MacroMenu.HoverColor = (MtMenu.HoverColor = "#FFFFFF"))));
				DksMenu.HoverColor = hoverColor;
				DksMenu.Icon = "/Images/KeyTravel/DKS_Purple.png";
				MtMenu.Icon = "/Images/KeyTravel/MT_Purple.png";
				TglMenu.Icon = "/Images/KeyTravel/TGL_Purple.png";
				MacroMenu.Icon = "/Images/KeyTravel/MACRO_Purple.png";
			}
		}

		/// <summary>
		/// Wraps a key label together with its matrix position and travel byte.
		/// </summary>
		public KeyTravelLabelParam KeyLabelToTravelLabel(KeyLabelParam param, int matrixId, byte value)
		{
			return new KeyTravelLabelParam(param, matrixId, value);
		}

		/// <summary>
		/// Rebuilds the key canvas and the binding list from the device. It returns early unless
		/// the device is an IKeyboard and a HyKeyboard. Label i is paired with HyKeyParams[i], so
		/// both lists must have the same order and HyKeyParams must hold at least as many entries
		/// as there are labels.
		/// </summary>
		public void InitButtonInfo(DeviceBase device, byte mode, byte[] travelData)
		{
			if (!(device is IKeyboard keyboard) || _hyKeyboard == null)
			{
				return;
			}
			List<LabelParamBase> list = keyboard.KeyParamToKeyLabelParam(new List<KeyButtonParamBase>(device.ObscKeyButtons));
			_travelLabelParams = new List<KeyTravelLabelParam>();
			byte[] array = new byte[128];
			// Only modes 4 to 6 copy a 128-byte slice, starting at (mode − 4) × 128 + 1. For
			// example, mode 5 copies travelData[129..256]. For other modes every travel byte stays
			// 0, and every caller in this page passes 0.
			if (mode >= 4 && mode <= 6 && travelData != null)
			{
				int num = mode - 4;
				Buffer.BlockCopy(travelData, num * 128 + 1, array, 0, 128);
			}
			int count = list.Count;
			_totalKeyCount = count;
			// Clearing the list raises CollectionChanged, which resets the counter before the loop
			// adds rows back.
			KeyBindingItems.Clear();
			cvButtons.Children.Clear();
			for (int i = 0; i < count; i++)
			{
				// The matrix id indexes the 128-byte travel array, so it must be below 128.
				int matrixId = keyboard.GetMatrixId(list[i].KeyId);
				KeyTravelLabelParam keyTravelLabelParam = KeyLabelToTravelLabel(list[i] as KeyLabelParam, matrixId, array[matrixId]);
				keyTravelLabelParam.HyKeyTravelParam = _hyKeyboard.HyKeyParams[i];
				keyTravelLabelParam.BindingType = _hyKeyboard.HyKeyParams[i].FunctionId;
				if (keyTravelLabelParam.BindingType != HyKeyTravelFunctionIndex.None)
				{
					KeyBindingItems.Add(new KeyBindingItemParam(keyTravelLabelParam));
				}
				_travelLabelParams.Add(keyTravelLabelParam);
				CheckBox checkBox = new CheckBox();
				if (keyTravelLabelParam.PathData != null)
				{
					checkBox.Style = (System.Windows.Style)FindResource("AdvanceKeyShapeStyle");
				}
				else
				{
					checkBox.Style = (System.Windows.Style)FindResource("AdvanceKeyStyle");
				}
				checkBox.DataContext = keyTravelLabelParam;
				checkBox.Width = keyTravelLabelParam.Width;
				checkBox.Height = keyTravelLabelParam.Height;
				checkBox.Tag = keyTravelLabelParam.KeyId;
				checkBox.Content = keyTravelLabelParam.Content;
				// Hooked to Checked, not Click, so CheckBox_Click runs only when a box becomes
				// checked.
				checkBox.Checked += CheckBox_Click;
				checkBox.MouseEnter += Chkb_MouseEnter;
				checkBox.MouseLeave += Chkb_MouseLeave;
				// ActualWidth is 0 before the first layout, so calls made before then place the
				// keys with no offset.
				double actualWidth = cvButtons.ActualWidth;
				double actualHeight = cvButtons.ActualHeight;
				// Horizontal offset is half of the canvas width beyond 830. For example, a canvas
				// 1030 wide moves each key right by 100; a canvas narrower than 830 adds nothing.
				double excess = ((actualWidth - PRODUCT_IMAGE_WIDTH > 0.0) ? (actualWidth - PRODUCT_IMAGE_WIDTH) : 0.0);
				double left = keyTravelLabelParam.Left + excess / 2.0;
				excess = ((actualHeight - PRODUCT_IMAGE_HEIGHT > 0.0) ? (actualHeight - PRODUCT_IMAGE_HEIGHT) : 0.0);
				double top = keyTravelLabelParam.Top + excess / 2.0;
				Canvas.SetLeft(checkBox, left);
				Canvas.SetTop(checkBox, top);
				cvButtons.Children.Add(checkBox);
			}
		}

		private void Chkb_MouseLeave(object sender, MouseEventArgs e)
		{
			_isMouseEnter = false;
		}

		private void Chkb_MouseEnter(object sender, MouseEventArgs e)
		{
			_isMouseEnter = true;
		}

		/// <summary>
		/// Runs when a box becomes checked. The IsFocused guard lets only user clicks through,
		/// since clicking focuses the box, while code that sets IsChecked on an unfocused box does
		/// nothing here.
		/// </summary>
		private void CheckBox_Click(object sender, RoutedEventArgs e)
		{
			if (!(sender is CheckBox checkBox) || !checkBox.IsFocused)
			{
				return;
			}
			bool? isChecked = checkBox.IsChecked;
			if (!(isChecked.HasValue && isChecked.Value))
			{
				return;
			}
			SetCheckBoxSelected(checkBox, isSelected: true);
			KeyTravelLabelParam keyTravelLabelParam = checkBox.DataContext as KeyTravelLabelParam;
			// An unbound key gets the function menu; a bound key skips the menu and opens its
			// editor.
			if (keyTravelLabelParam.HyKeyTravelParam.FunctionId == HyKeyTravelFunctionIndex.None)
			{
				// gdKeyConfig and gdKeyConfigMenu both span the whole page from the same origin,
				// so a point in gdKeyConfig can be used directly as the menu margin.
				Point point = checkBox.TranslatePoint(default(Point), gdKeyConfig);
				// Centres the 200-wide frame under the key and pulls it up by 15. Example: a 40 ×
				// 40 key at (300, 120) gives the margin (220, 145).
				double x = point.X + checkBox.Width / 2.0 - gdKeyConfigMenuFrame.Width / 2.0;
				double y = point.Y + checkBox.Height - 15.0;
				gdKeyConfigMenuFrame.Margin = new Thickness(x, y, 0.0, 0.0);
				gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Visible;
			}
			else
			{
				gdMask.Visibility = gdSelectedKey.Visibility = Visibility.Visible;
				gdKeyConfigMenu.Visibility = Visibility.Collapsed;
				frameBinding.Navigate(new PageKeyBinding(this, keyTravelLabelParam));
				AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200.0, GridColumnHeightScale_Completed);
			}
		}

		private void scvProduct_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_ = _isMouseEnter;
		}

		/// <summary>
		/// Detaches itself, then copies the animation's To value into the row's Height so the row
		/// keeps the end height. It assumes the first child timeline is a GridLengthAnimation that
		/// targets a RowDefinition.
		/// </summary>
		public void GridColumnHeightScale_Completed(object sender, EventArgs e)
		{
			if (sender is ClockGroup)
			{
				ClockGroup clockGroup = sender as ClockGroup;
				clockGroup.Completed -= GridColumnHeightScale_Completed;
				GridLengthAnimation gridLengthAnimation = (GridLengthAnimation)clockGroup.Children[0].Timeline;
				(Storyboard.GetTarget(gridLengthAnimation) as RowDefinition).Height = gridLengthAnimation.To;
			}
		}

		/// <summary>
		/// Shared by gdMask, gdSelectedKey and gdMask2: a click on any of these layers closes the
		/// menu and the editor.
		/// </summary>
		private void gdKeyConfigMenu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			HideConfigMenu();
		}

		private KeyTravelLabelParam GetSelectedKeyTravelParam()
		{
			CheckBox selectedCheckBox = GetSelectedCheckBox();
			if (selectedCheckBox != null)
			{
				return selectedCheckBox.DataContext as KeyTravelLabelParam;
			}
			return null;
		}

		/// <summary>
		/// The selected key is the only child of cvSelected; returns null when nothing is selected.
		/// </summary>
		private CheckBox GetSelectedCheckBox()
		{
			CheckBox result = null;
			if (cvSelected.Children.Count > 0)
			{
				result = cvSelected.Children[0] as CheckBox;
			}
			return result;
		}

		/// <summary>
		/// A UIElement can have only one visual parent, so the box is removed from one canvas
		/// before it is added to the other. Canvas.Left and Canvas.Top move with it, and cvSelected
		/// sits above gdMask, so the lifted key stays visible over the dimming. Deselecting clears
		/// all of cvSelected and adds the box back at the end of cvButtons.
		/// </summary>
		private void SetCheckBoxSelected(CheckBox chkb, bool isSelected)
		{
			if (chkb != null)
			{
				chkb.IsChecked = isSelected;
				if (isSelected)
				{
					cvButtons.Children.Remove(chkb);
					cvSelected.Children.Add(chkb);
				}
				else
				{
					cvSelected.Children.Clear();
					cvButtons.Children.Add(chkb);
				}
			}
		}

		/// <summary>
		/// BindingType is reset from the stored FunctionId, which throws away any function picked
		/// in the menu but not saved. The editor row is then shrunk back to 0.
		/// </summary>
		public void HideConfigMenu()
		{
			gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Collapsed;
			CheckBox selectedCheckBox = GetSelectedCheckBox();
			if (selectedCheckBox != null)
			{
				KeyTravelLabelParam keyTravelLabelParam = selectedCheckBox.DataContext as KeyTravelLabelParam;
				keyTravelLabelParam.BindingType = keyTravelLabelParam.HyKeyTravelParam.FunctionId;
				SetCheckBoxSelected(selectedCheckBox, isSelected: false);
			}
			AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], 0.0, 200.0, GridColumnHeightScale_Completed);
		}

		/// <summary>
		/// Called from the editor page. The method writes the key's function to the device and, on
		/// success, saves the profiles, stores param in the label and in HyKeyParams, and adds or
		/// replaces the key's row in the list. The menu and editor close whatever the result.
		/// </summary>
		public void SaveKeyBindingConfig(HyKeyParam param)
		{
			bool flag = false;
			if (param.FunctionId == HyKeyTravelFunctionIndex.DKS)
			{
				byte[] data = new byte[9] { param.DKS_Key1, param.DKS_Key2, param.DKS_Key3, param.DKS_Key4, param.TriggerCondition1, param.TriggerCondition2, param.TriggerCondition3, param.TriggerCondition4, param.Sensitivity_DKS };
				flag = _hyKeyboard.SetTdksFunction(param.KeyId, data);
				// The preset mark is computed from param itself once the write succeeds.
				if (flag)
				{
					CheckDKSAddInfo(param.KeyId, param);
				}
			}
			else if (param.FunctionId == HyKeyTravelFunctionIndex.MT)
			{
				byte[] data2 = new byte[3]
				{
					param.DKS_Key1,
					param.DKS_Key2,
					(byte)(param.Delay_MT & 0xFF)
				};
				flag = _hyKeyboard.SetMtFunction(param.KeyId, data2);
			}
			else if (param.FunctionId == HyKeyTravelFunctionIndex.TGL)
			{
				byte[] data3 = new byte[2]
				{
					param.DKS_Key1,
					(byte)(param.Delay_TGL & 0xFF)
				};
				flag = _hyKeyboard.SetTglFunction(param.KeyId, data3);
			}
			else if (param.FunctionId == HyKeyTravelFunctionIndex.Macro && _hyKeyboard != null)
			{
				// A macro is written as a custom button function. The method copies the key's
				// current button entry and maps MacroAddress to a macro id. Only if that id is
				// found in ObscMacroInfo does it fill Data and FunctionId and write; otherwise
				// flag stays false and nothing is saved.
				KeyButtonParamBase keyButtonParamBase = new KeyButtonParamBase(_hyKeyboard);
				int keyIndex = _hyKeyboard.GetKeyIndex(param.KeyId);
				KeyButtonParamBase keyButtonParamBase2 = fm.ObscKeyButtons[keyIndex];
				keyButtonParamBase.Copy(keyButtonParamBase2);
				keyButtonParamBase.IsCustom = true;
				keyButtonParamBase.Data = new byte[5];
				int theId = _hyKeyboard.MacroAdreesToIndex(param.MacroAddress);
				foreach (MacroInfo item in DeviceBase.ObscMacroInfo)
				{
					if (theId == item.TheId)
					{
						keyButtonParamBase.Data[0] = (byte)theId;
						keyButtonParamBase.Name = $"{item.Name}";
						keyButtonParamBase.Data[1] = 0;
						keyButtonParamBase.Data[2] = 1;
						keyButtonParamBase.FunctionId = 12;
						flag = fm.SetKeyButtonFunction(keyButtonParamBase, false);
						break;
					}
				}
			}
			if (flag)
			{
				_hyKeyboard.SaveProfiles();
				CheckBox selectedCheckBox = GetSelectedCheckBox();
				if (selectedCheckBox != null)
				{
					KeyTravelLabelParam keyTravelLabelParam = selectedCheckBox.DataContext as KeyTravelLabelParam;
					// A key that had no function gets a new row. A key that had one gets its row
					// replaced, which raises a Replace change so the ItemsControl shows the new
					// values.
					if (keyTravelLabelParam.HyKeyTravelParam.FunctionId == HyKeyTravelFunctionIndex.None)
					{
						keyTravelLabelParam.HyKeyTravelParam = param;
						_hyKeyboard.HyKeyParams[keyTravelLabelParam.ID] = param;
						KeyBindingItems.Add(new KeyBindingItemParam(keyTravelLabelParam));
					}
					else
					{
						keyTravelLabelParam.HyKeyTravelParam = param;
						_hyKeyboard.HyKeyParams[keyTravelLabelParam.ID] = param;
						for (int i = 0; i < KeyBindingItems.Count; i++)
						{
							if (KeyBindingItems[i].KeyId == keyTravelLabelParam.KeyId)
							{
								KeyBindingItems[i] = new KeyBindingItemParam(keyTravelLabelParam);
								break;
							}
						}
					}
					SetCheckBoxSelected(selectedCheckBox, isSelected: false);
				}
			}
			else
			{
				HideConfigMenu();
			}
			gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Collapsed;
			AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], 0.0, 200.0, GridColumnHeightScale_Completed);
		}

		/// <summary>
		/// Editor-side delete, which works on the currently selected box. Cancelling returns before
		/// anything changes, so the editor stays open.
		/// </summary>
		public void DeleteKeyBindingConfig(HyKeyParam param)
		{
			bool? flag = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.Warning), LangLibrary.Language.GetText(LangKey.SureForDeleteBind), (int)MessageBoxButton.OKCancel)
			{
				ShowInTaskbar = false,
				Owner = _mainWindow
			}.ShowDialog();
			if (!flag.HasValue || !flag.Value)
			{
				return;
			}
			byte[] travelFunctionData = new byte[2] { 8, 0 };
			bool flag2 = _hyKeyboard.SetKeyFunction(param.KeyId, travelFunctionData);
			if (flag2 && param.FunctionId == HyKeyTravelFunctionIndex.Macro)
			{
				// Here the button table is indexed by GetKeyIndex, while btnDelete_Click indexes
				// it by the label's ID.
				int keyIndex = _hyKeyboard.GetKeyIndex(param.KeyId);
				_currentProfile.ButtonsParam[keyIndex].Copy(fm.ProfileDefalut.ButtonsParam[keyIndex]);
				_hyKeyboard.ObscProfileBackup[_currentProfile.ID] = _hyKeyboard.Clone(_currentProfile);
				_hyKeyboard.BackupHarddiskProfile(_currentProfile.ID, _currentProfile);
			}
			if (flag2)
			{
				_hyKeyboard.SaveProfiles();
			}
			if (flag2)
			{
				CheckBox selectedCheckBox = GetSelectedCheckBox();
				if (selectedCheckBox != null)
				{
					KeyTravelLabelParam keyTravelLabelParam = selectedCheckBox.DataContext as KeyTravelLabelParam;
					if (keyTravelLabelParam != null)
					{
						keyTravelLabelParam.BindingType = HyKeyTravelFunctionIndex.None;
						_hyKeyboard.HyKeyParams[keyTravelLabelParam.ID].FunctionId = HyKeyTravelFunctionIndex.None;
						foreach (KeyBindingItemParam item in KeyBindingItems)
						{
							if (item.KeyId == keyTravelLabelParam.KeyId)
							{
								KeyBindingItems.Remove(item);
								CheckDeleteInfo(keyTravelLabelParam.HyKeyTravelParam.KeyId, flag: false);
								// The break is required because the foreach runs over the
								// collection that was just changed.
								break;
							}
						}
					}
					SetCheckBoxSelected(selectedCheckBox, isSelected: false);
				}
			}
			gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Collapsed;
			AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], 0.0, 200.0, GridColumnHeightScale_Completed);
		}

		/// <summary>
		/// Sets only the display BindingType, so the editor opens in DKS mode; the stored
		/// FunctionId changes only on save, and HideConfigMenu reverts the pick. The menu closes
		/// but the masks stay, and the editor row slides up. btnMt_Click, btnTgl_Click and
		/// btnMacro_Click follow the same steps.
		/// </summary>
		private void btnDks_Click(object sender, RoutedEventArgs e)
		{
			KeyTravelLabelParam selectedKeyTravelParam = GetSelectedKeyTravelParam();
			if (selectedKeyTravelParam != null)
			{
				selectedKeyTravelParam.BindingType = HyKeyTravelFunctionIndex.DKS;
			}
			gdKeyConfigMenu.Visibility = Visibility.Collapsed;
			frameBinding.Navigate(new PageKeyBinding(this, selectedKeyTravelParam));
			AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200.0, GridColumnHeightScale_Completed);
		}

		/// <summary>
		/// As btnDks_Click, for MT.
		/// </summary>
		private void btnMt_Click(object sender, RoutedEventArgs e)
		{
			KeyTravelLabelParam selectedKeyTravelParam = GetSelectedKeyTravelParam();
			if (selectedKeyTravelParam != null)
			{
				selectedKeyTravelParam.BindingType = HyKeyTravelFunctionIndex.MT;
			}
			gdKeyConfigMenu.Visibility = Visibility.Collapsed;
			frameBinding.Navigate(new PageKeyBinding(this, selectedKeyTravelParam));
			AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200.0, GridColumnHeightScale_Completed);
		}

		/// <summary>
		/// As btnDks_Click, for TGL.
		/// </summary>
		private void btnTgl_Click(object sender, RoutedEventArgs e)
		{
			KeyTravelLabelParam selectedKeyTravelParam = GetSelectedKeyTravelParam();
			if (selectedKeyTravelParam != null)
			{
				selectedKeyTravelParam.BindingType = HyKeyTravelFunctionIndex.TGL;
			}
			gdKeyConfigMenu.Visibility = Visibility.Collapsed;
			frameBinding.Navigate(new PageKeyBinding(this, selectedKeyTravelParam));
			AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200.0, GridColumnHeightScale_Completed);
		}

		/// <summary>
		/// As btnDks_Click, for a macro.
		/// </summary>
		private void btnMacro_Click(object sender, RoutedEventArgs e)
		{
			KeyTravelLabelParam selectedKeyTravelParam = GetSelectedKeyTravelParam();
			if (selectedKeyTravelParam != null)
			{
				selectedKeyTravelParam.BindingType = HyKeyTravelFunctionIndex.Macro;
			}
			gdKeyConfigMenu.Visibility = Visibility.Collapsed;
			frameBinding.Navigate(new PageKeyBinding(this, selectedKeyTravelParam));
			AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200.0, GridColumnHeightScale_Completed);
		}

		/// <summary>
		/// Scales gdProduct from 1.0 to scale with a zero TimeSpan. The grid's
		/// RenderTransformOrigin is its centre, so it scales about the middle.
		/// </summary>
		public void Zoom(double scale)
		{
			AnimationEffect.ScaleEasingAnimationShow(gdProduct, 1.0, scale, 0, new TimeSpan(0L), null);
		}

		private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.DeleteAll), LangLibrary.Language.GetText(LangKey.SureForDeleteAll), (int)MessageBoxButton.OKCancel)
			{
				ShowInTaskbar = false,
				Owner = _mainWindow
			}.ShowDialog();
		}

		private void btnTip_Click(object sender, RoutedEventArgs e)
		{
			// LangId 0 picks the _CN image; any other value picks the _EN image.
			WndImageNotice wndImageNotice = ((LangLibrary.Language.LangId != 0) ? new WndImageNotice(Global.ASSEMBLY_RESOURCE("/Images/HyImg/Key_Binding_Intro_LanbeRio_EN.png")) : new WndImageNotice(Global.ASSEMBLY_RESOURCE("/Images/HyImg/Key_Binding_Intro_LanbeRio_CN.png")));
			wndImageNotice.ShowInTaskbar = false;
			wndImageNotice.Owner = _mainWindow;
			wndImageNotice.ShowDialog();
		}

		/// <summary>
		/// Passes the values to the editor only if frameBinding currently shows a PageKeyBinding;
		/// otherwise it does nothing.
		/// </summary>
		public void SetDksPresetsParam(HyKeyParam keyParam)
		{
			if (frameBinding.Content is PageKeyBinding pageKeyBinding)
			{
				pageKeyBinding.SetDksPresetsParam(keyParam);
			}
		}

		/// <summary>
		/// Handles a toggle on the preset page. Slot index maps to a key id and a preset list
		/// entry: 0→26 and entry 2, 1→4 and entry 0, 2→22 and entry 3, 3→7 and entry 1.
		/// CheckPresetDKS, CheckDeleteInfo and CheckDKSAddInfo repeat this table, so all four must
		/// change together. Key3, Key4 and conditions 3 and 4 keep their defaults. A flag of 1
		/// saves the preset; any other value deletes it.
		/// </summary>
		public void DksPrsetChanged(int index, int flag)
		{
			DKSPresetsParam dKSPresetsParam = new DKSPresetsParam();
			HyKeyParam hyKeyParam = new HyKeyParam();
			if (index == 0)
			{
				hyKeyParam.KeyId = 26;
				hyKeyParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
				hyKeyParam.DKS_Key1 = dKSPresetsParam.DksKeysList[2].Key1;
				hyKeyParam.DKS_Key2 = dKSPresetsParam.DksKeysList[2].Key2;
				hyKeyParam.Sensitivity_DKS = dKSPresetsParam.DksKeysList[2].TriggerTravel;
				hyKeyParam.TriggerCondition1 = 31;
				hyKeyParam.TriggerCondition2 = 32;
			}
			else if (index == 1)
			{
				hyKeyParam.KeyId = 4;
				hyKeyParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
				hyKeyParam.DKS_Key1 = dKSPresetsParam.DksKeysList[0].Key1;
				hyKeyParam.DKS_Key2 = dKSPresetsParam.DksKeysList[0].Key2;
				hyKeyParam.Sensitivity_DKS = dKSPresetsParam.DksKeysList[0].TriggerTravel;
				hyKeyParam.TriggerCondition1 = 31;
				hyKeyParam.TriggerCondition2 = 32;
			}
			else if (index == 2)
			{
				hyKeyParam.KeyId = 22;
				hyKeyParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
				hyKeyParam.DKS_Key1 = dKSPresetsParam.DksKeysList[3].Key1;
				hyKeyParam.DKS_Key2 = dKSPresetsParam.DksKeysList[3].Key2;
				hyKeyParam.Sensitivity_DKS = dKSPresetsParam.DksKeysList[3].TriggerTravel;
				hyKeyParam.TriggerCondition1 = 31;
				hyKeyParam.TriggerCondition2 = 32;
			}
			else if (index == 3)
			{
				hyKeyParam.KeyId = 7;
				hyKeyParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
				hyKeyParam.DKS_Key1 = dKSPresetsParam.DksKeysList[1].Key1;
				hyKeyParam.DKS_Key2 = dKSPresetsParam.DksKeysList[1].Key2;
				hyKeyParam.Sensitivity_DKS = dKSPresetsParam.DksKeysList[1].TriggerTravel;
				hyKeyParam.TriggerCondition1 = 31;
				hyKeyParam.TriggerCondition2 = 32;
			}
			if (flag == 1)
			{
				SavePresetDksConfig(hyKeyParam);
			}
			else
			{
				DeletePresetDksConfig(hyKeyParam);
			}
		}

		/// <summary>
		/// Writes the same 9-byte DKS layout as SaveKeyBindingConfig, and then does nothing more
		/// unless the write succeeds. Only children of cvButtons are searched, and each one is cast
		/// to CheckBox, so the key must not be the one currently lifted into cvSelected. The loop
		/// uses continue instead of break, so every box with this key id is updated.
		/// </summary>
		public void SavePresetDksConfig(HyKeyParam param)
		{
			if (param.FunctionId != HyKeyTravelFunctionIndex.DKS)
			{
				return;
			}
			byte[] data = new byte[9] { param.DKS_Key1, param.DKS_Key2, param.DKS_Key3, param.DKS_Key4, param.TriggerCondition1, param.TriggerCondition2, param.TriggerCondition3, param.TriggerCondition4, param.Sensitivity_DKS };
			if (_hyKeyboard.SetTdksFunction(param.KeyId, data))
			{
				_hyKeyboard.SaveProfiles();
				foreach (UIElement child in cvButtons.Children)
				{
					KeyTravelLabelParam keyTravelLabelParam = ((CheckBox)child).DataContext as KeyTravelLabelParam;
					if (keyTravelLabelParam.HyKeyTravelParam.KeyId != param.KeyId)
					{
						continue;
					}
					keyTravelLabelParam.BindingType = HyKeyTravelFunctionIndex.DKS;
					if (keyTravelLabelParam.HyKeyTravelParam.FunctionId == HyKeyTravelFunctionIndex.None)
					{
						keyTravelLabelParam.HyKeyTravelParam = param;
						_hyKeyboard.HyKeyParams[keyTravelLabelParam.ID] = param;
						KeyBindingItems.Add(new KeyBindingItemParam(keyTravelLabelParam));
						continue;
					}
					keyTravelLabelParam.HyKeyTravelParam = param;
					_hyKeyboard.HyKeyParams[keyTravelLabelParam.ID] = param;
					for (int i = 0; i < KeyBindingItems.Count; i++)
					{
						if (KeyBindingItems[i].KeyId == keyTravelLabelParam.KeyId)
						{
							KeyBindingItems[i] = new KeyBindingItemParam(keyTravelLabelParam);
							break;
						}
					}
				}
			}
			gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Collapsed;
			AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], 0.0, 200.0, GridColumnHeightScale_Completed);
		}

		/// <summary>
		/// Clears the key's function on the device and, on success, saves the profiles, resets the
		/// stored function of each box with that key id and removes its row from the binding list.
		/// </summary>
		public void DeletePresetDksConfig(HyKeyParam param)
		{
			MsgBoxDlg msgBoxDlg = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.Warning), LangLibrary.Language.GetText(LangKey.SureForDeleteBind), (int)MessageBoxButton.OKCancel);
			msgBoxDlg.ShowInTaskbar = false;
			msgBoxDlg.Owner = _mainWindow;
			byte[] travelFunctionData = new byte[2] { 8, 0 };
			bool flag = _hyKeyboard.SetKeyFunction(param.KeyId, travelFunctionData);
			if (flag)
			{
				_hyKeyboard.SaveProfiles();
			}
			if (flag)
			{
				foreach (UIElement child in cvButtons.Children)
				{
					KeyTravelLabelParam keyTravelLabelParam = ((CheckBox)child).DataContext as KeyTravelLabelParam;
					if (keyTravelLabelParam.HyKeyTravelParam.KeyId != param.KeyId)
					{
						continue;
					}
					keyTravelLabelParam.BindingType = HyKeyTravelFunctionIndex.None;
					_hyKeyboard.HyKeyParams[keyTravelLabelParam.ID].FunctionId = HyKeyTravelFunctionIndex.None;
					foreach (KeyBindingItemParam item in KeyBindingItems)
					{
						if (item.KeyId == keyTravelLabelParam.KeyId)
						{
							KeyBindingItems.Remove(item);
							break;
						}
					}
				}
			}
			gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Collapsed;
			AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], 0.0, 200.0, GridColumnHeightScale_Completed);
		}

		/// <summary>
		/// Run once by InitPage. For each of the four preset keys that is bound to DKS, it ticks
		/// the matching slot when the stored values equal the preset and unticks it when they
		/// differ. Preset keys with another function, or none, leave their slot as the preset page
		/// set it.
		/// </summary>
		public void CheckPresetDKS()
		{
			DKSPresetsParam dKSPresetsParam = new DKSPresetsParam();
			dKSPresetsParam.SetTheme(ThemeColorIndex.Dark);
			foreach (HyKeyParam key in _hyKeyboard.HyKeyParams)
			{
				if (key.FunctionId != HyKeyTravelFunctionIndex.DKS)
				{
					continue;
				}
				int slot = -1;
				int presetIndex = -1;
				if (key.KeyId == 26)
				{
					slot = 0;
					presetIndex = 2;
				}
				else if (key.KeyId == 4)
				{
					slot = 1;
					presetIndex = 0;
				}
				else if (key.KeyId == 22)
				{
					slot = 2;
					presetIndex = 3;
				}
				else if (key.KeyId == 7)
				{
					slot = 3;
					presetIndex = 1;
				}
				if (slot != -1)
				{
					bool flag = CompareDksParam(dKSPresetsParam.DksKeysList[presetIndex], key);
					_PresetDksPage.SetCheckBoxFlag(slot, flag);
				}
			}
		}

		/// <summary>
		/// Compares only Key1, Key2, trigger travel against Sensitivity_DKS, and the fixed
		/// conditions 31 and 32; Key3, Key4 and conditions 3 and 4 are not compared.
		/// </summary>
		private bool CompareDksParam(DKSPresetsParam paramDks, HyKeyParam paramKey)
		{
			if (paramDks.Key1 == paramKey.DKS_Key1 && paramDks.Key2 == paramKey.DKS_Key2 && paramDks.TriggerTravel == paramKey.Sensitivity_DKS && 31 == paramKey.TriggerCondition1)
			{
				return 32 == paramKey.TriggerCondition2;
			}
			return false;
		}

		/// <summary>
		/// Maps a preset key id to its slot and passes flag through to that check box. Keys outside
		/// the four are ignored, and both callers pass false.
		/// </summary>
		public void CheckDeleteInfo(int KeyId, bool flag)
		{
			int slot = -1;
			if (KeyId == 26)
			{
				slot = 0;
			}
			else if (KeyId == 4)
			{
				slot = 1;
			}
			else if (KeyId == 22)
			{
				slot = 2;
			}
			else if (KeyId == 7)
			{
				slot = 3;
			}
			if (slot != -1)
			{
				_PresetDksPage.SetCheckBoxFlag(slot, flag);
			}
		}

		/// <summary>
		/// Example: key 4 maps to slot 1 and list entry 0. A DKS save on key 4 with a Key1 that
		/// differs from entry 0 unticks slot 1.
		/// </summary>
		public void CheckDKSAddInfo(int KeyId, HyKeyParam param)
		{
			int slot = -1;
			int presetIndex = -1;
			if (KeyId == 26)
			{
				slot = 0;
				presetIndex = 2;
			}
			else if (KeyId == 4)
			{
				slot = 1;
				presetIndex = 0;
			}
			else if (KeyId == 22)
			{
				slot = 2;
				presetIndex = 3;
			}
			else if (KeyId == 7)
			{
				slot = 3;
				presetIndex = 1;
			}
			if (slot != -1)
			{
				DKSPresetsParam paramDks = new DKSPresetsParam();
				bool state = CompareDksParam(paramDks.DksKeysList[presetIndex], param);
				_PresetDksPage.SetCheckBoxFlag(slot, state);
			}
		}

		/// <summary>
		/// Adds nothing to KeyTravelLabelParam except a parameterless constructor.
		/// </summary>
		public class AdvanceKeyLabelParam : KeyTravelLabelParam
		{
			public AdvanceKeyLabelParam()
			{
			}
		}

		/// <summary>
		/// Delegate type of CharactorButtonSelected; it takes one object argument.
		/// </summary>
		public delegate void ButtonSelected(object obj);
	}
}
