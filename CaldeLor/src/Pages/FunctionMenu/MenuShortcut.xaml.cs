/*
 * Lets the user assign a preset shortcut to the device's current button, choosing a category and
 * an item in two linked combo boxes and writing the matching byte encoding to the device.
 * btnSave_Click turns the chosen category and item into a FunctionId and up to four Data bytes.
 * ReLoad reads the current button's FunctionId and Data back into the same pair of indices. The
 * two methods hold mirrored tables, so a new entry needs a branch in each. buttonParamBackup keeps
 * the button state from before the last save, and Cancel writes it back. The category handler
 * fills the item list, the item handler drives Save and the focus-mode panel, and ReLoad attaches
 * both selection handlers only after it has set the initial selection itself.
 */
using BelteTor;
using LangLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UiLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// MenuShortcut.xaml 的交互逻辑
    /// </summary>
    public partial class MenuShortcut : MenuBase
    {
        /// <summary>
        /// Category index last loaded by ReLoad or saved by btnSave_Click; during ReLoad, -1 means
        /// no stored encoding has matched yet. Together with shortcutId it lets the category
        /// handler reselect the stored item when the user returns to that category.
        /// </summary>
        private int classId;                            // 快捷键类别
        /// <summary>
        /// Item index within the list for classId; it is only meaningful together with classId.
        /// </summary>
        private int shortcutId;                         // 快捷键
        /// <summary>
        /// Shared DataContext of both focus-mode check boxes. Its Mode is written as Data[0] for
        /// the focus entry and is read back from Data[0] by ReLoad.
        /// </summary>
        private FocusMode focusMode = new FocusMode();  // 聚焦模式
        /// <summary>
        /// Set by ReLoad for buttons with KeyId 32 to 39. It cuts the assist list to its first
        /// three entries, so focus mode (assist item 3) cannot be chosen for those buttons.
        /// </summary>
        private bool _isExpandButton;

        /// <summary>
        /// Builds the parts of the page that do not depend on the button. Per-button state comes
        /// later from ReLoad, and handlers are attached on Loaded and removed on Unloaded, so an
        /// unloaded page stops receiving global language and theme events.
        /// </summary>
        public MenuShortcut(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();

            this.Loaded += MenuShortcut_Loaded;
            this.Unloaded += MenuShortcut_Unloaded;
        }

        /// <summary>
        /// Language and theme are reapplied before subscribing, because events raised while the
        /// page was unloaded were not received.
        /// </summary>
        private void MenuShortcut_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();

            // The two combo box selection handlers are not attached here; ReLoad attaches them
            // after it has set its initial selection.
            sliderDiam.ValueChanged += SliderDiam_ValueChanged;
            sliderOpacity.ValueChanged += SliderOpacity_ValueChanged;
            chkbHolddown.Checked += ChkbHolddown_CheckChanged;
            chkbHolddown.Unchecked += ChkbHolddown_CheckChanged;
            chkbSwitch.Checked += ChkbSwitch_CheckChanged;
            chkbSwitch.Unchecked += ChkbSwitch_CheckChanged;

            // Paired with the removals in Unloaded.
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
        }

        /// <summary>
        /// Detaches every handler that Loaded and ReLoad attach, including both combo box selection
        /// handlers from ReLoad.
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
        /// Rebuilds the category names in the current language. Replacing ItemsSource drops the
        /// selection, so the index is saved first and put back afterwards, with -1 mapped to 0 so
        /// that the first category is chosen when none was selected.
        /// </summary>
        private void LanguageChanged()
        {
            int id = cmbbClass.SelectedIndex;
            if (id < 0)
            {
                id = 0;
            }
            // While CmbbClass_SelectionChanged is attached, the new source and the restored index
            // also refill the item list in the new language.
            cmbbClass.ItemsSource = GetShortcutClassString();
            cmbbClass.SelectedIndex = id;
        }

        /// <summary>
        /// Dark mode uses gray (49,49,49) backgrounds, white text and theme-colored borders. Light
        /// mode uses white backgrounds, black check-box text, gray combo text and secondary-colored
        /// borders. Each call creates new brushes.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                cmbbClass.Background = cmbbShortcut.Background = sliderDiam.Background = sliderOpacity.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                cmbbClass.Foreground = cmbbShortcut.Foreground = chkbSwitch.Foreground = chkbHolddown.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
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
        /// 改变以下参数时保存按键可点击
        /// </summary>
        private void ChkbHolddown_CheckChanged(object sender, RoutedEventArgs e) => btnSave.IsEnabled = true;

        /// <summary>
        /// 改变以下参数时保存按键可点击
        /// </summary>
        private void ChkbSwitch_CheckChanged(object sender, RoutedEventArgs e) => btnSave.IsEnabled = true;

        /// <summary>
        /// 改变以下参数时保存按键可点击
        /// </summary>
        private void SliderDiam_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) => btnSave.IsEnabled = true;

        /// <summary>
        /// 改变以下参数时保存按键可点击
        /// </summary>
        private void SliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) => btnSave.IsEnabled = true;

        /// <summary>
        /// 更改快捷键类别触发、选择项改变
        /// </summary>
        private void CmbbClass_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 选中项编号
            int id = (sender as ComboBox).SelectedIndex;
            // A negative index means the category list has nothing selected, so the item list is
            // cleared and disabled and Save is turned off, because there is nothing to write.
            if (id < 0)
            {
                cmbbShortcut.SelectedIndex = -1;
                cmbbShortcut.IsEnabled = false;
                btnSave.IsEnabled = false;
                return;
            }
            else
            {
                cmbbShortcut.IsEnabled = true;
            }

            // 根据能力设置不同'快捷键'硬件能力
            var keyShortcut = GetShortcutNameString((KeyButtonParamBase.ShortcutClass)id);
            // 设置快捷键
            cmbbShortcut.ItemsSource = keyShortcut;
            // The stored item is reselected only when the user returns to the stored category and
            // the item still fits the list, which can be shorter for expand or side keys;
            // otherwise the first item is chosen. Example: with classId 4 and shortcutId 3 on an
            // expand button, the list has three entries, 3 < 3 fails, and index 0 is used.
            if (id == classId && shortcutId < keyShortcut.Length)
            {
                cmbbShortcut.SelectedIndex = shortcutId;
            }
            else
            {
                // While the item handler is attached, selecting item 0 runs it and enables Save.
                cmbbShortcut.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 更改快捷键功能触发、选择项改变
        /// </summary>
        private void CmbbShortcut_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 选中项编号
            int id = (sender as ComboBox).SelectedIndex;
            // With no item there is nothing to save; any real selection enables Save.
            if (id < 0)
            {
                btnSave.IsEnabled = false;
                return;
            }
            else
            {
                btnSave.IsEnabled = true;
            }

            // 如果是选中聚焦或者放大或缩小
            if (cmbbClass.SelectedIndex == 4 && id == 3)
            {
                gdFocuse.Height = 266;
            }
            else
            {
                gdFocuse.Height = 0;
            }
        }

        /// <summary>
        /// 快捷键类别名称数组
        /// </summary>
        private string[] GetShortcutClassString()
        {
            // 不支持多应用快捷键的设备不显示最后一个类别
            var nameCount = KeyButtonParamBase.SHORTCUTCLASS_LANG_ID.Length - 1;
            // The last category appears only for devices that implement IMutiAppShortCut. Example:
            // with eight language ids the list has seven names, or eight on such a device.
            if (_currentDevice is IMutiAppShortCut) { nameCount++; }
            var classArr = new string[nameCount];
            for (int i = 0; i < nameCount; i++)
            {
                // Names follow language-table order, so combo index i is cast directly to
                // ShortcutClass value i in CmbbClass_SelectionChanged.
                classArr[i] = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUTCLASS_LANG_ID[i]);
            }

            return classArr;
        }

        /// <summary>
        /// 获取快捷键名称值：编辑类、办公类、窗口类、系统类、联动类的快捷键
        /// </summary>
        private string[] GetShortcutNameString(KeyButtonParamBase.ShortcutClass value)
        {
            // 拿到快捷键种类的语言标签数组
            var langKeys = value switch
            {
                KeyButtonParamBase.ShortcutClass.Edit => KeyButtonParamBase.SHORTCUT_EDIT_LANG_ID,
                KeyButtonParamBase.ShortcutClass.Office => KeyButtonParamBase.SHORTCUT_OFFICE_LANG_ID,
                KeyButtonParamBase.ShortcutClass.Windows => KeyButtonParamBase.SHORTCUT_WINDOWS_LANG_ID,
                KeyButtonParamBase.ShortcutClass.System => KeyButtonParamBase.SHORTCUT_SYSTEM_LANG_ID,
                KeyButtonParamBase.ShortcutClass.Assist => (_isExpandButton ? 
                    new LangKey[] { KeyButtonParamBase.SHORTCUT_ASSIST_LANG_ID[0], KeyButtonParamBase.SHORTCUT_ASSIST_LANG_ID[1], KeyButtonParamBase.SHORTCUT_ASSIST_LANG_ID[2] } : 
                    KeyButtonParamBase.SHORTCUT_ASSIST_LANG_ID),
                KeyButtonParamBase.ShortcutClass.VirtualDesktop => KeyButtonParamBase.SHORTCUT_VIRTUAL_DESKTOP_LANG_ID,
                KeyButtonParamBase.ShortcutClass.LinkApp => KeyButtonParamBase.SHORTCUT_LINKAPP_LANG_ID,
                KeyButtonParamBase.ShortcutClass.Others => KeyButtonParamBase.SHORTCUT_OTHERS_LANG_ID,
                _ => KeyButtonParamBase.SHORTCUT_EDIT_LANG_ID,
            };
            // nameCount starts at the full list length and may be reduced below. Names are taken
            // from the front, so reducing the count drops the last entry.
            var nameCount = langKeys.Length;

            // 根据设备类型去更改名称数
            if (_currentDevice.DevType == BelteTor.DeviceType.Keyboard)
            {
                // 底盖上的扩展键
                var flag1 = _currentDevice.CurrentButton.KeyId >= 10 && _currentDevice.CurrentButton.KeyId <= 13;
                // 侧项上的拓展键
                var flag2 = _currentDevice.CurrentButton.KeyId >= 16 && _currentDevice.CurrentButton.KeyId <= 19;

                // 如果是辅助类的键值，并且在上面或左右选中键：不支持聚焦几个属性
                if (value == KeyButtonParamBase.ShortcutClass.Assist && (flag1 || flag2)) { nameCount -= 1; }
            }

            // 返回数组
            var nameArr = new string[nameCount];
            // Example: an assist list of four keys on keyboard KeyId 12 gives nameCount 3, so only
            // the first three names are looked up.
            for (int i = 0; i < nameCount; i++)
            {
                nameArr[i] = LangLibrary.Language.GetText(langKeys[i]);
            }

            return nameArr;
        }

        /// <summary>
        /// 界面的初始化设置
        /// </summary>
        private void InitPage()
        {
            // 设置快捷键
            cmbbClass.ItemsSource = GetShortcutClassString();
            // Both check boxes bind to the same focusMode object, so the mode the user picks is
            // the one btnSave_Click writes and the one ReLoad sets.
            chkbHolddown.DataContext = focusMode;
            chkbSwitch.DataContext = focusMode;
            sliderDiam.Minimum = 20;
            sliderDiam.Maximum = 540;
            sliderOpacity.Minimum = 1;
            sliderOpacity.Maximum = 100;
        }

        /// <summary>
        /// 按钮- 保存
        /// 各个快捷键编辑类
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The chosen indices become the new stored pair, so later category switches restore
            // this choice. If either index is missing, Save is disabled and nothing is written.
            classId = cmbbClass.SelectedIndex;
            shortcutId = cmbbShortcut.SelectedIndex;
            if (classId < 0 || shortcutId < 0)
            {
                btnSave.IsEnabled = false;
                return;
            }

            // buttonPara starts as a copy of the old backup, and previousBackup keeps that backup
            // in case the write fails. The backup then takes the button's current state so Cancel
            // can restore it. Both copies must be made before the backup is overwritten.
            var buttonPara = new KeyButtonParamBase(_currentDevice);
            buttonPara.Copy(buttonParamBackup);
            var previousBackup = new KeyButtonParamBase(_currentDevice);
            previousBackup.Copy(buttonParamBackup);

            buttonParamBackup.Copy(_currentDevice.CurrentButton);
            // Data is replaced with five zero bytes, so any byte a branch does not set is sent as
            // zero. The linked-app combos rely on Data[0] staying 0.
            buttonPara.Data = new byte[5];
            buttonPara.IsCustom = true;

            // This value is used when no branch sets another one, as happens for category 7, which
            // sets only the name.
            byte newFuncId = 0x00;
            // Each category looks up its display name with shortcutId in its own language table.
            // ReLoad has to decode every byte pair written below back to the same category and
            // item.
            if (classId == 0)
            {
                buttonPara.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_EDIT_LANG_ID[shortcutId]);

                // 0x01, 0x1B 复制
                if (shortcutId == 0)
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x1B;
                }

                // 0x01, 0x06 粘贴
                if (shortcutId == 1)
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x06;
                }

                // 0x01, 0x19 全选
                if (shortcutId == 2)
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x19;
                }

                // 0x01, 0x16 保存
                if (shortcutId == 3)
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x16;
                }

                // 0x01, 0x13 打印
                if (shortcutId == 4)
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x13;
                }

                // 0x01, 0x1D 撤销
                if (shortcutId == 5)
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x1D;
                }

                // 0x01, 0x1C 恢复
                if (shortcutId == 6)
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x1C;
                }

                // 0x01, 0x04 查找
                if (shortcutId == 7)
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x04;
                }
                // All edit entries use function id 0x06; an item index without a branch leaves
                // Data all zero.
                newFuncId = 0x06;
            }

            else if (classId == 1)
            {
                // Function ids vary within this category: items 7 and 8 use 0x08 and the rest use
                // 0x06. ReLoad decodes the 0x08 items in a separate branch.
                buttonPara.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_OFFICE_LANG_ID[shortcutId]);

                // 0x08， 0x16 WORD文档
                if (shortcutId == 0)
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x16;
                    newFuncId = 0x06;
                }
                // 0x08， 0x13 EXCEL表格
                else if (shortcutId == 1)
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x13;
                    newFuncId = 0x06;
                }
                // 0x01, 0x2E 关闭文档
                else if (shortcutId == 2)
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x2E;
                    newFuncId = 0x06;
                }
                // 0x01, 0x2D 新建文件
                else if (shortcutId == 3)
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x2D;
                    newFuncId = 0x06;
                }
                // 0x0A， 0x16 PPT文档
                else if (shortcutId == 4)
                {
                    buttonPara.Data[0] = 0x0A;
                    buttonPara.Data[1] = 0x16;
                    newFuncId = 0x06;
                }
                // 0x08， 0x37 WPS文档
                else if (shortcutId == 5)
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x37;
                    newFuncId = 0x06;
                }
                // 0x08， 0x0B 保存
                else if (shortcutId == 6)
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x0B;
                    newFuncId = 0x06;
                }
                // 0x02， 0x23 打开CMD
                else if (shortcutId == 7)
                {
                    buttonPara.Data[0] = 0x02;
                    buttonPara.Data[1] = 0x23;
                    newFuncId = 0x08;
                }
                // 0x01, 0x94 打开PowerShell
                else if (shortcutId == 8)
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x94;
                    newFuncId = 0x08;
                }
                // 0x08， 0x08 华文输入
                else if (shortcutId == 9)
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x08;
                    newFuncId = 0x06;
                }
                else if (shortcutId == 10) // 五笔输入
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x15;
                    newFuncId = 0x06;
                }
            }

            // 窗口类
            else if (classId == 2)
            {
                buttonPara.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_WINDOWS_LANG_ID[shortcutId]);

                // 显示桌面
                if (shortcutId == 0)
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x07;
                }
                // 最小化全部窗口
                else if (shortcutId == 1)
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x36;
                }
                // 向上最大化
                else if (shortcutId == 2)
                {
                    buttonPara.Data[0] = 0x04;
                    buttonPara.Data[1] = 0x2B;
                }
                // 所有窗口平铺
                else if (shortcutId == 3)
                {
                    buttonPara.Data[0] = 0x04;
                    buttonPara.Data[1] = 0x3D;
                }

                else if (shortcutId == 4) // 恢复/最小化
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x52;
                }
                else if (shortcutId == 5) // 关闭窗口
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x10;
                }
                // All window entries share function id 0x06.
                newFuncId = 0x06;
            }

            // 系统类
            else if (classId == 3)
            {
                buttonPara.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_SYSTEM_LANG_ID[shortcutId]);

                // 0x08, 0x0F 锁定系统
                if (shortcutId == 0)
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x0F;
                    newFuncId = 0x06;
                }
                // 0x03, 0x29 设置
                else if (shortcutId == 1)
                {
                    buttonPara.Data[0] = 0x03;
                    buttonPara.Data[1] = 0x29;
                    newFuncId = 0x06;
                }
                // 0x82 截图
                else if (shortcutId == 2)
                {
                    // Within the system category, the screenshot entry uses a single data byte and
                    // function id 0x07; Data[1] stays 0.
                    buttonPara.Data[0] = 0x82;
                    newFuncId = 0x07;
                }
                // 0x08, 0x1B 资源管理器
                else if (shortcutId == 3)
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x1B;
                    newFuncId = 0x06;
                }
            }

            else if (classId == 4) // 辅助功能
            {
                // The full assist language table is indexed directly, so on expand buttons, which
                // show only the first three entries, item i still gets the same name.
                buttonPara.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_ASSIST_LANG_ID[shortcutId]);
                if (shortcutId == 0)
                {
                    buttonPara.Data[0] = 0x09;
                    buttonPara.Data[1] = 0x12;
                    newFuncId = 0x06;
                }
                else if (shortcutId == 1) // 放大
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x2E;
                    newFuncId = 0x06;
                }
                else if (shortcutId == 2) // 缩小
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x0A;
                    newFuncId = 0x06;
                }
                else if (shortcutId == 3) // 聚焦模式
                {
                    // The focus mode goes into Data[0] with function id 0xD3. The current
                    // Global.FocusDiam and Global.FocusOpcaticy values are stored in the System
                    // section of the Ini file, not in buttonPara.
                    buttonPara.Data[0] = (byte)focusMode.Mode;
                    Global.Ini.SetValue("System", "FocusDiam", Global.FocusDiam.ToString());
                    Global.Ini.SetValue("System", "FocusOpcaticy", Global.FocusOpcaticy.ToString());
                    newFuncId = 0xD3;
                }
            }

            // 虚拟桌面
            else if (classId == 5)
            {
                buttonPara.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_VIRTUAL_DESKTOP_LANG_ID[shortcutId]);
                if (shortcutId == 0)
                {
                    buttonPara.Data[0] = 0x09;
                    buttonPara.Data[1] = 0x07;
                }
                else if (shortcutId == 1) // 返回文档任务视图
                {
                    buttonPara.Data[0] = 0x09;
                    buttonPara.Data[1] = 0x50;
                }
                else if (shortcutId == 2) // 打开聊天面板
                {
                    buttonPara.Data[0] = 0x09;
                    buttonPara.Data[1] = 0x4F;
                }
                else if (shortcutId == 3) // 显示桌面
                {
                    buttonPara.Data[0] = 0x09;
                    buttonPara.Data[1] = 0x3D;
                }
                else if (shortcutId == 4) // 开启虚拟桌面
                {
                    buttonPara.Data[0] = 0x08;
                    buttonPara.Data[1] = 0x2B;
                }
                // All virtual-desktop entries share function id 0x06.
                newFuncId = 0x06;
            }

            // 联动应用
            else if (classId == 6)
            {
                buttonPara.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_LINKAPP_LANG_ID[shortcutId]);
                // Set before the branches so that items 7 to 11, which leave Data[0] unset, also
                // get 0x06.
                newFuncId = 0x06;
                if (shortcutId == 0) // 快捷指令
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x04;
                }
                else if (shortcutId == 1)  // 快捷搜索
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x13;
                }
                else if (shortcutId == 2) // 快捷朗读
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x07;
                }
                else if (shortcutId == 3) // 快捷翻译
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x17;
                }
                else if (shortcutId == 4) // 下载管理
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x1D;
                }
                else if (shortcutId == 5) // 截屏
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x08;
                }
                else if (shortcutId == 6) // 截屏提字
                {
                    buttonPara.Data[0] = 0x01;
                    buttonPara.Data[1] = 0x0E;
                }
                else if (shortcutId == 7) // ctrl-功能1
                {
                    // Items 7 to 11 leave Data[0] at 0 and put their bytes in Data[1] to Data[3].
                    // ReLoad recognizes this form by Data[0] == 0.
                    buttonPara.Data[1] = 0x0F;
                    buttonPara.Data[2] = 0x2C;
                }
                else if (shortcutId == 8) // ctrl-功能2
                {
                    buttonPara.Data[1] = 0x10;
                    buttonPara.Data[2] = 0x2C;
                }
                else if (shortcutId == 9) // ctrl-音量加
                {
                    buttonPara.Data[1] = 0x06;
                    buttonPara.Data[2] = 0x2C;
                }
                else if (shortcutId == 10) // ctrl-音量减
                {
                    buttonPara.Data[1] = 0x08;
                    buttonPara.Data[2] = 0x2C;
                }
                else if (shortcutId == 11) // win-r-熊猫锁屏
                {
                    buttonPara.Data[1] = 0x17;
                    buttonPara.Data[2] = 0x15;
                    buttonPara.Data[3] = 0x2C;
                }
            }

            else if (classId == 7)
            {
                // Only the name is set; Data stays zero and the function id stays 0x00.
                buttonPara.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_OTHERS_LANG_ID[shortcutId]);
            }

            buttonPara.FunctionId = newFuncId;
            // Only a successful write notifies listeners and hands the user over to Cancel. A
            // failed write puts the earlier backup back, so Cancel still undoes the last save.
            if (_currentDevice.SetKeyButtonFunction(buttonPara))
            {
                // Listeners receive the newly written parameters first and the replaced ones
                // second.
                MenuBase.KeyButtonFunctionChanged.Invoke(buttonPara, buttonParamBackup);
                btnSave.IsEnabled = false;
                // The device now matches the selection, so Save is disabled and Cancel is offered
                // to restore buttonParamBackup.
                btnCancel.IsEnabled = true;
            }
            else
            {
                buttonParamBackup.Copy(previousBackup);
            }
        }

        /// <summary>
        /// 按钮- 取消
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Captures the state being undone so that listeners receive it as the replaced value.
            var paraBackup = new KeyButtonParamBase(_currentDevice);
            paraBackup.Copy(_currentDevice.CurrentButton);

            // On success, Save and Cancel swap: Save is re-enabled so the same choice can be
            // written again, and Cancel is disabled because buttonParamBackup is unchanged. A
            // failed write leaves both buttons as they were.
            if (_currentDevice.SetKeyButtonFunction(buttonParamBackup))
            {
                MenuBase.KeyButtonFunctionChanged.Invoke(buttonParamBackup, paraBackup);
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
            }
        }

        /// <summary>
        /// Prepares the page for the device's current button. It resets focus mode, decodes the
        /// stored FunctionId and Data into classId and shortcutId, sets the Save and Cancel states,
        /// and then selects the category and item with the selection handlers detached.
        /// </summary>
        public override void ReLoad()
        {
            // 先设置到默认
            focusMode.Mode = FocusModeIndex.Holddown;
            // Without a current button, only the focus mode is reset; the combo boxes keep their
            // previous selection.
            if (_currentDevice.CurrentButton == null) { return; }
            // -1 marks that nothing has matched yet; it is replaced by 0 below if no branch
            // recognizes the stored bytes.
            classId = -1;// 先设置一个不存在的值
            shortcutId = 0;
            // The backup is taken before anything changes, so Cancel after a save restores this
            // state.
            buttonParamBackup = new BelteTor.KeyButtonParamBase(_currentDevice);
            buttonParamBackup.Copy(_currentDevice.CurrentButton);

            // KeyId 32 to 39 mark expand buttons, whose assist list excludes the focus-mode entry.
            if (_currentDevice.CurrentButton.KeyId >= 32 && _currentDevice.CurrentButton.KeyId <= 39)
            {
                _isExpandButton = true;
            }
            else
            {
                _isExpandButton = false;
            }

            // On multi-app devices the category list is rebuilt here so its extra last category
            // exists before classId 6 can be selected below; ThemeChanged reapplies the colors.
            if (_currentDevice is IMutiAppShortCut)
            {
                LanguageChanged();
                ThemeChanged();
            }

            // 从已设置按键获取能够返显的参数
            if (_currentDevice.CurrentButton.FunctionId == 0x06) // 自定义
            {
                // Data[0] picks a decode group and Data[1] picks the item; each pair mirrors one
                // written by btnSave_Click.
                if (_currentDevice.CurrentButton.Data[0] == 0x01)
                {
                    var value = _currentDevice.CurrentButton.Data[1];
                    if (value == 0x1B)
                    {
                        classId = 0;
                        shortcutId = 0;
                    }
                    else if (value == 0x06)
                    {
                        classId = 0;
                        shortcutId = 1;
                    }
                    else if (value == 0x19)
                    {
                        classId = 0;
                        shortcutId = 2;
                    }
                    else if (value == 0x16)
                    {
                        classId = 0;
                        shortcutId = 3;
                    }
                    else if (value == 0x13)
                    {
                        classId = 0;
                        shortcutId = 4;
                    }
                    else if (value == 0x1D)
                    {
                        classId = 0;
                        shortcutId = 5;
                    }
                    else if (value == 0x1C)
                    {
                        classId = 0;
                        shortcutId = 6;
                    }
                    else if (value == 0x04)
                    {
                        classId = 0;
                        shortcutId = 7;
                    }

                    else if (value == 0x2E)
                    {
                        classId = 1;
                        shortcutId = 2;
                    }
                    else if (value == 0x2D)
                    {
                        classId = 1;
                        shortcutId = 3;
                    }

                    // On multi-app devices these checks run after the ones above and override them
                    // for shared codes: 0x04, 0x13 and 0x1D decode to linked-app items 0, 1 and 4
                    // instead of edit items 7, 4 and 5.
                    if (_currentDevice is IMutiAppShortCut)
                    {
                        if (value == 0x04)
                        {
                            classId = 6;
                            shortcutId = 0;
                        }
                        else if (value == 0x13)
                        {
                            classId = 6;
                            shortcutId = 1;
                        }
                        else if (value == 0x07)
                        {
                            classId = 6;
                            shortcutId = 2;
                        }
                        else if (value == 0x17)
                        {
                            classId = 6;
                            shortcutId = 3;
                        }
                        else if (value == 0x1D)
                        {
                            classId = 6;
                            shortcutId = 4;
                        }
                        else if (value == 0x08)
                        {
                            classId = 6;
                            shortcutId = 5;
                        }
                        else if (value == 0x0E)
                        {
                            classId = 6;
                            shortcutId = 6;
                        }
                    }
                }

                else if (_currentDevice.CurrentButton.Data[0] == 0x04)
                {
                    var value = _currentDevice.CurrentButton.Data[1];
                    if (value == 0x2B)
                    {
                        classId = 2;
                        shortcutId = 2;
                    }
                    if (value == 0x3D)
                    {
                        classId = 2;
                        shortcutId = 3;
                    }
                }

                else if (_currentDevice.CurrentButton.Data[0] == 0x08)
                {
                    var value = _currentDevice.CurrentButton.Data[1];
                    // Office, window, system, assist and virtual-desktop entries all share Data[0]
                    // 0x08, so the category here comes from Data[1] alone.
                    if (value == 0x52)
                    {
                        classId = 2;
                        shortcutId = 4;
                    }
                    else if (value == 0x10)
                    {
                        classId = 2;
                        shortcutId = 5;
                    }
                    else if (value == 0x15)
                    {
                        classId = 1;
                        shortcutId = 10;
                    }
                    else if (value == 0x08)
                    {
                        classId = 1;
                        shortcutId = 9;
                    }

                    else if (value == 0x07)
                    {
                        classId = 2;
                        shortcutId = 0;
                    }
                    else if (value == 0x0F)
                    {
                        classId = 3;
                        shortcutId = 0;
                    }
                    else if (value == 0x37)
                    {
                        classId = 1;
                        shortcutId = 5;
                    }
                    else if (value == 0x2B)
                    {
                        classId = 5;
                        shortcutId = 4;
                    }
                    else if (value == 0x13)
                    {
                        classId = 1;
                        shortcutId = 1;
                    }
                    else if (value == 0x36)
                    {
                        classId = 2;
                        shortcutId = 1;
                    }
                    else if (value == 0x1B)
                    {
                        classId = 3;
                        shortcutId = 3;
                    }
                    else if (value == 0x0A)
                    {
                        classId = 4;
                        shortcutId = 2;
                    }
                    else if (value == 0x2E)
                    {
                        classId = 4;
                        shortcutId = 1;
                    }
                    else if (value == 0x0B)
                    {
                        classId = 1;
                        shortcutId = 6;
                    }
                    else if (value == 0x16)
                    {
                        classId = 1;
                        shortcutId = 0;
                    }
                }

                else if (_currentDevice.CurrentButton.Data[0] == 0x03)
                {
                    if (_currentDevice.CurrentButton.Data[1] == 0x29)
                    {
                        classId = 3;
                        shortcutId = 1;
                    }
                }

                else if (_currentDevice.CurrentButton.Data[0] == 0x0A)
                {
                    if (_currentDevice.CurrentButton.Data[1] == 0x16)
                    {
                        classId = 1;
                        shortcutId = 4;
                    }
                }

                else if (_currentDevice.CurrentButton.Data[0] == 0x09)
                {
                    var value = _currentDevice.CurrentButton.Data[1];
                    if (value == 0x12)
                    {
                        classId = 4;
                        shortcutId = 0;
                    }
                    else if (value == 0x07)
                    {
                        classId = 5;
                        shortcutId = 0;
                    }
                    else if (value == 0x50)
                    {
                        classId = 5;
                        shortcutId = 1;
                    }
                    else if (value == 0x4F)
                    {
                        classId = 5;
                        shortcutId = 2;
                    }
                    else if (value == 0x3D)
                    {
                        classId = 5;
                        shortcutId = 3;
                    }
                }

                else if (_currentDevice.CurrentButton.Data[0] == 0) // mutiApp中 compose
                {
                    // The zero-lead compose form written for linked-app items 7 to 11 is decoded
                    // only on multi-app devices, matching two or three bytes after Data[0].
                    if (_currentDevice is IMutiAppShortCut)
                    {
                        if ((_currentDevice.CurrentButton.Data[1] == 0x0F) && (_currentDevice.CurrentButton.Data[2] == 0x2C))
                        {
                            classId = 6;
                            shortcutId = 7;
                        }
                        if ((_currentDevice.CurrentButton.Data[1] == 0x10) && (_currentDevice.CurrentButton.Data[2] == 0x2C))
                        {
                            classId = 6;
                            shortcutId = 8;
                        }
                        if ((_currentDevice.CurrentButton.Data[1] == 0x06) && (_currentDevice.CurrentButton.Data[2] == 0x2C))
                        {
                            classId = 6;
                            shortcutId = 9;
                        }
                        if ((_currentDevice.CurrentButton.Data[1] == 0x08) && (_currentDevice.CurrentButton.Data[2] == 0x2C))
                        {
                            classId = 6;
                            shortcutId = 10;
                        }
                        if ((_currentDevice.CurrentButton.Data[1] == 0x17) && (_currentDevice.CurrentButton.Data[2] == 0x15) && (_currentDevice.CurrentButton.Data[3] == 0x2C))
                        {
                            classId = 6;
                            shortcutId = 11;
                        }
                    }
                }
            }

            // 两个指令解析
            else if (_currentDevice.CurrentButton.FunctionId == 0x08)
            {
                // Function id 0x08 holds the office CMD and PowerShell entries; Data 0x02,0x21 is
                // also read as office item 0.
                if (_currentDevice.CurrentButton.Data[0] == 0x02)
                {
                    if (_currentDevice.CurrentButton.Data[1] == 0x23)
                    {
                        classId = 1;
                        shortcutId = 7;
                    }
                    else if (_currentDevice.CurrentButton.Data[1] == 0x21)
                    {
                        classId = 1;
                        shortcutId = 0;
                    }
                }
                else if (_currentDevice.CurrentButton.Data[0] == 0x01)
                {
                    if (_currentDevice.CurrentButton.Data[1] == 0x94)
                    {
                        classId = 1;
                        shortcutId = 8;
                    }
                }
            }

            // 截屏
            else if (_currentDevice.CurrentButton.FunctionId == 0x07)
            {
                // A screenshot is recognized when 0x82 is in either of the first two bytes.
                if (_currentDevice.CurrentButton.Data[0] == 0x82 || _currentDevice.CurrentButton.Data[1] == 0x82)
                {
                    classId = 3;
                    shortcutId = 2;
                }
            }

            // 聚焦模式
            else if (_currentDevice.CurrentButton.FunctionId == 0xD3)
            {
                // Data[0] 0x00 reads as Holddown, and any other value reads as Switch.
                classId = 4;
                shortcutId = 3;
                focusMode.Mode = _currentDevice.CurrentButton.Data[0] == 0x00 ? FocusModeIndex.Holddown : FocusModeIndex.Switch;
            }

            // With no match, the page starts on the first category and Save is enabled so the user
            // can write that choice. A match means the device already holds the shown choice, so
            // Save starts disabled. Cancel starts disabled because nothing has been saved since
            // this load.
            if (classId == -1)
            {
                btnSave.IsEnabled = true;
                classId = 0;
            }
            else
            {
                btnSave.IsEnabled = false;
            }
            btnCancel.IsEnabled = false;

            // The handlers are detached so that setting SelectedIndex does not run them on its
            // own. They are then called directly in a fixed order, category first so that the item
            // list exists, and attached again afterwards.
            cmbbClass.SelectionChanged -= CmbbClass_SelectionChanged;
            cmbbShortcut.SelectionChanged -= CmbbShortcut_SelectionChanged;
            cmbbClass.SelectedIndex = classId;
            bool saveEnabled = btnSave.IsEnabled;
            // Null event arguments are acceptable here because both handlers read only the sender.
            CmbbClass_SelectionChanged(cmbbClass, null);
            // This runs after the class handler has filled cmbbShortcut. It shows the focus panel
            // for assist item 3; the Save state decided above is then kept.
            CmbbShortcut_SelectionChanged(cmbbShortcut, null);
            btnSave.IsEnabled = saveEnabled;
            // Removing the handlers before adding them again keeps a single subscription no matter
            // how often ReLoad runs.
            cmbbClass.SelectionChanged += CmbbClass_SelectionChanged;
            cmbbShortcut.SelectionChanged += CmbbShortcut_SelectionChanged;
        }
    }
}
