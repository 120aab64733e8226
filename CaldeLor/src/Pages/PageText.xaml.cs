/*
 * Edits a list of text entries held in the shared DeviceBase.ObscTexts collection and keeps device
 * profiles in step with them. Selecting a row loads the entry into the editor. Saving, ticking the
 * send box, renaming, adding and deleting write entries through Global.ExportText and
 * Global.DeleteText. Profile key assignments with FunctionId 210 whose Data[0] equals an entry's
 * ID then get its text, send flag, name or new ID, and each changed profile is cloned into the
 * device backup and written to disk. Deletion renumbers IDs so they stay contiguous from 0 in list
 * order. Handlers for list, editor, shared and global events are attached on Loaded and removed on
 * Unloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using CaldeLor.Dialogs;
using BelteTor;
using LangLibrary;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageText.xaml 的交互逻辑
    /// </summary>
    public partial class PageText : NavigationPage
    {
        /// <summary>
        /// Upper bound on the editor's text length. Both the typed-input check and the text-changed
        /// check test against it.
        /// </summary>
        private const int MAX_STRING_LENGTH = 256;

        /// <summary>
        /// Win32 keyboard-input import, used by btnEmoji_Click to press and release keys in the
        /// active window.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "keybd_event")]
        public static extern void keybd_event(
            byte bVk, //虚拟键值
            byte bScan,// 扫描码 一般不用设置
            uint dwFlags, //选项标志
            uint dwExtralnfo //一般设置为0
            );

        public override PageIndex PageId => PageIndex.Text;

        /// <summary>
        /// Left Windows virtual-key code, held down around the second key in btnEmoji_Click.
        /// </summary>
        public byte VK_LWIN = 91;
        /// <summary>
        /// keybd_event flag that turns the call into a key release. A flags value of 0 means a key
        /// press.
        /// </summary>
        public uint KEYEVENTF_KEYUP = 0x2;

        public PageText(MainWindow mainWindow, DeviceBase device)
        {
            // Must run before InitPage, which sets properties on named controls that this call
            // creates.
            InitializeComponent();

            InitParam(mainWindow, device);

            InitPage();

            // Event wiring is done on Loaded rather than here, so it can be undone on Unloaded
            // each time the page is shown and left.
            this.Loaded += PageText_Loaded;
            this.Unloaded += PageText_Unloaded;
        }

        /// <summary>
        /// 外部窗口对象.
        /// </summary>
        private MainWindow _mainWindow => _mainWnd as MainWindow;

        #region 事件
        private void PageText_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies language and theme once on load, because changes made while the page was
            // unloaded reached no handler.
            LanguageChanged();
            ThemeChanged();

            lvText.SelectionChanged += LvText_SelectionChanged;
            tbText.PreviewTextInput += TbText_PreviewTextInput;
            tbText.TextChanged += TbText_TextChanged;
            // ControlEventSetter and Global are referenced by type, so these subscriptions keep
            // the page reachable until PageText_Unloaded removes them.
            ControlEventSetter.buttonClick += btnMore_Click;
            ControlEventSetter.previewRightButtonUpClick += TextItem_PreviewMouseRightButtonUp;
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;

            // The shared binding state is cleared once, before every device re-runs its text
            // check, so the checks start from an empty state.
            DeviceBase.ClearTextBindingCount();
            foreach (var device in Global.AllDevices)
            {
                device.CheckTextFunction();
            }
        }

        private void PageText_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors every subscription made in PageText_Loaded, so loading the page again does
            // not attach a second copy of a handler.
            lvText.SelectionChanged -= LvText_SelectionChanged;
            tbText.PreviewTextInput -= TbText_PreviewTextInput;
            tbText.TextChanged -= TbText_TextChanged;
            ControlEventSetter.buttonClick -= btnMore_Click;
            ControlEventSetter.previewRightButtonUpClick -= TextItem_PreviewMouseRightButtonUp;
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
        }

        private void LanguageChanged()
        {
            // The per-entry labels are stored on each TextBase, so they have to be reassigned when
            // the language changes.
            foreach (TextBase text in DeviceBase.ObscTexts)
            {
                text.BindingKey = LangLibrary.Language.GetText(LangKey.BindKey_Colon);
                text.LengthKey = LangLibrary.Language.GetText(LangKey.Length_Colon);
            }

            // German and Russian get a wider title and a 12-point text label. English, Chinese and
            // every other language get a 300-wide title and 14 points, differing only in label
            // height.
            if (LangLibrary.Language.LangId == LanguageIndex.German)
            {
                lbTitle.Width = 450;
                lbText.FontSize = 12;
                lbText.Height = 26;
                lbText.Margin = new Thickness(5, 5, 0, 0);
            }
            else if (LangLibrary.Language.LangId == LanguageIndex.Russian)
            {
                lbTitle.Width = 450;
                lbText.Height = 28;
                lbText.FontSize = 12;
                lbText.Margin = new Thickness(5, 5, 0, 0);
            }
            else if (LangLibrary.Language.LangId == LanguageIndex.English || LangLibrary.Language.LangId == LanguageIndex.Chinese)
            {
                lbTitle.Width = 300;
                lbText.FontSize = 14;
                lbText.Height = 26;
                lbText.Margin = new Thickness(5, 8, 0, 0);
            }
            else
            {
                lbTitle.Width = 300;
                lbText.FontSize = 14;
                lbText.Height = 28;
                lbText.Margin = new Thickness(5, 8, 0, 0);
            }
        }

        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.DarkMode)
            {
                var backgroundColor = new SolidColorBrush(Color.FromRgb(43, 43, 43));
                var otherBackgroundColor = new SolidColorBrush(Color.FromRgb(49, 49, 49));

                // Chained assignment gives one brush instance to all three controls.
                this.lvText.Background = this.bdTextList.Background = this.bdTextEdit.Background = backgroundColor;
                this.lvText.Foreground = this.lbText.Foreground = this.tbText.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.tbText.Background = this.btnEmoji.Background = this.btnWechatEmoji.Background = this.btnQQEmoji.Background = this.btnWeiboEmoji.Background = this.btnChar.Background = otherBackgroundColor;

                // Tag carries the icon image path for these buttons, switched between the dark and
                // the _Light variants.
                this.btnDel.Tag = "/Images/SmallButton/Macro_Del.png";
                this.btnAdd.Tag = "/Images/SmallButton/Macro_Add.png";
            }
            else
            {
                var backgroundColor = new SolidColorBrush(Color.FromRgb(224, 224, 224));

                this.lvText.Background = this.bdTextList.Background = this.bdTextEdit.Background = backgroundColor;
                this.lvText.Foreground = this.lbText.Foreground = this.tbText.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                this.tbText.Background = this.btnEmoji.Background = this.btnWechatEmoji.Background = this.btnQQEmoji.Background = this.btnWeiboEmoji.Background = this.btnChar.Background = new SolidColorBrush(Color.FromRgb(240, 240, 240));

                this.btnDel.Tag = "/Images/SmallButton/Macro_Del_Light.png";
                this.btnAdd.Tag = "/Images/SmallButton/Macro_Add_Light.png";
            }
        }
        #endregion

        #region 初始化
        //初始化文本页面.
        private void InitPage()
        {
            //等待语言界面加载完成.
            Thread.Sleep(100);
            // Tag holds the icon path for each editor button.
            this.btnEmoji.Tag = "/Images/ButtonFunction/Text/Emoji_Normal.png";
            this.btnWechatEmoji.Tag = "/Images/Wechat/WechatEmoji.png";
            this.btnQQEmoji.Tag = "/Images/QQ/QQEmoji.png";
            this.btnWeiboEmoji.Tag = "/Images/Weibo/WeiboEmoji.png";
            this.btnChar.Tag = "/Images/ButtonFunction/Text/CharMap_Normal.png";

            // Editing controls start disabled and are enabled in LvText_SelectionChanged once a
            // row is selected.
            btnSave.IsEnabled = chkbSend.IsEnabled = btnDel.IsEnabled
                = tbText.IsEnabled = btnEmoji.IsEnabled = btnWechatEmoji.IsEnabled
                = btnQQEmoji.IsEnabled = btnWeiboEmoji.IsEnabled = btnChar.IsEnabled = false;
            this.tbTooLongTip.Visibility = Visibility.Hidden;

            // The list shows the shared collection itself. Adding to or removing from it updates
            // the list, and the handlers below cast ItemsSource back to
            // ObservableCollection<TextBase> to edit it.
            lvText.ItemsSource = DeviceBase.ObscTexts;
        }

        #endregion

        #region 界面响应
        //列表选中项变化.
        private void LvText_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lvTemp = sender as ListView;
            int nSelectedIndex = lvTemp.SelectedIndex;
            // With no selection, every editing control is disabled and the editor keeps its last
            // text.
            if (-1 == nSelectedIndex)
            {
                btnDel.IsEnabled = tbText.IsEnabled = btnEmoji.IsEnabled = btnWechatEmoji.IsEnabled = btnQQEmoji.IsEnabled = btnWeiboEmoji.IsEnabled = btnChar.IsEnabled = chkbSend.IsEnabled = false;
                return;
            }

            TextBase text = lvTemp.SelectedItem as TextBase;
            tbText.IsEnabled = btnDel.IsEnabled = btnEmoji.IsEnabled = btnWechatEmoji.IsEnabled = btnQQEmoji.IsEnabled = btnWeiboEmoji.IsEnabled = btnChar.IsEnabled = true;
            tbText.Focus();
            // Assigning Text raises TbText_TextChanged, which enables Save for any non-empty text.
            // The lines that follow then override that result.
            tbText.Text = text.Text;
            // The send box depends on the stored length rather than the box content, so an entry
            // that has never been saved cannot be marked for sending.
            chkbSend.IsEnabled = text.Length > 0;
            // Cleared after the text is loaded, so Save only lights up after a real edit.
            btnSave.IsEnabled = false;
            chkbSend.IsChecked = text.SendText;
        }

        //文本内容体框中用输入字符.
        private void TbText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var tb = sender as TextBox;

            if (null == tb)
            {
                return;
            }

            string origText = tb.Text;
            string appendText = e.Text;

            // Builds the text as it would look once the typed input replaces the current
            // selection. Example: 250 characters with 3 selected, typing 1 character gives 248,
            // which is accepted.
            string finalText = origText
                .Remove(tb.SelectionStart, tb.SelectionLength)
                .Insert(tb.SelectionStart, appendText);

            // Over the limit, a modal message is shown and Handled blocks the input, so the box
            // never receives it. Text that arrives without this event, such as text set by code,
            // is caught by TbText_TextChanged.
            if (finalText.Length > MAX_STRING_LENGTH)
            {
                Dispatcher.Invoke(() =>
                {
                    new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.Text_Too_Long), "", MsgBoxDlg.MsgType.Normal)
                    {
                        Topmost = true,
                        Owner = Global.MainWndHadle
                    }.ShowDialog();
                });
                e.Handled = true;
            }
        }
        private void TbText_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;

            if (null == tb)
            {
                return;
            }

            // Over the limit, Save and the send box are disabled, so an over-long text cannot be
            // written out.
            bool textLengthTooLong = tb.Text.Length > MAX_STRING_LENGTH;
            e.Handled = textLengthTooLong;
            // string.Compare against "" is zero only for an empty string. Empty text therefore
            // also disables both buttons.
            chkbSend.IsEnabled = btnSave.IsEnabled = string.Compare(tb.Text, "") != 0 && !textLengthTooLong;
            // The message appears only when the change's UndoAction is something other than
            // Create.
            if (textLengthTooLong && e.UndoAction != UndoAction.Create)
            {
                Dispatcher.Invoke(() =>
                {
                    new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.Text_Too_Long), "", MsgBoxDlg.MsgType.Normal)
                    {
                        Topmost = true,
                        Owner = Global.MainWndHadle
                    }.ShowDialog();
                });
            }
        }

        //删除宏文本.
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // The selected item is read before the index check. When the index is -1 it is not
            // used.
            TextBase text = lvText.SelectedItem as TextBase;
            int nSelectedIndex = lvText.SelectedIndex;
            if (-1 == nSelectedIndex)
            {
                btnDel.IsEnabled = false;
                return;
            }
            var textCollections = lvText.ItemsSource as ObservableCollection<TextBase>;

            // The entry is removed from the collection and its file before devices recheck their
            // text functions, so the checks no longer see it.
            textCollections.Remove(text);
            Global.DeleteText(Global.TextsDirectory, text);
            foreach (var device in Global.AllDevices)
            {
                device.CheckTextFunction();
            }

            // IDs are renumbered to stay contiguous from 0 in list order. An entry whose ID is
            // about to change is deleted while it still holds its old ID, then exported under the
            // new one. Example: deleting ID 1 from 0, 1, 2 leaves 0 and 2; the old 2 is deleted
            // and written again as 1. Key assignments of both layers follow the ID.
            int index = 0;
            foreach (TextBase text1 in textCollections)
            {
                // Only entries whose ID is about to change lose their old file. Every entry is
                // exported again under its current or new ID.
                if (text1.ID != index)
                {
                    Global.DeleteText(Global.TextsDirectory, text1);
                }
                MoveTextKeys(text1, index);
                text1.ID = index;
                Global.ExportText(Global.TextsDirectory, text1);
                index++;
            }
            // The same list position is selected again, clamped to the last row. Example: deleting
            // row 2 of 3 leaves 2 rows, so row 1 is selected.
            if (textCollections.Count > 0)
            {
                if (nSelectedIndex >= textCollections.Count)
                {
                    nSelectedIndex = textCollections.Count - 1;
                }
                lvText.SelectedIndex = nSelectedIndex;
            }
            else
            {
                lvText.SelectedIndex = -1;
            }

            if (textCollections.Count == 0)
            {
                btnDel.IsEnabled = false;
            }
        }

        //增加宏文本.
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Renumbers and re-exports every existing entry first. This leaves index equal to the
            // count, which becomes the new entry's ID.
            var textCollections = lvText.ItemsSource as ObservableCollection<TextBase>;

            int index = 0;

            if (null != textCollections)
            {
                foreach (TextBase text in textCollections)
                {
                    text.ID = index;
                    Global.ExportText(Global.TextsDirectory, text);
                    index++;
                }
            }

            // Default name uses the localized macro word and count + 1. Example: 3 existing
            // entries give ID 3 and a name ending in 4.
            string tempName = string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Macro), index + 1);


            NewMacroDlg Dlg = new NewMacroDlg(tempName, LangLibrary.Language.GetText(LangKey.Collector_Macro_Tip))
            {
                ShowInTaskbar = false,
                Owner=_mainWindow
            };
            if (Dlg.ShowDialog() == true)
            {
                tempName = Dlg.Info;
                // Passing index equal to the count means no existing entry is skipped, so the name
                // is compared against all of them.
                CheckTextName(lvText.ItemsSource as ObservableCollection<TextBase>, index, ref tempName, null);
                // The new entry starts with no text, so its send box stays disabled until text is
                // saved.
                TextBase text = new TextBase(index, tempName);
                text.BindingKey = LangLibrary.Language.GetText(LangKey.BindKey_Colon);
                text.LengthKey = LangLibrary.Language.GetText(LangKey.Length_Colon);
                DeviceBase.ObscTexts.Add(text);
                Global.ExportText(Global.TextsDirectory, text);
                // Selecting the new entry runs LvText_SelectionChanged, which enables the editor
                // for it.
                lvText.SelectedItem = text;
            }
        }

        //按下表情符.
        private void btnEmoji_Click(object sender, RoutedEventArgs e)
        {
            // Focus moves to the editor first, so the synthesized keys act on it.
            tbText.Focus();
            int eValue = 190;
            // Presses the Windows key, presses and releases eValue's key, then releases the
            // Windows key. This order makes the system see the two keys as one combination.
            keybd_event(VK_LWIN, 0, 0, 0);
            keybd_event((byte)eValue, 0, 0, 0);//see MSND
            keybd_event((byte)eValue, 0, KEYEVENTF_KEYUP, 0);//see MSND
            keybd_event(VK_LWIN, 0, KEYEVENTF_KEYUP, 0);//see MSND
        }

        //按下字符图标.
        private void btnChar_Click(object sender, RoutedEventArgs e)
        {
            // Disposing the Process object only releases its handle. The started character map
            // keeps running.
            using (Process charMapProcess = new Process())
            {
                charMapProcess.StartInfo.FileName = "charmap.exe";
                charMapProcess.Start();
            }
            tbText.Focus();
        }

        //保存文本.
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            var text = lvText.SelectedItem as TextBase;
            if (null == text)
            {
                return;
            }

            // Length is taken from the editor text here. LvText_SelectionChanged later uses it to
            // enable the send box.
            text.Text = tbText.Text;
            text.Length = tbText.Text.Length;
            Global.ExportText(Global.TextsDirectory, text);

            var btn = sender as Button;
            // Save stays disabled until the next edit raises TbText_TextChanged.
            btn.IsEnabled = false;

            CheckDeviceTextFunction(text);
        }

        private void CheckDeviceTextFunction(TextBase text)
        {
            foreach (var device in Global.AllDevices)
            {
                // Walks every profile of every device. A profile is backed up and written once,
                // after both layers have been checked.
                foreach (var profile in device.ObscProfiles)
                {
                    bool isModify = false;
                    foreach (var btnParam in profile.ButtonsParam)
                    {
                        if (btnParam.FunctionId == 210 && btnParam.Data[0] == text.ID)
                        {
                            // Main-layer assignments get the current editor text and the send flag
                            // in Data[1], stored as 1 or 0.
                            btnParam.Context = tbText.Text;
                            btnParam.Data[1] = (text.SendText == true ? (byte)1 : (byte)0);
                            isModify = true;
                        }
                    }
                    foreach (var btnParam in profile.FnButtonsParam)
                    {
                        if (btnParam.FunctionId == 210 && btnParam.Data[0] == text.ID)
                        {
                            // Fn-layer assignments get only the text, and their Data[1] is left as
                            // it is.
                            btnParam.Context = tbText.Text;
                            isModify = true;
                        }
                    }
                    if (isModify)
                    {
                        // The backup receives a clone, so later edits to the live profile do not
                        // change it.
                        device.ObscProfileBackup[profile.ID] = device.Clone(profile);
                        device.BackupHarddiskProfile(profile.ID, profile);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the key assignments of both layers that point at text's ID to id, and rewrites
        /// each changed profile to the backup and to disk.
        /// </summary>
        private static void MoveTextKeys(TextBase text, int id)
        {
            foreach (var device in Global.AllDevices)
            {
                foreach (var profile in device.ObscProfiles)
                {
                    // Concat walks the main-layer and Fn-layer assignments as one sequence.
                    foreach (var btnParam in profile.ButtonsParam.Concat(profile.FnButtonsParam))
                    {
                        // Matches on the entry's current ID, so callers must call this before
                        // assigning the new ID.
                        if (btnParam.FunctionId == 210 && text.ID == btnParam.Data[0])
                        {
                            // The new ID is cast to a byte to fit the Data array. Each matching
                            // entry triggers its own clone and disk write.
                            btnParam.Data[0] = (byte)(id);
                            device.ObscProfileBackup[profile.ID] = device.Clone(profile);
                            device.BackupHarddiskProfile(profile.ID, profile);
                        }
                    }
                }
            }
        }

        //右键文本列表对应文本项.
        private void TextItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void TextItem_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Runs only for list rows whose DataContext is a TextBase. Anything else returns
            // without a menu.
            ListViewItem lvItem = sender as ListViewItem;
            if (null == lvItem)
            {
                return;
            }
            TextBase text = lvItem.DataContext as TextBase;
            if (null == text)
            {
                return;
            }
            int index = text.ID;

            Window win = Window.GetWindow(this);


            Win32.POINT point = new Win32.POINT();
            // GetCursorPos reports screen pixels. They are shifted 1 pixel right so the menu opens
            // beside the pointer rather than under it.
            Win32.GetCursorPos(out point);

            Point pt = new Point();
            pt.X = point.X + 1;
            pt.Y = point.Y;

            float dpix;
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                dpix = graphics.DpiX;
            }

            // Converts pixels to WPF device-independent units, which assume 96 per inch. Example:
            // at 144 DPI, a cursor at x 300 becomes 200.
            pt.X = pt.X * 96 / dpix;
            pt.Y = pt.Y * 96 / dpix;

            // Key 0 is Rename and key 1 is Delete. btnMore_Item_Click reads the chosen key from
            // the clicked button's Tag.
            Dictionary<int, string> DicButtons = new Dictionary<int, string>();
            DicButtons.Add(0, LangLibrary.Language.GetText(LangKey.Rename));
            DicButtons.Add(1, LangLibrary.Language.GetText(LangKey.Delete));

            new ContextMenuDlg(pt, DicButtons, 130)
            {
                ShowInTaskbar = false,
                Owner=_mainWindow,
                ButtonClick = btnMore_Item_Click
            }.Show();
        }

        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            if (button != null)
            {
                // The button's Tag holds the row index. Selecting that row first makes the menu's
                // action apply to it.
                int index = Convert.ToInt32(button.Tag);
                lvText.SelectedIndex = index;

                Window win = Window.GetWindow(this);


                Win32.POINT point = new Win32.POINT();
                Win32.GetCursorPos(out point);

                Point pt = new Point();
                pt.X = point.X + 1;
                pt.Y = point.Y;

                float dpix;
                using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    dpix = graphics.DpiX;
                }

                // Same pixel-to-unit conversion as in TextItem_PreviewMouseRightButtonUp.
                pt.X = pt.X * 96 / dpix;
                pt.Y = pt.Y * 96 / dpix;

                Dictionary<int, string> DicButtons = new Dictionary<int, string>();
                DicButtons.Add(0, LangLibrary.Language.GetText(LangKey.Rename));
                DicButtons.Add(1, LangLibrary.Language.GetText(LangKey.Delete));


                new ContextMenuDlg(pt, DicButtons, 130)
                {
                    ShowInTaskbar = false,
                    Owner=_mainWindow,
                    ButtonClick = btnMore_Item_Click
                }.Show();
            }
        }

        /// <summary>
        /// Renames every assignment whose FunctionId is 210 and whose Data[0] equals id, in both
        /// layers of every profile. The caller passes the list position, which equals the ID
        /// because adding and deleting keep IDs contiguous.
        /// </summary>
        private void RenameTextInProfile(int id, string newName)
        {
            foreach (DeviceBase device in Global.AllDevices)
            {
                for (int i = 0, devCount = device.ObscProfiles.Count; i < devCount; i++)
                {
                    Int32 countBtn = device.ObscProfiles[i].ButtonsParam.Count;
                    for (int index = 0; index < countBtn; index++)
                    {
                        if (device.ObscProfiles[i].ButtonsParam[index].FunctionId == 210 && device.ObscProfiles[i].ButtonsParam[index].Data[0] == id)
                        {
                            // For the device's selected profile, the live key-button object at the
                            // same position is renamed as well.
                            if (device.ObscProfiles[i].ProfileId == device.sel_profile)
                            {
                                device.ObscKeyButtons[index].Name = newName;
                            }
                            device.ObscProfiles[i].ButtonsParam[index].Name = newName;
                            // Here the backup slot and the disk write are addressed by list
                            // position i, while other methods use profile.ID.
                            device.ObscProfileBackup[i] = device.Clone(device.ObscProfiles[i]);
                            device.BackupHarddiskProfile(i, device.ObscProfiles[i]);
                        }
                    }
                    countBtn = device.ObscProfiles[i].FnButtonsParam.Count;
                    for (int index = 0; index < countBtn; index++)
                    {
                        if (device.ObscProfiles[i].FnButtonsParam[index].FunctionId == 210 && device.ObscProfiles[i].FnButtonsParam[index].Data[0] == id)
                        {
                            if (device.ObscProfiles[i].ProfileId == device.sel_profile)
                            {
                                device.ObscFnKeyButtons[index].Name = newName;
                            }
                            device.ObscProfiles[i].FnButtonsParam[index].Name = newName;
                            device.ObscProfileBackup[i].FnButtonsParam[index].Name = newName;
                            device.ObscProfileBackup[i] = device.Clone(device.ObscProfiles[i]);
                            device.BackupHarddiskProfile(i, device.ObscProfiles[i]);
                        }
                    }
                }
            }
        }

        private void btnMore_Item_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            TextBase text = lvText.SelectedItem as TextBase;
            int index = lvText.SelectedIndex;
            if (-1 == index)
            {
                return;
            }

            // Tag 0 runs rename and Tag 1 runs delete. Any other value does nothing.
            int buttonIndex = Convert.ToInt32(btn.Tag);
            if (buttonIndex == 0)
            {
                NewMacroDlg tmp = new NewMacroDlg(text.Name, LangLibrary.Language.GetText(LangKey.Collector_Macro_Tip))
                {
                    ShowInTaskbar = false,
                    Owner=_mainWindow
                };
                // Dlg_Closing reactivates the main window when the rename dialog closes.
                tmp.Closing += Dlg_Closing;
                if (tmp.ShowDialog() == true)
                {
                    var curName = text.Name;
                    var newName = tmp.Info;
                    // An unchanged name skips the uniqueness check. A changed name is made unique,
                    // skipping the entry itself at index.
                    if (string.Compare(text.Name, tmp.Info) != 0)
                    {
                        CheckTextName(lvText.ItemsSource as ObservableCollection<TextBase>, index, ref newName, null);
                    }

                    text.Name = newName;

                    Global.ExportText(Global.TextsDirectory, text);

                    // Renames the profile assignments, then CheckDeviceTextFunction copies the
                    // editor text into them.
                    RenameTextInProfile(index, text.Name);

                    CheckDeviceTextFunction(text);
                }
            }
            else if (1 == buttonIndex)
            {
                // Same removal, renumbering, reselection and button handling as btnDel_Click.
                var textCollections = lvText.ItemsSource as ObservableCollection<TextBase>;

                textCollections.Remove(text);
                Global.DeleteText(Global.TextsDirectory, text);
                foreach (var device in Global.AllDevices)
                {
                    device.CheckTextFunction();
                }

                int id = 0;
                foreach (TextBase text1 in textCollections)
                {
                    if (text1.ID != id)
                    {
                        Global.DeleteText(Global.TextsDirectory, text1);
                    }

                    // Before the ID is reassigned, key assignments pointing at the old ID are moved
                    // to the new one.
                    MoveTextKeys(text1, id);
                    text1.ID = id;
                    Global.ExportText(Global.TextsDirectory, text1);
                    id++;
                }
                if (textCollections.Count > 0)
                {
                    if (index >= textCollections.Count)
                    {
                        index = textCollections.Count - 1;
                    }
                    lvText.SelectedIndex = index;
                }
                else
                {
                    lvText.SelectedIndex = -1;
                }

                if (textCollections.Count == 0)
                {
                    btnDel.IsEnabled = false;
                }
            }
        }

        private void Dlg_Closing(object sender, CancelEventArgs e)
        {
            _mainWindow.Activate();
        }

        /// <summary>
        /// Makes newName unique among texts, ignoring position index, by adding or bumping a number
        /// in parentheses. On each match it recurses with the candidate name, skipping the entry
        /// that matched. The numbers collected in listKey are passed down, so each round avoids
        /// numbers already taken.
        /// </summary>
        private void CheckTextName(ObservableCollection<TextBase> texts, int index, ref string newName, List<int> listKey)
        {
            int countIndex = 1;
            string tempName = newName;
            int i = 0;

            foreach (TextBase text in texts)
            {
                if (i == index)
                {
                    i++;
                    continue;
                }
                string temp = text.Name.Trim();
                // Comparison is exact and case-sensitive against the trimmed stored name. The
                // incoming name itself is not trimmed.
                if (temp.CompareTo(newName) == 0)
                {
                    MatchCollection matches = Regex.Matches(newName, @"\(.*?\)");

                    if (matches.Count > 0)
                    {
                        // Uses the last parenthesised group. The Replace keeps only what lies
                        // between parentheses. Example: "A(1)" yields "1".
                        string pnValue = matches[matches.Count - 1].Value;
                        int value = 0;
                        string numValue = Regex.Replace(pnValue, @"(.*\()(.*)(\).*)", "$2");
                        try
                        {
                            value = Convert.ToInt32(numValue);
                            if (listKey == null)
                            {
                                listKey = new List<int>();
                            }

                            listKey.Add(value);
                            listKey.Sort();
                            // listKey is sorted, so this walks past consecutive taken numbers.
                            // Example: keys 1 and 2 give 3, while keys 2 alone leave 1.
                            foreach (int key in listKey)
                            {
                                while (countIndex == key)
                                {
                                    countIndex++;
                                }
                            }

                            // Example: "A(1)" clashing with an existing "A(1)" becomes "A(2)".
                            tempName = newName.Replace(pnValue, $"({countIndex})");
                        }
                        catch
                        {
                            // Non-numeric parentheses make Convert throw, so a new group is
                            // appended. Example: "A(x)" becomes "A(x)(1)".
                            tempName = $"{newName}({countIndex})";
                        }
                    }
                    else
                    {
                        // A name with no parentheses gets "(1)" appended, e.g. "Macro 1" becomes
                        // "Macro 1(1)".
                        tempName = $"{newName}({countIndex})";
                        if (listKey == null)
                        {
                            listKey = new List<int>();
                        }
                    }

                    CheckTextName(texts, i, ref tempName, listKey);
                }
                i++;
            }
            // The result is written back only after the whole loop, so a later match in the loop
            // replaces an earlier candidate.
            newName = tempName;
        }

        //按下微信emoji符
        private void btnWechatEmoji_Click(object sender, RoutedEventArgs e)
        {
            bool check = false;
            TextBase text = lvText.SelectedItem as TextBase;

            if (text != null)
            {
                check = text.SendText;
            }

            // The dialog receives the editor, the opening button and the entry's send flag, which
            // is false with no selection. It is shown modeless.
            new EmojiDlg(tbText, btnWechatEmoji, check, EmojiDlg.EmojiType.Wechat)
            {
                ShowInTaskbar = false,
            }.Show();
        }
        //按下QQemoji符
        private void btnQQEmoji_Click(object sender, RoutedEventArgs e)
        {
            bool check = false;
            TextBase text = lvText.SelectedItem as TextBase;

            if (text != null)
            {
                check = text.SendText;
            }

            new EmojiDlg(tbText, btnQQEmoji, check, EmojiDlg.EmojiType.QQ)
            {
                ShowInTaskbar = false,
            }.Show();
        }
        //按下微博emoji符
        private void btnWeiboEmoji_Click(object sender, RoutedEventArgs e)
        {
            bool check = false;
            TextBase text = lvText.SelectedItem as TextBase;

            if (text != null)
            {
                check = text.SendText;
            }

            new EmojiDlg(tbText, btnWeiboEmoji, check, EmojiDlg.EmojiType.Weibo)
            {
                ShowInTaskbar = false,
            }.Show();
        }

        private void tbText_LostFocus(object sender, RoutedEventArgs e)
        {
            // Marking the event handled stops LostFocus from bubbling to the page's ancestors.
            e.Handled = true;
        }

        //勾选发送内容时的选项事件
        private void chkbSend_CheckedChanged(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            TextBase text = lvText.SelectedItem as TextBase;

            // Does nothing with no selection, so the flag is only ever stored on a real entry.
            if (cb == null || text == null)
            {
                return;
            }

            text.SendText = cb.IsChecked == true;
            Global.ExportText(Global.TextsDirectory, text);

            // Pushes the flag into Data[1] of the main-layer assignments, together with the
            // editor's current text.
            CheckDeviceTextFunction(text);
        }
        #endregion
    }
}
