/*
 * Lets the user pick a class and then a shortcut from two linked combo boxes, encodes that pair as
 * a function id plus a small data array, and writes it to the device's current button while
 * keeping one copy of the prior setting for undo. ReLoad runs the reverse path: it decodes the
 * button's stored function id and first two data bytes back into class and shortcut indices and
 * selects them without the combo handlers firing twice. The fields classId and shortcutId are
 * shared by ReLoad, btnSave_Click and CmbbClass_SelectionChanged, which reselects the stored
 * shortcut when the user returns to its class. Any change to a slider, radio button or shortcut
 * enables Save, a successful save enables Cancel, and a successful cancel swaps the two back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BelteTor;
using LangLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// Interaction logic for MenuShortcutJm.xaml
    /// </summary>
    public partial class MenuShortcutJm : MenuBase
    {
        /// <summary>
        /// Class index of the button's decoded or last saved shortcut. While decoding, ReLoad uses
        /// -1 to mean no match, then turns it into 0 before any combo reads it.
        /// </summary>
        private int classId = 0;
        /// <summary>
        /// Shortcut index within classId's list. CmbbClass_SelectionChanged restores it only when
        /// the class matches and the index still fits the list shown.
        /// </summary>
        private int shortcutId = 0;

        /// <summary>
        /// Shared by both radio buttons as their DataContext. btnSave_Click writes its Mode as the
        /// focus-mode data byte, and ReLoad sets it from the device.
        /// </summary>
        private FocusMode focusMode = new FocusMode();

        /// <summary>
        /// InitializeComponent must come first because InitPage uses the named controls. InitPage
        /// reads _currentDevice through GetShortcutClassString, so it follows InitParam, which
        /// receives the device.
        /// </summary>
        public MenuShortcutJm(MainWindow mainWindow, DeviceBase device)
        { 
            InitializeComponent();
           

            InitParam(mainWindow, device);
            InitPage();

            // Slider, radio and global handlers live only while the page is loaded. The combo
            // handlers are attached later, by ReLoad.
            Loaded += MenuShortcut_Loaded;
            Unloaded += MenuShortcut_Unloaded;
        }

        /// <summary>
        /// Refreshes text and colors on every load, since the language or theme may have changed
        /// while the page was unloaded. It then subscribes the change handlers that Unloaded
        /// removes.
        /// </summary>
        private void MenuShortcut_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();

            sliderDiam.ValueChanged += SliderDiam_ValueChanged;
            sliderOpacity.ValueChanged += SliderOpacity_ValueChanged;


            // Checked and Unchecked go to the same handler, so toggling either radio enables Save.
            chkbHolddown.Checked += ChkbHolddown_CheckChanged;
            chkbHolddown.Unchecked += ChkbHolddown_CheckChanged;
            chkbSwitch.Checked += ChkbSwitch_CheckChanged;
            chkbSwitch.Unchecked += ChkbSwitch_CheckChanged;

            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
        }

        /// <summary>
        /// Also detaches the combo handlers that ReLoad attached, so a page that is unloaded and
        /// loaded again gets them back only on the next ReLoad.
        /// </summary>
        private void MenuShortcut_Unloaded(object sender, RoutedEventArgs e)
        {
            cmbbClass.SelectionChanged -= CmbbClass_SelectionChanged;
            cmbbShortcut.SelectionChanged -= CmbbShortcut_SelectionChanged;

            sliderDiam.ValueChanged -= SliderDiam_ValueChanged;
            sliderOpacity.ValueChanged -= SliderOpacity_ValueChanged;

            chkbHolddown.Checked -= ChkbHolddown_CheckChanged;
            chkbHolddown.Unchecked -= ChkbHolddown_CheckChanged;
            chkbSwitch.Checked -= ChkbSwitch_CheckChanged;
            chkbSwitch.Unchecked -= ChkbSwitch_CheckChanged;

            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
        }

        /// <summary>
        /// Rebuilds the class list in the current language while keeping the selected position. A
        /// negative index (nothing selected) becomes 0. Setting SelectedIndex raises
        /// CmbbClass_SelectionChanged when ReLoad has attached it, which also refills the shortcut
        /// list in the new language.
        /// </summary>
        private void LanguageChanged()
        {
            int index = cmbbClass.SelectedIndex;
            if (index < 0)
                index = 0;
            // A new ItemsSource replaces the whole list, so the saved position is put back
            // afterwards.
            cmbbClass.ItemsSource = GetShortcutClassString();
            cmbbClass.SelectedIndex = index;
        }

        /// <summary>
        /// Dark mode uses a fixed gray (49, 49, 49) background with white text, and any other mode
        /// uses a white background with dark text. Each chained assignment shares one brush among
        /// the controls listed.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Black)
            {
                cmbbClass.Background = cmbbShortcut.Background = sliderDiam.Background = sliderOpacity.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                cmbbClass.Foreground = cmbbShortcut.Foreground = chkbHolddown.Foreground = chkbSwitch.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                chkbHolddown.BorderBrush = chkbSwitch.BorderBrush = sliderDiam.BorderBrush = sliderOpacity.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
            }
            else
            {
                cmbbClass.Background = cmbbShortcut.Background = sliderDiam.Background = sliderOpacity.Background = new SolidColorBrush(Global.COLOR_WHITE);
                chkbHolddown.Foreground = chkbSwitch.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                cmbbClass.Foreground = cmbbShortcut.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                chkbHolddown.BorderBrush = chkbSwitch.BorderBrush = sliderDiam.BorderBrush = sliderOpacity.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
            }
        }

        /// <summary>
        /// Toggling a radio button only enables Save. The selected mode is read from focusMode when
        /// Save is clicked.
        /// </summary>
        private void ChkbHolddown_CheckChanged(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }

        private void ChkbSwitch_CheckChanged(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Any diameter change enables Save. InitPage limits the slider to 20 through 540.
        /// </summary>
        private void SliderDiam_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Any opacity change enables Save. InitPage limits the slider to 1 through 100.
        /// </summary>
        private void SliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Refills the shortcut list for the chosen class and picks the entry to show. When the
        /// class equals classId and shortcutId still fits, the stored shortcut is reselected;
        /// otherwise the first entry is. Example: a button decoded as VirtualDesktop/NextDesktop
        /// shows NextDesktop, choosing Office then shows its first item, and returning to
        /// VirtualDesktop shows NextDesktop again.
        /// </summary>
        private void CmbbClass_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // ReLoad calls this directly with e set to null, so the handler reads only the sender.
            // A negative index disables the shortcut list and Save.
            int index = (sender as ComboBox).SelectedIndex;
            if (index < 0)
            {
                cmbbShortcut.SelectedIndex = -1;
                cmbbShortcut.IsEnabled = false;
                btnSave.IsEnabled = false;
                return;
            }
            cmbbShortcut.IsEnabled = true;
            // The combo position is cast straight to ShortcutClass, so the order of the class list
            // must match that enum.
            string[] nameStr = GetShortcutNameString((KeyButtonParamBase.ShortcutClass)index);
            cmbbShortcut.ItemsSource = nameStr;
            // The length check matters because GetShortcutNameString can shorten the Assist list
            // on some mouse keys, which can leave a stored index past the end.
            if (index == classId && shortcutId < nameStr.Length)
                cmbbShortcut.SelectedIndex = shortcutId;
            else
                cmbbShortcut.SelectedIndex = 0;
        }

        /// <summary>
        /// A valid selection enables Save and sizes the focus panel, while a negative one only
        /// disables Save.
        /// </summary>
        private void CmbbShortcut_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = (sender as ComboBox).SelectedIndex;
            if (index < 0)
            {
                btnSave.IsEnabled = false;
                return;
            }

            btnSave.IsEnabled = true;
            // Only class position 4 with shortcut position 3 opens the panel holding the sliders
            // and radios to a height of 266. Every other pair collapses it to height 0, so it
            // takes no space.
            if(cmbbClass.SelectedIndex == 4 && index == 3)
            {
                gdFocuse.Height = 266;
            }
            else
            {
                gdFocuse.Height = 0;
            }
               
        }

        // 获取快捷键类型列表
        private string[] GetShortcutClassString()
        {
            // Devices that do not implement IMutiAppShortCut lose the last class. With n language
            // ids only the first n-1 are shown, so that class can never be chosen on such devices.
            int length = KeyButtonParamBase.SHORTCUTCLASS_LANG_ID.Length;
            if (!(_currentDevice is IMutiAppShortCut))
                length = KeyButtonParamBase.SHORTCUTCLASS_LANG_ID.Length - 1;
            string[] value = new string[length];
            for (int i = 0; i < length; i++)
            {
                // Text is looked up at call time, so calling this again after a language switch
                // yields the new strings.
                value[i] = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUTCLASS_LANG_ID[i]);
            }
            return value;
        }

        // 获取快捷键按键名列表
        private string[] GetShortcutNameString(KeyButtonParamBase.ShortcutClass value)
        {
            // This local classId holds the chosen class's language-key list, and inside this
            // method it hides the field of the same name.
            LangKey[] classId;
            switch (value) 
            {
                case KeyButtonParamBase.ShortcutClass.Edit:
                    classId = KeyButtonParamBase.SHORTCUT_EDIT_LANG_ID;
                    break;
                case KeyButtonParamBase.ShortcutClass.Office:
                    classId = KeyButtonParamBase.SHORTCUT_OFFICE_LANG_ID;
                    break;
                case KeyButtonParamBase.ShortcutClass.Windows:
                    classId = KeyButtonParamBase.SHORTCUT_WINDOWS_LANG_ID;
                    break;
                case KeyButtonParamBase.ShortcutClass.System:
                    classId = KeyButtonParamBase.SHORTCUT_SYSTEM_LANG_ID;
                    break;
                case KeyButtonParamBase.ShortcutClass.Assist:
                    classId = KeyButtonParamBase.SHORTCUT_ASSIST_LANG_ID;
                    break;
                case KeyButtonParamBase.ShortcutClass.VirtualDesktop:
                    classId = KeyButtonParamBase.SHORTCUT_VIRTUAL_DESKTOP_LANG_ID;
                    break;
                case KeyButtonParamBase.ShortcutClass.Others:
                    classId = KeyButtonParamBase.SHORTCUT_OTHERS_LANG_ID;
                    break;
                // Any value outside the listed classes falls back to the Edit list.
                default:
                    classId = KeyButtonParamBase.SHORTCUT_EDIT_LANG_ID;
                    break;
            }

            int length = classId.Length;
            // Reads _currentDevice.CurrentButton, so on a mouse a button must be selected before
            // this is called.
            if(_currentDevice.DevType == DeviceType.Mouse)
            {
                bool isDPI = _currentDevice.CurrentButton.KeyId >= 10 && _currentDevice.CurrentButton.KeyId <= 13;
                bool isWhell = _currentDevice.CurrentButton.KeyId >= 16 && _currentDevice.CurrentButton.KeyId <= 19;

                // For mouse keys whose KeyId is 10 to 13 (isDPI) or 16 to 19 (isWhell), the Assist
                // list drops its last entry. For example, KeyId 17 with n Assist keys gives n-1
                // names. Other classes, other keys and keyboard devices keep the full list.
                if (value == KeyButtonParamBase.ShortcutClass.Assist && (isDPI || isWhell))
                    length--;
            }

            // Only the first length keys are translated, which is how the shortened Assist list
            // loses its last item.
            string[] returnValue = new string[length];

            for (int i = 0; i < length; i++)
            {
                returnValue[i] = LangLibrary.Language.GetText(classId[i]);
            }
            return returnValue;
        }

        /// <summary>
        /// Fills the class list once at construction and hands focusMode to both radios. The
        /// selection itself is left to ReLoad.
        /// </summary>
        private void InitPage()
        {
            cmbbClass.ItemsSource = GetShortcutClassString();
            chkbHolddown.DataContext = focusMode;
            chkbSwitch.DataContext = focusMode;

            sliderDiam.Minimum = 20;
            sliderDiam.Maximum = 540;
            sliderOpacity.Minimum = 1;
            sliderOpacity.Maximum = 100;
        }

        /// <summary>
        /// Encodes the selected class and shortcut into a new button parameter and writes it to the
        /// device. The selected indices become classId and shortcutId first, so later class
        /// switches reselect this choice. A negative index on either combo only disables Save.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            classId = cmbbClass.SelectedIndex;
            shortcutId = cmbbShortcut.SelectedIndex;
            if (classId < 0 || shortcutId < 0)
            {
                btnSave.IsEnabled = false;
                return;
            }

            // newParam starts as a copy of the backup, so every field this method does not set
            // comes from it. Only then is the backup overwritten with the button's present state,
            // which Cancel restores. Swapping these two steps would base newParam on the current
            // button instead.
            KeyButtonParamBase newParam = new KeyButtonParamBase(_currentDevice);
            newParam.Copy(buttonParamBackup);
            KeyButtonParamBase previousBackup = new KeyButtonParamBase(_currentDevice);
            previousBackup.Copy(buttonParamBackup);

            buttonParamBackup.Copy(_currentDevice.CurrentButton);

            // 设置功能
            newParam.Data = new byte[5];
            // Data was just replaced by five zero bytes, so only the bytes a branch writes are
            // non-zero. Most shortcuts fill bytes 0 and 1, while Calculator and focus mode fill
            // only byte 0.
            newParam.IsCustom = true;
            // functionId stays 0x00 when no branch assigns it: for the Others class, and for
            // Office, System or Assist indices that match none of their cases. Edit, Windows and
            // VirtualDesktop set the shortcut function id after their chains, whichever index
            // matched.
            byte functionId = 0x00;
            if (classId == (int)KeyButtonParamBase.ShortcutClass.Edit)
            {
                // The name is the shortcut's text in the language active at save time.
                newParam.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_EDIT_LANG_ID[shortcutId]);
                if (shortcutId == (int)KeyButtonParamBase.EditIndex.CTRLC)
                {
                    newParam.Data[0] = 0x01;
                    newParam.Data[1] = 0x1B;
                }
                else if (shortcutId == (int)KeyButtonParamBase.EditIndex.CTRLX)
                {
                    newParam.Data[0] = 0x01;
                    newParam.Data[1] = 0x06;
                }
                else if (shortcutId == (int)KeyButtonParamBase.EditIndex.CTRLV)
                {
                    newParam.Data[0] = 0x01;
                    newParam.Data[1] = 0x19;
                }
                else if (shortcutId == (int)KeyButtonParamBase.EditIndex.CTRLA)
                {
                    newParam.Data[0] = 0x01;
                    newParam.Data[1] = 0x16;
                }
                else if (shortcutId == (int)KeyButtonParamBase.EditIndex.CTRLZ)
                {
                    newParam.Data[0] = 0x01;
                    newParam.Data[1] = 0x13;
                }
                else if (shortcutId == (int)KeyButtonParamBase.EditIndex.CTRLY)
                {
                    newParam.Data[0] = 0x01;
                    newParam.Data[1] = 0x1D;
                }
                else if (shortcutId == (int)KeyButtonParamBase.EditIndex.CTRLS)
                {
                    newParam.Data[0] = 0x01;
                    newParam.Data[1] = 0x1C;
                }
                else if (shortcutId == (int)KeyButtonParamBase.EditIndex.CTRLF)
                {
                    newParam.Data[0] = 0x01;
                    newParam.Data[1] = 0x04;
                }
                functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
            }
            else if (classId == (int)KeyButtonParamBase.ShortcutClass.Office)
            {
                // Office entries pick their function id one by one. Most use FUNCTIONID_SHORTKEY,
                // while Morefuntcions and Search use FUNCTIONID_COMMON_CC.
                newParam.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_OFFICE_LANG_ID[shortcutId]);
                if (shortcutId == (int)KeyButtonParamBase.OfficeIndex.Word)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x16;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
                else if (shortcutId == (int)KeyButtonParamBase.OfficeIndex.Excle)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x13;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
                else if (shortcutId == (int)KeyButtonParamBase.OfficeIndex.PowerPoint)
                {
                    newParam.Data[0] = 0x01;
                    newParam.Data[1] = 0x2E;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
                else if (shortcutId == (int)KeyButtonParamBase.OfficeIndex.FastForward)
                {
                    newParam.Data[0] = 0x01;
                    newParam.Data[1] = 0x2D;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
                else if (shortcutId == (int)KeyButtonParamBase.OfficeIndex.Backward)
                {
                    newParam.Data[0] = 0x0A;
                    newParam.Data[1] = 0x16;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
                else if (shortcutId == (int)KeyButtonParamBase.OfficeIndex.Remove)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x37;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
                else if (shortcutId == (int)KeyButtonParamBase.OfficeIndex.Print)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x0B;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
                else if (shortcutId == (int)KeyButtonParamBase.OfficeIndex.Morefuntcions)
                {
                    newParam.Data[0] = 0x02;
                    newParam.Data[1] = 0x23;
                    functionId = KeyButtonParamBase.FUNCTIONID_COMMON_CC;
                }
                else if (shortcutId == (int)KeyButtonParamBase.OfficeIndex.Search)
                {
                    newParam.Data[0] = 0x01;
                    newParam.Data[1] = 0x94;
                    functionId = KeyButtonParamBase.FUNCTIONID_COMMON_CC;
                }
                else if (shortcutId == (int)KeyButtonParamBase.OfficeIndex.Save)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x08;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
                else if (shortcutId == (int)KeyButtonParamBase.OfficeIndex.Clicktocalltransfer)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x15;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
            }
            else if (classId == (int)KeyButtonParamBase.ShortcutClass.Windows)
            {
                newParam.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_WINDOWS_LANG_ID[shortcutId]);
                if (shortcutId == (int)KeyButtonParamBase.WindowsIndex.Keyboard)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x07;
                }
                else if (shortcutId == (int)KeyButtonParamBase.WindowsIndex.Explorer)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x36;
                }
                else if (shortcutId == (int)KeyButtonParamBase.WindowsIndex.Desktop)
                {
                    newParam.Data[0] = 0x04;
                    newParam.Data[1] = 0x2b;
                }
                else if (shortcutId == (int)KeyButtonParamBase.WindowsIndex.WindowsLock)
                {
                    newParam.Data[0] = 0x04;
                    newParam.Data[1] = 0x3d;
                }
                else if (shortcutId == (int)KeyButtonParamBase.WindowsIndex.BackDesktop)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x52;
                }
                else if (shortcutId == (int)KeyButtonParamBase.WindowsIndex.EMTopen)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x10;
                }
                functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
            }
            else if (classId == (int)KeyButtonParamBase.ShortcutClass.System)
            {
                newParam.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_SYSTEM_LANG_ID[shortcutId]);
                if (shortcutId == (int)KeyButtonParamBase.SystemIndex.TaskBar)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x0F;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
                else if (shortcutId == (int)KeyButtonParamBase.SystemIndex.TaskManager)
                {
                    newParam.Data[0] = 0x03;
                    newParam.Data[1] = 0x29;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
                else if (shortcutId == (int)KeyButtonParamBase.SystemIndex.Calculator)
                {
                    // Calculator writes only byte 0, under FUNCTIONID_COMMON_EF. ReLoad accepts
                    // the same value in either byte 0 or byte 1.
                    newParam.Data[0] = 0x82;
                    functionId = KeyButtonParamBase.FUNCTIONID_COMMON_EF;
                }
                else if (shortcutId == (int)KeyButtonParamBase.SystemIndex.Sleep)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x1B;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
            }
            else if (classId == (int)KeyButtonParamBase.ShortcutClass.Assist)
            {
                newParam.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_ASSIST_LANG_ID[shortcutId]);
                if (shortcutId == (int)KeyButtonParamBase.AssistIndex.WindowsLeft)
                {
                    newParam.Data[0] = 0x09;
                    newParam.Data[1] = 0x12;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
                else if (shortcutId == (int)KeyButtonParamBase.AssistIndex.WindowsMax)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x2E;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
                else if (shortcutId == (int)KeyButtonParamBase.AssistIndex.WindowsMin)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x0A;
                    functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
                }
                else if (shortcutId == (int)KeyButtonParamBase.AssistIndex.FouceMode)
                {
                    // Focus mode stores the enum value of focusMode.Mode in byte 0. ReLoad reads 0
                    // back as Holddown and any other value as Switch.
                    newParam.Data[0] = (byte)focusMode.Mode;

                    // Also stores the current Global.FocusDiam and Global.FocusOpcaticy values in
                    // the System section of Global.Ini. This happens before the device write
                    // below, whatever that write returns.
                    Global.Ini.SetValue("System", "FocusDiam", Global.FocusDiam.ToString());
                    Global.Ini.SetValue("System", "FocusOpcaticy", Global.FocusOpcaticy.ToString());

                    functionId = KeyButtonParamBase.FUNCTIONID_FOCUS_MODE;
                }
            }
            else if (classId == (int)KeyButtonParamBase.ShortcutClass.VirtualDesktop)
            {
                newParam.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_VIRTUAL_DESKTOP_LANG_ID[shortcutId]);
                if (shortcutId == (int)KeyButtonParamBase.VirtualDesktopIndex.TaskView)
                {
                    newParam.Data[0] = 0x09;
                    newParam.Data[1] = 0x07;
                }
                else if (shortcutId == (int)KeyButtonParamBase.VirtualDesktopIndex.PreviousDesktop)
                {
                    newParam.Data[0] = 0x09;
                    newParam.Data[1] = 0x50;
                }
                else if (shortcutId == (int)KeyButtonParamBase.VirtualDesktopIndex.NextDesktop)
                {
                    newParam.Data[0] = 0x09;
                    newParam.Data[1] = 0x4F;
                }
                else if (shortcutId == (int)KeyButtonParamBase.VirtualDesktopIndex.CreateDesktop)
                {
                    newParam.Data[0] = 0x09;
                    newParam.Data[1] = 0x3D;
                }
                else if (shortcutId == (int)KeyButtonParamBase.VirtualDesktopIndex.CloseDesktop)
                {
                    newParam.Data[0] = 0x08;
                    newParam.Data[1] = 0x2B;
                }
                functionId = KeyButtonParamBase.FUNCTIONID_SHORTKEY;
            }
            else if (classId == (int)KeyButtonParamBase.ShortcutClass.Others)
            {
                // Others sets only the name, so Data stays all zero and functionId stays 0x00.
                newParam.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_OTHERS_LANG_ID[shortcutId]);
            }
            newParam.FunctionId = functionId;

            // The second argument is false here and in Cancel. On success, listeners receive the
            // new parameter first and the previous one second, and Cancel becomes available. On
            // failure, the buttons stay as they are and the earlier backup is put back.
            if (_currentDevice.SetKeyButtonFunction(newParam, false))
            {
                KeyButtonFunctionChanged?.Invoke(newParam, buttonParamBackup);

                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
            }
            else
            {
                buttonParamBackup.Copy(previousBackup);
            }
        }

        /// <summary>
        /// Undoes one step. It snapshots what the button holds now, writes buttonParamBackup back
        /// to the device and, on success, reports (restored, replaced) in the same new-then-old
        /// order as Save. Save is re-enabled and Cancel disabled, and the backup is left unchanged,
        /// so there is one level of undo.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            KeyButtonParamBase newParam = new KeyButtonParamBase(_currentDevice);
            newParam.Copy(_currentDevice.CurrentButton);
            if (_currentDevice.SetKeyButtonFunction(buttonParamBackup, false))
            {
                KeyButtonFunctionChanged?.Invoke(buttonParamBackup, newParam);

                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
            }
        }

        /// <summary>
        /// Decodes the current button's stored function back into class and shortcut indices and
        /// shows them. focusMode is reset to Holddown first, so only a decoded focus-mode button
        /// changes it. With no current button nothing else happens, and the combos keep their
        /// previous state.
        /// </summary>
        public override void ReLoad()
        {
            focusMode.Mode = FocusModeIndex.Holddown;

            if(_currentDevice.CurrentButton != null)
            {
                // -1 marks that no known encoding has matched yet, and shortcutId 0 is the
                // fallback entry.
                classId = -1;
                shortcutId = 0;
                // Cancel restores the state captured here, or the one captured by the latest save.
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);

                // The branches below mirror the byte pairs written by btnSave_Click: the function
                // id selects the group, then byte 0 and byte 1 select the entry. The same byte 1
                // can mean different entries under different byte 0 values; 0x16 is CTRLA under
                // 0x01 but Word under 0x08. Example: FUNCTIONID_SHORTKEY with bytes 0x09 and 0x50
                // lands on VirtualDesktop/PreviousDesktop.
                if (_currentDevice.CurrentButton.FunctionId == KeyButtonParamBase.FUNCTIONID_SHORTKEY)
                {
                    // These checks read Data[0] and Data[1], so the stored data must hold at least
                    // two bytes.
                    if (_currentDevice.CurrentButton.Data[0] == 0x01)
                    {
                        switch (_currentDevice.CurrentButton.Data[1])
                        {
                            case 0x1B:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                                shortcutId = (int)KeyButtonParamBase.EditIndex.CTRLC;
                                break;
                            case 0x06:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                                shortcutId = (int)KeyButtonParamBase.EditIndex.CTRLX;
                                break;
                            case 0x19:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                                shortcutId = (int)KeyButtonParamBase.EditIndex.CTRLV;
                                break;
                            case 0x16:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                                shortcutId = (int)KeyButtonParamBase.EditIndex.CTRLA;
                                break;
                            case 0x13:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                                shortcutId = (int)KeyButtonParamBase.EditIndex.CTRLZ;
                                break;
                            case 0x1D:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                                shortcutId = (int)KeyButtonParamBase.EditIndex.CTRLY;
                                break;
                            case 0x1c:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                                shortcutId = (int)KeyButtonParamBase.EditIndex.CTRLS;
                                break;
                            case 0x04:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                                shortcutId = (int)KeyButtonParamBase.EditIndex.CTRLF;
                                break;
                            case 0x2E:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                                shortcutId = (int)KeyButtonParamBase.OfficeIndex.PowerPoint;
                                break;
                            case 0x2D:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                                shortcutId = (int)KeyButtonParamBase.OfficeIndex.FastForward;
                                break;
                            // A byte 1 value not listed leaves classId at -1.
                            default:
                                break;
                        }
                    }
                    else if (_currentDevice.CurrentButton.Data[0] == 0x04)
                    {
                        switch (_currentDevice.CurrentButton.Data[1])
                        {
                            case 0x2b:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Windows;
                                shortcutId = (int)KeyButtonParamBase.WindowsIndex.Desktop;
                                break;
                            case 0x3d:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Windows;
                                shortcutId = (int)KeyButtonParamBase.WindowsIndex.WindowsLock;
                                break;
                        }
                    }
                    else if (_currentDevice.CurrentButton.Data[0] == 0x08)
                    {
                        switch (_currentDevice.CurrentButton.Data[1])
                        {
                            case 0x16:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                                shortcutId = (int)KeyButtonParamBase.OfficeIndex.Word;
                                break;
                            case 0x15:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                                shortcutId = (int)KeyButtonParamBase.OfficeIndex.Clicktocalltransfer;
                                break;
                            case 0x13:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                                shortcutId = (int)KeyButtonParamBase.OfficeIndex.Excle;
                                break;
                            case 0x37:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                                shortcutId = (int)KeyButtonParamBase.OfficeIndex.Remove;
                                break;
                            case 0x0b:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                                shortcutId = (int)KeyButtonParamBase.OfficeIndex.Print;
                                break;
                            case 0x08:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                                shortcutId = (int)KeyButtonParamBase.OfficeIndex.Save;
                                break;
                            case 0x07:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Windows;
                                shortcutId = (int)KeyButtonParamBase.WindowsIndex.Keyboard;
                                break;
                            case 0x0F:
                                classId = (int)KeyButtonParamBase.ShortcutClass.System;
                                shortcutId = (int)KeyButtonParamBase.SystemIndex.TaskBar;
                                break;
                            case 0x36:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Windows;
                                shortcutId = (int)KeyButtonParamBase.WindowsIndex.Explorer;
                                break;
                            case 0x1b:
                                classId = (int)KeyButtonParamBase.ShortcutClass.System;
                                shortcutId = (int)KeyButtonParamBase.SystemIndex.Sleep;
                                break;
                            case 0x10:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Windows;
                                shortcutId = (int)KeyButtonParamBase.WindowsIndex.EMTopen;
                                break;
                            case 0x2E:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Assist;
                                shortcutId = (int)KeyButtonParamBase.AssistIndex.WindowsMax;
                                break;
                            case 0x0a:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Assist;
                                shortcutId = (int)KeyButtonParamBase.AssistIndex.WindowsMin;
                                break;
                            case 0x2b:
                                classId = (int)KeyButtonParamBase.ShortcutClass.VirtualDesktop;
                                shortcutId = (int)KeyButtonParamBase.VirtualDesktopIndex.CloseDesktop;
                                break;
                            case 0x52:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Windows;
                                shortcutId = (int)KeyButtonParamBase.WindowsIndex.BackDesktop;
                                break;
                        }
                    }
                    else if (_currentDevice.CurrentButton.Data[0] == 0x03 && _currentDevice.CurrentButton.Data[1] == 0x29)
                    {
                        // TaskManager is the only entry under byte 0 value 0x03, and Backward the
                        // only one under 0x0A, so each is a single pair check.
                        classId = (int)KeyButtonParamBase.ShortcutClass.System;
                        shortcutId = (int)KeyButtonParamBase.SystemIndex.TaskManager;
                    }
                    else if (_currentDevice.CurrentButton.Data[0] == 0x0A && _currentDevice.CurrentButton.Data[1] == 0x16)
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                        shortcutId = (int)KeyButtonParamBase.OfficeIndex.Backward;
                    }
                    else if (_currentDevice.CurrentButton.Data[0] == 0x09)
                    {
                        switch (_currentDevice.CurrentButton.Data[1])
                        {
                            case 0x12:
                                classId = (int)KeyButtonParamBase.ShortcutClass.Assist;
                                shortcutId = (int)KeyButtonParamBase.AssistIndex.WindowsLeft;
                                break;
                            case 0x07:
                                classId = (int)KeyButtonParamBase.ShortcutClass.VirtualDesktop;
                                shortcutId = (int)KeyButtonParamBase.VirtualDesktopIndex.TaskView;
                                break;
                            case 0x50:
                                classId = (int)KeyButtonParamBase.ShortcutClass.VirtualDesktop;
                                shortcutId = (int)KeyButtonParamBase.VirtualDesktopIndex.PreviousDesktop;
                                break;
                            case 0x4F:
                                classId = (int)KeyButtonParamBase.ShortcutClass.VirtualDesktop;
                                shortcutId = (int)KeyButtonParamBase.VirtualDesktopIndex.NextDesktop;
                                break;
                            case 0x3D:
                                classId = (int)KeyButtonParamBase.ShortcutClass.VirtualDesktop;
                                shortcutId = (int)KeyButtonParamBase.VirtualDesktopIndex.CreateDesktop;
                                break;
                        }
                    }
                }
                else if (_currentDevice.CurrentButton.FunctionId == KeyButtonParamBase.FUNCTIONID_COMMON_CC)
                {
                    // Two COMMON_CC pairs map to Office entries. The 0x02/0x21 pair also maps to
                    // Word, although btnSave_Click writes Word under FUNCTIONID_SHORTKEY.
                    if (_currentDevice.CurrentButton.Data[0] == 0x02)
                    {
                        if (_currentDevice.CurrentButton.Data[1] == 0x23)
                        {
                            classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                            shortcutId = (int)KeyButtonParamBase.OfficeIndex.Morefuntcions;
                        }
                        else if (_currentDevice.CurrentButton.Data[1] == 0x21)
                        {
                            classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                            shortcutId = (int)KeyButtonParamBase.OfficeIndex.Word;
                        }
                    }
                    else if (_currentDevice.CurrentButton.Data[0] == 0x01 &&
                        _currentDevice.CurrentButton.Data[1] == 0x94)
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                        shortcutId = (int)KeyButtonParamBase.OfficeIndex.Search;
                    }
                }
                else if (_currentDevice.CurrentButton.FunctionId == KeyButtonParamBase.FUNCTIONID_COMMON_EF)
                {
                    // 0x82 in either byte counts as Calculator.
                    if (_currentDevice.CurrentButton.Data[0] == 0x82 ||
                        _currentDevice.CurrentButton.Data[1] == 0x82)
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.System;
                        shortcutId = (int)KeyButtonParamBase.SystemIndex.Calculator;
                    }
                }
                else if (_currentDevice.CurrentButton.FunctionId == KeyButtonParamBase.FUNCTIONID_FOCUS_MODE)
                {
                    classId = (int)KeyButtonParamBase.ShortcutClass.Assist;
                    shortcutId = (int)KeyButtonParamBase.AssistIndex.FouceMode;
                    // Byte 0 equal to 0 means Holddown, and any other value means Switch.
                    focusMode.Mode = (_currentDevice.CurrentButton.Data[0] == 0 ? FocusModeIndex.Holddown : FocusModeIndex.Switch);
                }

                // An unrecognized function falls back to class 0 with Save enabled, so its first
                // entry can be applied at once. A recognized one starts with Save disabled.
                if (classId == -1)
                {
                    btnSave.IsEnabled = true;
                    classId = 0;
                }
                else
                    btnSave.IsEnabled = false;

                // Nothing has been saved on this load yet, so there is nothing to undo.
                btnCancel.IsEnabled = false;

                // The combo handlers are detached while the selection is set, then run by hand.
                // This way each runs exactly once, even when SelectedIndex does not change and so
                // raises no event.
                cmbbClass.SelectionChanged -= CmbbClass_SelectionChanged;
                cmbbShortcut.SelectionChanged -= CmbbShortcut_SelectionChanged;

                cmbbClass.SelectedIndex = classId;

                // The class handler fills the shortcut list and selects shortcutId. The shortcut
                // handler then sizes the focus panel and sets btnSave from that selection, after
                // which the value chosen above is put back.
                bool saveEnabled = btnSave.IsEnabled;
                CmbbClass_SelectionChanged(cmbbClass, null);
                CmbbShortcut_SelectionChanged(cmbbShortcut, null);
                btnSave.IsEnabled = saveEnabled;

                // Reattached so that user choices from now on go through the handlers. Unloaded
                // removes them again.
                cmbbClass.SelectionChanged += CmbbClass_SelectionChanged;
                cmbbShortcut.SelectionChanged += CmbbShortcut_SelectionChanged;
            }

        }
    }
}
