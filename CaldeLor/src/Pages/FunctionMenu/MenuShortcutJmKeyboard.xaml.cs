/*
 * Lets the user assign a shortcut to the device's current key by choosing a category and then an
 * entry in two linked combo boxes, and can undo the last assignment. ReLoad reads the key's
 * current FunctionId and Data bytes, turns them back into a category and entry index, and selects
 * both without firing the change handlers. btnSave_Click does the reverse: it turns the chosen
 * pair into a new parameter object and sends it to the device. Before sending, it keeps the key's
 * previous state in buttonParamBackup, which btnCancel_Click writes back. Only one entry, Assist
 * index 3, shows extra size, opacity and mode controls, and saving that entry also stores the size
 * and opacity in the ini file.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BelteTor;
using UiLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// MenuShortcutJmKeyboard.xaml 的交互逻辑
    /// </summary>
    public partial class MenuShortcutJmKeyboard : MenuBase
    {
        /// <summary>
        /// The category and entry index of the key's current assignment, set by ReLoad or by a
        /// successful save. CmbbClass_SelectionChanged uses them to reselect that entry when the
        /// user returns to the same category.
        /// </summary>
        private int classId;
        private int shortcutId;

        /// <summary>
        /// Shared by both radio buttons as their DataContext. Its Mode is written to Data[0] when
        /// the focus entry is saved, and ReLoad sets it again from Data[0].
        /// </summary>
        private FocusMode focusMode = new FocusMode();

        public MenuShortcutJmKeyboard(MainWindow mainWindow, DeviceBase device)
        {
            // Creates the named controls. It must run first, because InitPage sets ItemsSource,
            // DataContext and slider ranges on them.
            this.InitializeComponent();

            this.InitParam(mainWindow, device);
            this.InitPage();

            // Handlers are attached on Loaded and removed on Unloaded, so each time the page is
            // shown the subscriptions are added once and dropped once.
            this.Loaded += MenuShortcut_Loaded;
            this.Unloaded += MenuShortcut_Unloaded;
        }

        // 窗体被加载
        private void MenuShortcut_Loaded(object sender, RoutedEventArgs e)
        {
            this.LanguageChanged();
            this.ThemeChanged();

            // Changes to the slider and radio button only turn Save on. The values themselves are
            // not read here; saving stores Global.FocusDiam and Global.FocusOpcaticy instead.
            sliderDiam.ValueChanged += SliderDiam_ValueChanged;
            sliderOpacity.ValueChanged += SliderOpacity_ValueChanged;

            chkbHolddown.Checked += ChkbHolddown_CheckChanged;
            chkbHolddown.Unchecked += ChkbHolddown_CheckChanged;
            chkbSwitch.Checked += ChkbSwitch_CheckChanged;
            chkbSwitch.Unchecked += ChkbSwitch_CheckChanged;

            // Global is static. Without the matching removal in Unloaded, a page that has been
            // taken off screen would keep getting language and theme callbacks and would stay
            // reachable.
            Global.LanguageChanged += this.LanguageChanged;
            Global.ThemeChanged += this.ThemeChanged;
        }

        // 窗体即将被卸载
        private void MenuShortcut_Unloaded(object sender, RoutedEventArgs e)
        {
            // The two combo box handlers are attached only at the end of ReLoad and not on Loaded,
            // so the selection logic does nothing until ReLoad has run.
            cmbbClass.SelectionChanged -= this.CmbbClass_SelectionChanged;
            cmbbShortcut.SelectionChanged -= this.CmbbShortcut_SelectionChanged;

            sliderDiam.ValueChanged -= SliderDiam_ValueChanged;
            sliderOpacity.ValueChanged -= SliderOpacity_ValueChanged;

            chkbHolddown.Checked -= ChkbHolddown_CheckChanged;
            chkbHolddown.Unchecked -= ChkbHolddown_CheckChanged;
            chkbSwitch.Checked -= ChkbSwitch_CheckChanged;
            chkbSwitch.Unchecked -= ChkbSwitch_CheckChanged;

            Global.LanguageChanged -= this.LanguageChanged;
            Global.ThemeChanged -= this.ThemeChanged;
        }

        // 语言改变
        private void LanguageChanged()
        {
            // Setting ItemsSource clears the selection, so the index is saved first and put back
            // afterwards. A missing selection (-1) becomes 0, so the category list always ends
            // with an entry selected.
            int index = cmbbClass.SelectedIndex;
            if (index < 0) { index = 0; }
            // When SelectedIndex is put back and the class handler is attached, that handler runs
            // and rebuilds the entry list in the new language.
            cmbbClass.ItemsSource = this.GetShortcutClassString();
            cmbbClass.SelectedIndex = index;
        }

        // 主题改变
        private void ThemeChanged()
        {
            // 背景，黑色
            if (Global.theme.Mode == ThemeColorIndex.Black)
            {
                // Every call creates new brushes, so this can run again at any time, as it does on
                // each Loaded and each Global.ThemeChanged.
                cmbbClass.Background = cmbbShortcut.Background = sliderDiam.Background = sliderOpacity.Background = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                cmbbClass.Foreground = cmbbShortcut.Foreground = chkbHolddown.Foreground = chkbSwitch.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                chkbHolddown.BorderBrush = chkbSwitch.BorderBrush = sliderDiam.BorderBrush = sliderOpacity.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
            }
            // 背景，白色
            else
            {
                cmbbClass.Background = cmbbShortcut.Background = sliderDiam.Background = sliderOpacity.Background = new SolidColorBrush(Global.COLOR_WHITE);
                chkbHolddown.Foreground = chkbSwitch.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                cmbbClass.Foreground = cmbbShortcut.Foreground = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                chkbHolddown.BorderBrush = chkbSwitch.BorderBrush = sliderDiam.BorderBrush = sliderOpacity.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
            }
        }

        // 维持
        private void ChkbHolddown_CheckChanged(object sender, RoutedEventArgs e)
        {
            // Any change to the focus mode marks the page as having unsaved edits.
            btnSave.IsEnabled = true;
        }

        // 切换
        private void ChkbSwitch_CheckChanged(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }

        // 聚焦光圈直径
        private void SliderDiam_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Moving either slider enables Save, whatever the new value is.
            btnSave.IsEnabled = true;
        }

        // 聚焦光圈透明度
        private void SliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            btnSave.IsEnabled = true;
        }

        // 快捷键类别修改
        private void CmbbClass_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs for user changes and is also called directly from ReLoad with null event args,
            // so it must read only the sender. With no category selected, the entry list is
            // cleared and locked, and Save is turned off.
            int index = (sender as ComboBox).SelectedIndex;
            if (index < 0)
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

            // The ComboBox position is cast straight to ShortcutClass, so the order of
            // SHORTCUTCLASS_LANG_ID must match the enum's numbering.
            var arr = this.GetShortcutNameString((KeyButtonParamBase.ShortcutClass)index);
            cmbbShortcut.ItemsSource = arr;
            // The stored entry is reselected only for its own category, and only when it fits in
            // the new list. For example, if shortcutId is 9 and the list for that category has 11
            // names, entry 9 is selected; any other category starts at entry 0.
            if (index == classId && shortcutId < arr.Length)
            {
                cmbbShortcut.SelectedIndex = shortcutId;
            }
            else
            {
                cmbbShortcut.SelectedIndex = 0;
            }
        }

        // 快捷键功能修改
        private void CmbbShortcut_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Also called directly from ReLoad. Any valid entry enables Save; an empty selection
            // disables it.
            int index = (sender as ComboBox).SelectedIndex;
            if (index < 0)
            {
                btnSave.IsEnabled = false;
                return;
            }
            else
            {
                btnSave.IsEnabled = true;
            }

            // 聚焦光圈模式设置
            if (cmbbClass.SelectedIndex == (int)KeyButtonParamBase.ShortcutClass.Assist && index == 3)
            {
                // Only Assist entry 3 shows the focus size, opacity and mode panel, and a height
                // of 0 hides it. btnSave_Click and ReLoad use the same category and index pair for
                // the focus function.
                gdFocuse.Height = 266;
            }
            else
            {
                gdFocuse.Height = 0;
            }
        }

        // 获取快捷键类别的文本
        private string[] GetShortcutClassString()
        {
            // Returns one localized name per category id, in table order, so each list position is
            // the ShortcutClass value that the handlers cast it to.
            int len = KeyButtonParamBase.SHORTCUTCLASS_LANG_ID.Length;
            string[] arr = new string[len];
            for (int i = 0; i < len; i++)
            {
                arr[i] = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUTCLASS_LANG_ID[i]);
            }
            return arr;
        }

        // 获取快捷键功能的文本
        private string[] GetShortcutNameString(KeyButtonParamBase.ShortcutClass value)
        {
            LangLibrary.LangKey[] ids = null;
            // Each category maps to its own language-id table. The positions in that table are the
            // shortcutId values that btnSave_Click and ReLoad use.
            switch (value)
            {
                case KeyButtonParamBase.ShortcutClass.Edit:
                    ids = KeyButtonParamBase.SHORTCUT_EDIT_LANG_ID;
                    break;
                case KeyButtonParamBase.ShortcutClass.Office:
                    ids = KeyButtonParamBase.SHORTCUT_OFFICE_LANG_ID;
                    break;
                case KeyButtonParamBase.ShortcutClass.Windows:
                    ids = KeyButtonParamBase.SHORTCUT_WINDOWS_LANG_ID;
                    break;
                case KeyButtonParamBase.ShortcutClass.System:
                    ids = KeyButtonParamBase.SHORTCUT_SYSTEM_LANG_ID;
                    break;
                case KeyButtonParamBase.ShortcutClass.Assist:
                    ids = KeyButtonParamBase.SHORTCUT_ASSIST_LANG_ID;
                    break;
                case KeyButtonParamBase.ShortcutClass.VirtualDesktop:
                    ids = KeyButtonParamBase.SHORTCUT_VIRTUAL_DESKTOP_LANG_ID;
                    break;
                case KeyButtonParamBase.ShortcutClass.Others:
                    ids = KeyButtonParamBase.SHORTCUT_OTHERS_LANG_ID;
                    break;
                default:
                    // A value outside the enum falls back to the Edit names, so the list is never
                    // null.
                    ids = KeyButtonParamBase.SHORTCUT_EDIT_LANG_ID;
                    break;
            }
            int len = ids.Length;
            // The last Assist id is never offered. For example, if the Assist table holds five
            // ids, only indices 0–3 can be chosen, so the index 4 branch in btnSave_Click cannot
            // be reached from this list.
            if (value == KeyButtonParamBase.ShortcutClass.Assist) len--;
            string[] arr = new string[len];
            for (int i = 0; i < len; i++)
            {
                arr[i] = LangLibrary.Language.GetText(ids[i]);
            }
            return arr;
        }

        // 初始化页面数据
        private void InitPage()
        {
            // Only the category list is filled here. The entry list is filled later, when a
            // category is selected.
            cmbbClass.ItemsSource = this.GetShortcutClassString();

            // Both radio buttons look at the same FocusMode object, so they show one shared Mode.
            chkbHolddown.DataContext = focusMode;
            chkbSwitch.DataContext = focusMode;

            // Sets the slider limits: focus size 20–540 and opacity 1–100.
            sliderDiam.Minimum = 20;
            sliderDiam.Maximum = 540;
            sliderOpacity.Minimum = 1;
            sliderOpacity.Maximum = 100;
        }

        // 保存
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The selection becomes the stored assignment straight away, before the device call.
            // Either index being -1 stops the save and turns the button off.
            classId = cmbbClass.SelectedIndex;
            shortcutId = cmbbShortcut.SelectedIndex;
            if (classId < 0 || shortcutId < 0)
            {
                btnSave.IsEnabled = false;
                return;
            }

            //记录历史
            KeyButtonParamBase button = new KeyButtonParamBase(_currentDevice);
            //备份最后数据
            button.Copy(buttonParamBackup);
            KeyButtonParamBase previousBackup = new KeyButtonParamBase(_currentDevice);
            previousBackup.Copy(buttonParamBackup);
            //更新备份数据
            buttonParamBackup.Copy(_currentDevice.CurrentButton);

            // A new five-byte array starts as all zeros. Each branch sets only Data[0] and, where
            // used, Data[1]; the other bytes stay 0.
            button.Data = new byte[5];
            button.IsCustom = true;
            // Stays 0 when no branch assigns it, and is written to FunctionId at the end.
            byte value = 0;
            if (classId == (int)KeyButtonParamBase.ShortcutClass.Edit)
            {
                // The name is read from the same table position as the entry index, using the
                // current language.
                button.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_EDIT_LANG_ID[shortcutId]);

                if (shortcutId == 0)//剪切
                {
                    button.Data[0] = 0x01;
                    button.Data[1] = 0x1B;
                }
                else if (shortcutId == 1)//复制
                {
                    button.Data[0] = 0x01;
                    button.Data[1] = 0x06;
                }
                else if (shortcutId == 2)//粘贴
                {
                    button.Data[0] = 0x01;
                    button.Data[1] = 0x19;
                }
                else if (shortcutId == 3)//取消
                {
                    button.Data[0] = 0x01;
                    button.Data[1] = 0x16;
                }
                else if (shortcutId == 4)//撤销
                {
                    button.Data[0] = 0x01;
                    button.Data[1] = 0x13;
                }
                else if (shortcutId == 5)//重做
                {
                    button.Data[0] = 0x01;
                    button.Data[1] = 0x1D;
                }
                else if (shortcutId == 6)//保存
                {
                    button.Data[0] = 0x01;
                    button.Data[1] = 0x1C;
                }
                else if (shortcutId == 7)//搜索
                {
                    button.Data[0] = 0x01;
                    button.Data[1] = 0x04;
                }
                // All Edit entries share this FunctionId. Only Data[1] differs between them, and
                // ReLoad looks for the same pairs under Data[0] 0x01.
                value = 0x06;
            }
            else if (classId == (int)KeyButtonParamBase.ShortcutClass.Office)
            {
                button.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_OFFICE_LANG_ID[shortcutId]);

                if (shortcutId == 0)//PPT-启动放映
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x16;
                    value = 0x06;
                }
                else if (shortcutId == 1)//PPT-激活选择栏
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x13;
                    value = 0x06;
                }
                else if (shortcutId == 2)//Word-加粗
                {
                    button.Data[0] = 0x01;
                    button.Data[1] = 0x2E;
                    value = 0x06;
                }
                else if (shortcutId == 3)//Word-斜体
                {
                    button.Data[0] = 0x01;
                    button.Data[1] = 0x2D;
                    value = 0x06;
                }
                else if (shortcutId == 4)//Word-下划线
                {
                    button.Data[0] = 0x0A;
                    button.Data[1] = 0x16;
                    value = 0x06;
                }
                else if (shortcutId == 5)//终端-关闭文档窗口
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x37;
                    value = 0x06;
                }
                else if (shortcutId == 6)//终端-关闭全部文档窗口
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x0B;
                    value = 0x06;
                }
                else if (shortcutId == 7)//开始-YONGHU
                {
                    // Office entries 7 and 8 use FunctionId 0x08 instead of 0x06. ReLoad looks for
                    // them in its separate FunctionId 0x08 branch.
                    button.Data[0] = 0x02;
                    button.Data[1] = 0x23;
                    value = 0x08;
                }
                else if (shortcutId == 8)//开始-USER
                {
                    button.Data[0] = 0x01;
                    button.Data[1] = 0x94;
                    value = 0x08;
                }
                else if (shortcutId == 9)//lightroom-快速修复
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x08;
                    value = 0x06;
                }
                else if (shortcutId == 10)//lightroom-减淡
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x15;
                    value = 0x06;
                }
            }
            else if (classId == (int)KeyButtonParamBase.ShortcutClass.Windows)
            {
                button.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_WINDOWS_LANG_ID[shortcutId]);

                if (shortcutId == 0)//解锁计算机
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x07;
                }
                else if (shortcutId == 1)//锁屏
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x36;
                }
                else if (shortcutId == 2)//截屏
                {
                    button.Data[0] = 0x04;
                    button.Data[1] = 0x2B;
                }
                else if (shortcutId == 3)//截取区域截屏--壁纸变蓝
                {
                    button.Data[0] = 0x04;
                    button.Data[1] = 0x3D;
                }
                else if (shortcutId == 4)//Windows10--创建会议
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x52;
                }
                else if (shortcutId == 5)//Windows10--视频开关
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x10;
                }
                value = 0x06;
            }
            else if (classId == (int)KeyButtonParamBase.ShortcutClass.System)
            {
                button.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_SYSTEM_LANG_ID[shortcutId]);

                if (shortcutId == 0)//提示音
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x0F;
                    value = 0x06;
                }
                else if (shortcutId == 1)//复位回复出厂设置
                {
                    button.Data[0] = 0x03;
                    button.Data[1] = 0x29;
                    value = 0x06;
                }
                else if (shortcutId == 2)//飞行配置文件
                {
                    // Only Data[0] is set here, with FunctionId 0x07. ReLoad accepts 0x82 in
                    // either of the first two bytes.
                    button.Data[0] = 0x82;
                    value = 0x07;
                }
                else if (shortcutId == 3)//语言切换
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x1B;
                    value = 0x06;
                }
            }
            else if (classId == (int)KeyButtonParamBase.ShortcutClass.Assist)
            {
                button.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_ASSIST_LANG_ID[shortcutId]);

                if (shortcutId == 0)//按键设置计算器
                {
                    button.Data[0] = 0x09;
                    button.Data[1] = 0x12;
                    value = 0x06;
                }
                else if (shortcutId == 1)//取色器
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x2E;
                    value = 0x06;
                }
                else if (shortcutId == 2)//屏幕放大镜
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x0A;
                    value = 0x06;
                }
                else if (shortcutId == 3)//聚焦光圈启用
                {
                    // Data[0] takes the enum value of the chosen mode: 0 for Holddown and 1 for
                    // Switch. ReLoad reads 0 as Holddown and any other value as Switch.
                    button.Data[0] = (byte)focusMode.Mode;
                    // Saves the current global size and opacity in the ini "System" section as
                    // text, so they are stored together with the device assignment.
                    Global.Ini.SetValue("System", "FocusDiam", Global.FocusDiam.ToString());
                    Global.Ini.SetValue("System", "FocusOpcaticy", Global.FocusOpcaticy.ToString());
                    // FunctionId 0xD3 is the one value ReLoad uses to recognise the focus
                    // function, whatever the data bytes are.
                    value = 0xD3;
                }
                else if (shortcutId == 4)//中键设置
                {
                }
            }
            else if (classId == (int)KeyButtonParamBase.ShortcutClass.VirtualDesktop)//虚拟桌面
            {
                button.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_VIRTUAL_DESKTOP_LANG_ID[shortcutId]);

                if (shortcutId == 0)//任务视图
                {
                    button.Data[0] = 0x09;
                    button.Data[1] = 0x07;
                }
                else if (shortcutId == 1)//创建虚拟桌面
                {
                    button.Data[0] = 0x09;
                    button.Data[1] = 0x50;
                }
                else if (shortcutId == 2)//删除虚拟桌面
                {
                    button.Data[0] = 0x09;
                    button.Data[1] = 0x4F;
                }
                else if (shortcutId == 3)//切换虚拟桌面
                {
                    button.Data[0] = 0x09;
                    button.Data[1] = 0x3D;
                }
                else if (shortcutId == 4)//虚拟桌面箭头切换
                {
                    button.Data[0] = 0x08;
                    button.Data[1] = 0x2B;
                }
                // All virtual desktop entries share FunctionId 0x06, with Data[0] 0x09, except
                // entry 4, which uses 0x08. ReLoad uses these pairs to find them again.
                value = 0x06;
            }
            else if (classId == (int)KeyButtonParamBase.ShortcutClass.Others)//其他
            {
                button.Name = LangLibrary.Language.GetText(KeyButtonParamBase.SHORTCUT_OTHERS_LANG_ID[shortcutId]);

                if (shortcutId == 0)//CFM滚轮
                {

                }
                else if (shortcutId == 1)//关机键
                {

                }
            }
            // The chosen function code is stored on the new parameter object just before it is
            // sent.
            button.FunctionId = value;

            //设置功能
            bool bResult = _currentDevice.SetKeyButtonFunction(button, false);
            // Only on success is the change reported (new first, previous second) and the buttons
            // swapped, so Cancel can undo. On failure both buttons keep their state.
            if (bResult)
            {
                KeyButtonFunctionChanged(button, buttonParamBackup);
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
            }
            else
            {
                buttonParamBackup.Copy(previousBackup);
            }
        }

        // 取消
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            //记录历史
            KeyButtonParamBase button = new KeyButtonParamBase(_currentDevice);
            //更新历史数据
            button.Copy(_currentDevice.CurrentButton);

            //设置功能
            bool bResult = _currentDevice.SetKeyButtonFunction(buttonParamBackup, false);
            // Writes the backup taken before the last save back to the device. The backup is not
            // changed, so Cancel stays disabled until the next successful save.
            if (bResult)
            {
                // The change is reported with the restored state first and the replaced state
                // second, the same order btnSave_Click uses. Save is turned back on so the undone
                // choice can be applied again.
                KeyButtonFunctionChanged(buttonParamBackup, button);
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
            }
        }

        //重载数据
        public override void ReLoad()
        {
            // The mode is reset before the null check, so even a page with no current key shows
            // Holddown.
            focusMode.Mode = FocusModeIndex.Holddown;
            if (_currentDevice.CurrentButton == null) return;

            // -1 means that no known shortcut matched. It is replaced by category 0 further down.
            classId = -1; shortcutId = 0;

            //备份最后数据
            buttonParamBackup = new KeyButtonParamBase(_currentDevice);
            // A new copy of the key as loaded. It is what Cancel restores after the first save,
            // and it is what the first save copies into its new object.
            buttonParamBackup.Copy(_currentDevice.CurrentButton);

            //匹配快捷键键值
            if (_currentDevice.CurrentButton.FunctionId == 0x06)
            {
                // The lookup goes by FunctionId, then Data[0], then Data[1], and must mirror the
                // bytes btnSave_Click writes. For example, FunctionId 0x06 with bytes 0x01 and
                // 0x2E gives Office entry 2.
                if (_currentDevice.CurrentButton.Data[0] == 0x01)
                {
                    byte value1 = _currentDevice.CurrentButton.Data[1];
                    if (value1 == 0x1B)
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                        shortcutId = 0;
                    }
                    else if (value1 == 0x06)
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                        shortcutId = 1;
                    }
                    else if (value1 == 0x19)
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                        shortcutId = 2;
                    }
                    else if (value1 == 0x16)
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                        shortcutId = 3;
                    }
                    else if (value1 == 0x13)
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                        shortcutId = 4;
                    }
                    else if (value1 == 0x1D)
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                        shortcutId = 5;
                    }
                    else if (value1 == 0x1C)
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                        shortcutId = 6;
                    }
                    else if (value1 == 0x04)
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Edit;
                        shortcutId = 7;
                    }
                    else if (value1 == 0x2E)//Word加粗
                    {
                        // Two Office entries share the Data[0] 0x01 group with the Edit entries
                        // and differ only in Data[1].
                        classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                        shortcutId = 2;
                    }
                    else if (value1 == 0x2D)//Word斜体
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                        shortcutId = 3;
                    }
                }
                else if (_currentDevice.CurrentButton.Data[0] == 0x04)
                {
                    byte value1 = _currentDevice.CurrentButton.Data[1];
                    if (value1 == 0x2B)//Window-Win+s shift+s恢复 
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Windows;
                        shortcutId = 2;
                    }
                    if (value1 == 0x3D)//Window-截取区域截屏-壁纸变蓝  
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Windows;
                        shortcutId = 3;
                    }
                }
                else if (_currentDevice.CurrentButton.Data[0] == 0x08)//Metro
                {
                    // Within Data[0] 0x08, Data[1] alone chooses between entries in the Windows,
                    // Office, System, Assist and VirtualDesktop categories.
                    byte value = _currentDevice.CurrentButton.Data[1];
                    if (value == 0x52)//创建会议
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Windows;
                        shortcutId = 4;
                    }
                    else if (value == 0x10)//视频开关
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Windows;
                        shortcutId = 5;
                    }
                    else if (value == 0x15)//lightroom-减淡
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                        shortcutId = 10;
                    }
                    else if (value == 0x08)//lightroom-快速修复
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                        shortcutId = 9;
                    }
                    else if (value == 0x07)//Windows-解锁计算机
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Windows;
                        shortcutId = 0;
                    }
                    else if (value == 0x0F)//系统-提示音
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.System;
                        shortcutId = 0;
                    }
                    else if (value == 0x37)//PPT-关闭文档窗口
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                        shortcutId = 5;
                    }
                    else if (value == 0x2B)//虚拟桌面箭头切换
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.VirtualDesktop;
                        shortcutId = 4;
                    }
                    else if (value == 0x16)//PPT-启动放映
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                        shortcutId = 0;
                    }
                    else if (value == 0x36)//锁屏
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Windows;
                        shortcutId = 1;
                    }
                    else if (value == 0x1B)//系统-语言切换
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.System;
                        shortcutId = 3;
                    }
                    else if (value == 0x0A)//键鼠助手-屏幕放大镜
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Assist;
                        shortcutId = 2;
                    }
                    else if (value == 0x2E)//键鼠助手-取色器
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Assist;
                        shortcutId = 1;
                    }
                    else if (value == 0x0B)//PPT-关闭全部文档窗口
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                        shortcutId = 6;
                    }
                    else if (value == 0x13)
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                        shortcutId = 1;
                    }
                }
                else if (_currentDevice.CurrentButton.Data[0] == 0x03)//com
                {
                    if (_currentDevice.CurrentButton.Data[1] == 0x29)//系统-复位回复出厂设置
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.System;
                        shortcutId = 1;
                    }
                }
                else if (_currentDevice.CurrentButton.Data[0] == 0x0A)//office
                {
                    if (_currentDevice.CurrentButton.Data[1] == 0x16)//Word下划线
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                        shortcutId = 4;
                    }
                }
                else if (_currentDevice.CurrentButton.Data[0] == 0x09)//Exc
                {
                    byte value = _currentDevice.CurrentButton.Data[1];
                    if (value == 0x12)//按键设置-计算器
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Assist;
                        shortcutId = 0;
                    }
                    else if (value == 0x07)//虚拟桌面-任务视图
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.VirtualDesktop;
                        shortcutId = 0;

                    }
                    else if (value == 0x50)//虚拟桌面-创建虚拟桌面
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.VirtualDesktop;
                        shortcutId = 1;
                    }
                    else if (value == 0x4F)//虚拟桌面-删除虚拟桌面
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.VirtualDesktop;
                        shortcutId = 2;
                    }
                    else if (value == 0x3D)//虚拟桌面-切换虚拟桌面
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.VirtualDesktop;
                        shortcutId = 3;
                    }
                }
            }
            else if (_currentDevice.CurrentButton.FunctionId == 0x08)//顺序执行功能
            {
                // Pairs saved with FunctionId 0x08 are matched here, apart from the 0x06 group.
                if (_currentDevice.CurrentButton.Data[0] == 0x02)
                {
                    if (_currentDevice.CurrentButton.Data[1] == 0x23)//开始-YONGHU
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                        shortcutId = 7;
                    }
                    else if (_currentDevice.CurrentButton.Data[1] == 0x21)
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                        shortcutId = 0;
                    }
                }
                else if (_currentDevice.CurrentButton.Data[0] == 0x01)
                {
                    if (_currentDevice.CurrentButton.Data[1] == 0x94)//开始-USER
                    {
                        classId = (int)KeyButtonParamBase.ShortcutClass.Office;
                        shortcutId = 8;
                    }
                }

            }
            else if (_currentDevice.CurrentButton.FunctionId == 0x07)//系统按键
            {
                // Both the first and the second data byte are checked for 0x82.
                if (_currentDevice.CurrentButton.Data[0] == 0x82 || _currentDevice.CurrentButton.Data[1] == 0x82)//飞行配置文件
                {
                    classId = (int)KeyButtonParamBase.ShortcutClass.System;
                    shortcutId = 2;
                }
            }
            else if (_currentDevice.CurrentButton.FunctionId == 0xD3)//聚焦光圈启用
            {
                // For the focus function, the category and entry are fixed and only the mode is
                // read from the data.
                classId = (int)KeyButtonParamBase.ShortcutClass.Assist;
                shortcutId = 3;
                // Any Data[0] other than 0 is read as Switch.
                focusMode.Mode = _currentDevice.CurrentButton.Data[0] == 0x00 ? FocusModeIndex.Holddown : FocusModeIndex.Switch;
            }

            // When nothing matched, the page opens on category 0 with Save enabled, so the user
            // can apply a shortcut to a key that has none.
            if (classId == -1)
            {
                btnSave.IsEnabled = true;
                classId = 0;
            }
            else
            {
                btnSave.IsEnabled = false;
            }
            // No save has happened on this key yet, so there is nothing to undo.
            btnCancel.IsEnabled = false;

            // The handlers are detached so that setting the selection in code does not fire them.
            // They are then run once by hand, in order: the class handler fills the entry list and
            // selects shortcutId, and the entry handler sets the focus panel and Save, after which
            // the Save state decided above is put back.
            cmbbClass.SelectionChanged -= this.CmbbClass_SelectionChanged;
            cmbbShortcut.SelectionChanged -= this.CmbbShortcut_SelectionChanged;
            cmbbClass.SelectedIndex = classId;
            // The null event args are accepted because both handlers read only the sender.
            bool saveEnabled = btnSave.IsEnabled;
            this.CmbbClass_SelectionChanged(cmbbClass, null);
            this.CmbbShortcut_SelectionChanged(cmbbShortcut, null);
            btnSave.IsEnabled = saveEnabled;
            // Attached again only after the selection is in place. From here on, only user changes
            // reach the handlers.
            cmbbClass.SelectionChanged += this.CmbbClass_SelectionChanged;
            cmbbShortcut.SelectionChanged += this.CmbbShortcut_SelectionChanged;
        }

        #region 聚焦光圈参数

        // 数据
        private class FocusMode
        {
            /// <summary>
            /// Two localized labels, Holddown first and Switch second, read once when the object is
            /// built.
            /// </summary>
            public string[] Title { get; set; }
            /// <summary>
            /// Set by ReLoad and by the radio buttons through their DataContext, and cast to a byte
            /// when the focus function is saved.
            /// </summary>
            public FocusModeIndex Mode { get; set; }

            public FocusMode()
            {
                // The array positions match the FocusModeIndex values.
                this.Title = new string[2];
                this.Title[0] = LangLibrary.Language.GetText(LangLibrary.LangKey.MenuShortcut_Function_FocusMode_ItemNameHolddown);
                this.Title[1] = LangLibrary.Language.GetText(LangLibrary.LangKey.MenuShortcut_Function_FocusMode_ItemNameSwitch);
            }
        }

        // 模式序号
        private enum FocusModeIndex
        {
            /// <summary>
            /// The numeric values are the bytes written to Data[0]. ReLoad treats any value other
            /// than 0 as Switch.
            /// </summary>
            Holddown = 0,
            Switch = 1
        }

        #endregion

    }
}
