/*
 * Lets the user manage one device's profiles in a list: right-click menu operations, an Add
 * button, and drag-and-drop to copy one profile's settings onto another. A right-click builds a
 * menu whose entries are ProfileOperation values. A chosen entry is handed to a short worker
 * thread, which marshals Task_OperateProfile back onto the UI dispatcher, and that method
 * dispatches to one ProfileOperationXxx method. Each operation edits the device's three parallel
 * collections (ObscProfiles, ObscProfileBackup, ObscProfileInfo), which are indexed alike, then
 * saves to disk and may send create or delete commands to the HID device. Event subscriptions are
 * made in Loaded and removed in Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CaldeLor.Dialogs;
using BelteTor;
using LangLibrary;
using Microsoft.Win32;
using ToolLibrary;
using UiLibrary;

namespace CaldeLor.Pages
{
    public partial class PageProfileConfig : Page
    {
        /// <summary>
        /// Drag-and-drop helper for lvProfile, created in InitPage. LvOnboard_Drop reads its
        /// IndexUnderDragCursor to find the drop target.
        /// </summary>
        private ListViewDragDropManager<ProfileBase> _dragDefault;
        private MainWindow _mainwindow;
        private DeviceBase _currentDevice;
        /// <summary>
        /// Each value is cast to byte and used as a context-menu button id, and Task_OperateProfile
        /// casts param.ID back to this enum, so the numbers must stay stable.
        /// </summary>
        public enum ProfileOperation:int
        {
            Import=0,
            Export=1,
            Copy=2,
            Rename=3,
            LinkGame=4,
            DeleteLink=5,
            Delete=6,
            Onboard=7,
            UnOnboard=8,
        }
        /// <summary>
        /// Time of the last left button press on a list item, stored by
        /// LvDefault_PreviewMouseLeftButtonDown and compared in LvOnboard_Drop so that a quick
        /// click is not treated as a drag.
        /// </summary>
        private long _keyDownTime;
        /// <summary>
        /// InitPage runs before Loaded can fire, so _currentDevice is already set when
        /// PageProfileConfig_Loaded binds the list and subscribes to the device.
        /// </summary>
        public PageProfileConfig(MainWindow mainwindow, DeviceBase device)
        {
            this.InitializeComponent();
            this.InitPage(mainwindow, device);
            this.Loaded += new RoutedEventHandler(PageProfileConfig_Loaded);
            this.Unloaded += new RoutedEventHandler(PageProfileConfig_Unloaded);
        }

        private void PageProfileConfig_Loaded(object sender, RoutedEventArgs e)
        {
            // The ItemsSource is set before LanguageChanged and ThemeChanged run, because both
            // read it back as an ObservableCollection and do nothing to the items if it is null.
            this.lvProfile.ItemsSource = _currentDevice.ObscProfiles;
            LanguageChanged();
            ThemeChanged();
            this.lvProfile.SelectionChanged += new SelectionChangedEventHandler(this.LvOnboard_SelectionChanged);
            this.lvProfile.DragOver += new DragEventHandler(this.LvOnboard_DragOver);
            this.lvProfile.DragEnter += new DragEventHandler(this.LvOnboard_DragEnter);
            this.lvProfile.Drop += new DragEventHandler(this.LvOnboard_Drop);
            this.SizeChanged += new SizeChangedEventHandler(this.PageProfileConfig_SizeChanged);
            // ControlEventSetter and Global expose events that are not tied to this page instance,
            // so every subscription made here has a matching removal in
            // PageProfileConfig_Unloaded. Without it, an unloaded page would keep handling events.
            ControlEventSetter.PreviewMouseRightButtonDown += new ControlEventSetter.PreviewMouseRightButtonDownEvent(this.LvDefault_PreviewMouseRightButtonDown);
            ControlEventSetter.PreviewMouseLeftButtonDown += new ControlEventSetter.PreviewMouseLeftButtonDownEvent(this.LvDefault_PreviewMouseLeftButtonDown);
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);
            Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);
            _currentDevice.SwicthProfilesNotifty += new DeviceBase.SwicthProfilesNotifyEvent(SwitchProfileChanged);
            lvProfile.Focus();
        }

        private void PageProfileConfig_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a newly built delegate works because delegates compare equal when they
            // share target and method. This mirrors the subscriptions in Loaded one for one.
            this.lvProfile.SelectionChanged -= new SelectionChangedEventHandler(this.LvOnboard_SelectionChanged);
            this.lvProfile.DragOver -= new DragEventHandler(this.LvOnboard_DragOver);
            this.lvProfile.DragEnter -= new DragEventHandler(this.LvOnboard_DragEnter);
            this.lvProfile.Drop -= new DragEventHandler(this.LvOnboard_Drop);
            this.SizeChanged -= new SizeChangedEventHandler(this.PageProfileConfig_SizeChanged);
            ControlEventSetter.PreviewMouseRightButtonDown -= new ControlEventSetter.PreviewMouseRightButtonDownEvent(this.LvDefault_PreviewMouseRightButtonDown);
            ControlEventSetter.PreviewMouseLeftButtonDown -= new ControlEventSetter.PreviewMouseLeftButtonDownEvent(this.LvDefault_PreviewMouseLeftButtonDown);
            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);
            Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
            _currentDevice.SwicthProfilesNotifty -= new DeviceBase.SwicthProfilesNotifyEvent(SwitchProfileChanged);
        }

        private void PageProfileConfig_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Limits the list height to the main window height minus 200, so an 800-high window
            // gives a list at most 600 high.
            lvProfile.MaxHeight = Global.MainWndHadle.Height-200;
        }

        /// <summary>
        /// 初始化页
        /// </summary>
        private void InitPage(MainWindow mainwindow,DeviceBase device)
        {
            // Stores the owner window and device and makes the device the list's DataContext.
            // Every later operation acts on _currentDevice.
            this._mainwindow = mainwindow;
            this._currentDevice = device;
            this.lvProfile.DataContext = device;
            // Drop is enabled and the drag adorner is turned off. The drop itself is handled in
            // LvOnboard_Drop, which copies settings rather than moving items.
            this._dragDefault=new ListViewDragDropManager<ProfileBase>(lvProfile);
            _dragDefault.DisableDrop=false;
            _dragDefault.ShowDragAdorner = false;
            _dragDefault.SetDrop(true);
            // Devices of type TgDeviceBase that report no support for adding profiles get the Add
            // button hidden; Hidden keeps its layout space.
            if (_currentDevice is TgDeviceBase && !((TgDeviceBase)_currentDevice).IsSupportAddProfile)
            {
                this.btnCustomAdd.Visibility=Visibility.Hidden;
            }
        }

        /// <summary>
        /// 更改语言
        /// </summary>
        private void LanguageChanged()
        {
            // Rebuilds every profile's tooltip in the current language, then scrolls so the
            // selected profile stays visible.
            ObservableCollection<ProfileBase> order=lvProfile.ItemsSource as ObservableCollection<ProfileBase>;
            if (order != null)
                foreach (ProfileBase ele in order)
                    ele.SetToolTip();
            if (lvProfile.SelectedItem!=null)
                lvProfile.ScrollIntoView(lvProfile.SelectedItem);
        }

        private void ThemeChanged()
        {
            // Only Dark mode gets the dark brushes, and every other mode falls to the light
            // branch. The Add button's Tag receives a hex color string matching the list
            // background.
            if (Global.theme.Mode==ThemeColorIndex.Dark)
            {
                lvProfile.Foreground=new SolidColorBrush(Global.COLOR_WHITE);
                lvProfile.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(43,43,43));
                lvProfile.BorderBrush=new SolidColorBrush(System.Windows.Media.Color.FromRgb(33, 33, 33));
                btnCustomAdd.Tag = "#313131";
            }
            else
            {
                lvProfile.Foreground=new SolidColorBrush(Global.COLOR_BLACK);
                lvProfile.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(240, 240, 240));
                lvProfile.BorderBrush=new SolidColorBrush(System.Windows.Media.Color.FromRgb(224, 224, 224));
                btnCustomAdd.Tag = "#F0F0F0";
            }
            // Icons depend on the theme mode, so each profile recomputes its icon after the
            // brushes change.
            ObservableCollection<ProfileBase> order=lvProfile.ItemsSource as ObservableCollection<ProfileBase>;
            if (order != null)
                foreach (ProfileBase ele in order)
                    ele.SetIcon(Global.theme.Mode);
        }

        /// <summary>
        /// 预处理鼠标消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LvDefault_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only right-clicks on a list item open the menu. The menu lists Import, Export, Copy,
            // Rename, Link, Delete link and Delete, with an Onboard or Unonboard entry added only
            // for TgDevice.
            if (sender is ListViewItem)
            {
                ListViewItem item = sender as ListViewItem;
                ProfileBase profile = item.DataContext as ProfileBase;
                float dpiX;
                // Reads the horizontal screen DPI from a Graphics bound to the desktop, and the
                // value is used below to convert screen pixels to WPF units.
                using (Graphics g = Graphics.FromHwnd(System.IntPtr.Zero)) { dpiX = g.DpiX; }
                int dlgX = -141;
                int strWidth = 140;
                // Chinese text gets a 140-wide menu and other languages 180. The menu's left edge
                // is placed one unit further left than its width (-141 or -181), so it opens to
                // the left of the item.
                if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
                {
                    strWidth = 140;
                    dlgX = -141;
                }
                else
                {
                    strWidth = 180;
                    dlgX = -181;
                }
                System.Windows.Point pt = new System.Windows.Point(dlgX, 0);
                pt = item.PointToScreen(pt);
                // PointToScreen returns device pixels; multiplying by 96 and dividing by DPI gives
                // device-independent units. At 144 DPI, a screen X of 300 becomes 200. The Y value
                // is scaled by the horizontal DPI as well.
                pt.X = pt.X * 96 / dpiX;
                pt.Y = pt.Y * 96 / dpiX;
                int id = profile.ID;
                bool renameEnabled = true;
                bool exportEnabled = true;
                bool copyEnabled = true;
                bool importEnabled = true;
                bool linkEnabled = true;
                // Delete link is offered only when the profile has a linked program.
                bool deleteLinkEnabled = profile.IsLink;
                bool onboardEnabled = true;
                bool deleteEnabled = id != 0;
                // On a TgDevice, Delete follows the device's IsSupportAddProfile. On other devices
                // it is disabled for onboard profiles. Either way this replaces the value computed
                // from id just above.
                if(_currentDevice is TgDevice)
                {
                    deleteEnabled = (_currentDevice as TgDevice).IsSupportAddProfile;
                }
                else
                {
                    deleteEnabled = !profile.IsOnBoard;
                }
                // TgDeviceBase devices can disable program linking; other devices keep it enabled.
                if(_currentDevice is TgDeviceBase)
                {
                    linkEnabled = ((TgDeviceBase)_currentDevice).IsSupportLink;
                }
                // Each entry carries the operation code, its localized caption, the list index of
                // the clicked profile and its enabled state. btnCustom_Click later reads these
                // back from the button's Tag as a Global.MutiParam.
                List<ContextMenuParam> parameters = new List<ContextMenuParam>();
                parameters.Add(new ContextMenuParam((byte)ProfileOperation.Import, LangLibrary.Language.GetText(LangKey.import), id, importEnabled));
                parameters.Add(new ContextMenuParam((byte)ProfileOperation.Export, LangLibrary.Language.GetText(LangKey.export), id, exportEnabled));
                parameters.Add(new ContextMenuParam((byte)ProfileOperation.Copy, LangLibrary.Language.GetText(LangKey.copy), id, copyEnabled));
                parameters.Add(new ContextMenuParam((byte)ProfileOperation.Rename, LangLibrary.Language.GetText(LangKey.rename), id, renameEnabled));
                parameters.Add(new ContextMenuParam((byte)ProfileOperation.LinkGame, LangLibrary.Language.GetText(LangKey.linkGame), id, linkEnabled));
                parameters.Add(new ContextMenuParam((byte)ProfileOperation.DeleteLink, LangLibrary.Language.GetText(LangKey.deleteLink), id, deleteLinkEnabled));
                parameters.Add(new ContextMenuParam((byte)ProfileOperation.Delete, LangLibrary.Language.GetText(LangKey.delete), id, deleteEnabled));
                // An onboard profile gets Unonboard, disabled at list index 0. Other profiles get
                // Onboard, enabled only under the rule noted below.
                if(_currentDevice is TgDevice)
                {
                    if(profile.IsOnBoard)
                    {
                        onboardEnabled=id!=0;
                        parameters.Add(new ContextMenuParam((byte)ProfileOperation.UnOnboard, LangLibrary.Language.GetText(LangKey.unonboard), id, onboardEnabled));
                    }
                    else
                    {
                        int tmpCntOnBoard=0;
                        foreach(ProfileBase p in _currentDevice.ObscProfiles)
                        {
                            if(p.IsOnBoard)
                                tmpCntOnBoard++;
                        }
                        // A profile can be put on the device only while fewer than six are onboard
                        // and the device reports IsWelverenDevice.
                        onboardEnabled=tmpCntOnBoard<6&&_currentDevice.IsWelverenDevice;
                        parameters.Add(new ContextMenuParam((byte)ProfileOperation.Onboard, LangLibrary.Language.GetText(LangKey.onboard), id, onboardEnabled));
                    }
                }
                // Marks the clicked profile with red hover and border colors while the menu is
                // open; ContextMenu_Closed calls SetIcon again when it closes.
                profile.HoverColorString = "#FF0000";
                profile.BorderColorString = "#FF0000";
                // The menu is modeless (Show, not ShowDialog), so this handler returns at once.
                // Results arrive through ButtonClick and ContextMenuClosed, and the ListViewItem
                // is passed as context so the close callback can find its profile.
                Dialogs.ContextMenuDlg dlg = new Dialogs.ContextMenuDlg(pt, parameters, item, strWidth);
                dlg.ShowInTaskbar = false;
                dlg.Owner = _mainwindow;
                dlg.ContextParam = item;
                dlg.ContextMenuClosed += ContextMenu_Closed;
                dlg.ButtonClick += btnCustom_Click;
                dlg.Show();
                // Marking the event handled keeps the right-click from reaching the ListView's own
                // handling.
                e.Handled = true;
            }
        }

        /// <summary>
        /// 预处理鼠标消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LvDefault_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListViewItem)
            {
                ListViewItem item=sender as ListViewItem;
                // Records the press time; the ListViewItem cast above is not used further.
                ToolLibrary.TimerEx.GetCurrentTime(out _keyDownTime);
            }
        }

        /// <summary>
        /// 右键菜单关闭回调函数
        /// </summary>
        /// <param name="sender"></param>
        private void ContextMenu_Closed(object sender)
        {
            // Resets the profile's look for the current theme after the context menu closes.
            ProfileBase pro = (sender as ListViewItem).DataContext as ProfileBase;
            if (pro != null)
            {
                pro.SetIcon(Global.theme.Mode);
            }
        }

        /// <summary>
        /// 右键菜单按键点击回调函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnCustom_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button btnCustom = sender as System.Windows.Controls.Button;
            Global.MutiParam tmp = btnCustom.Tag as Global.MutiParam;
            // The operation runs only after a 20 ms delay on a new thread. Task_OperateProfile
            // then posts the real work back to the UI dispatcher, so this click handler returns
            // before any dialog opens.
            Thread thrd = new Thread(delegate ()
            {
                Thread.Sleep(20);
                //执行操作
                this.Task_OperateProfile(tmp);
            });
            thrd.Start();
        }

        /// <summary>
        /// 操作配置文件 - 导入
        /// </summary>
        /// <param name="device">设备</param>
        /// <param name="id">配置文件序号</param>
        /// <param name="profileId">profile id</param>
        private void ProfileOperationImport(DeviceBase device, int id, byte profileId)
        {
            // Opens a profile file chosen by the user and overwrites the clicked profile's
            // functions, link and name with it, keeping its list position. Nothing changes if the
            // dialog is cancelled.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.RestoreDirectory = true;
            openFileDialog.InitialDirectory = Global.AppDirectory;
            openFileDialog.DefaultExt = string.Format(".{0}", ProfileBase.FILE_EXT);
            openFileDialog.Filter = string.Format("Profile File|*.{0}", ProfileBase.FILE_EXT);
            bool? flag = openFileDialog.ShowDialog();
            if (flag.GetValueOrDefault() == true)
            {
                // The XML file is deserialized and then passed through the device's CreateProfile.
                // Only function parameters and link data are copied onto the existing profile
                // object, so the list keeps the same item.
                ProfileBase profileTmp = device.CreateProfile(XmlHelper.DecodeXml<ProfileBase>(openFileDialog.FileName));
                // The imported name gets a fixed suffix, and the same name goes to both the
                // profile and its ProfileInfomation entry.
                string strName = String.Format("{0} - 导入", profileTmp.Name);
                ProfileBase profile = device.ObscProfiles[id];
                ProfileInfomation profileInfo = device.ObscProfileInfo[id];
                profile.CopyFunctionParam(profileTmp);
                profile.LinkPath = profileTmp.LinkPath;
                profile.IsLink = profileTmp.IsLink;
                profile.Name = strName;
                profile.SetToolTip();
                profile.SetIcon(Global.theme.Mode);
                // The backup entry is replaced with a clone of the updated profile, keeping
                // ObscProfileBackup in step with ObscProfiles.
                device.ObscProfileBackup[id] = device.Clone<ProfileBase>(profile);
                //设备信息
                profileInfo.Name = strName;
                //更新配置文件
                device.BackupHarddiskProfile(id, profile);
                //选中点击的配置文件
                if (id != device.sel_profile_id)
                {
                    device.sel_profile_id = id;
                }
                else
                {
                    // Assigning sel_profile_id selects a different profile. When the profile is
                    // already selected, ProfileSelectedChanged is called directly so the new
                    // settings are applied anyway. LinkGame and DeleteLink use the same pattern.
                    device.ProfileSelectedChanged(profileId, id, id);
                }
            }
        }

        /// <summary>
        /// 操作配置文件 - 导出
        /// </summary>
        /// <param name="device">设备</param>
        /// <param name="id">配置文件序号</param>
        private void ProfileOperationExport(DeviceBase device, int id)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "";
            // The file name defaults to the profile's name. What is written is the result of
            // profile.Standardization(), not the live object.
            ProfileBase profile = device.ObscProfiles[id];
            saveFileDialog.FileName = profile.Name;
            saveFileDialog.DefaultExt = string.Format(".{0}", ProfileBase.FILE_EXT);
            saveFileDialog.Filter = string.Format("Profile File|*.{0}", ProfileBase.FILE_EXT);
            saveFileDialog.InitialDirectory = Global.AppDirectory;
            bool? flag = saveFileDialog.ShowDialog();
            if (flag.GetValueOrDefault() == true)
            {
                // A localized message confirms the export only after the save call returns.
                XmlHelper.SaveObjectAsXml<ProfileBase>(profile.Standardization(), saveFileDialog.FileName);
                Global.MessageBoxCustom(string.Format("{0} \"{1}\" {2}", LangLibrary.Language.GetText(LangKey.scene), profile.Name, LangLibrary.Language.GetText(LangKey.exportDone)), "");
            }
        }

        /// <summary>
        /// 操作配置文件 - 拷贝
        /// </summary>
        /// <param name="device">设备</param>
        /// <param name="id">拷贝配置文件序号</param>
        private void ProfileOperationCopy(DeviceBase device, int id)
        {
            // Appends a duplicate of the profile at the end of the list. Its ID is the old count,
            // so ID equals its list position; its ProfileId is 0 and its name is the source name
            // plus a localized suffix.
            byte profileId = 0;
            int copySerialNumber = device.ObscProfiles.Count;
            string copyName = string.Format("{0} - {1}", device.ObscProfiles[id].Name
                , LangLibrary.Language.GetText(LangKey.copyProfile));
            // With 3 profiles, the copy gets ID 3 and becomes the fourth entry.
            ProfileBase profile = device.CreateProfile(copySerialNumber, profileId, copyName, false);
            profile.CopyFunctionParam(device.ObscProfiles[id]);
            profile.LinkPath = device.ObscProfiles[id].LinkPath;
            profile.IsLink = device.ObscProfiles[id].IsLink;
            //更改图片
            profile.SetToolTip();
            profile.SetIcon(Global.theme.Mode);
            //增加配置
            device.ObscProfiles.Add(profile);
            // A backup clone and an info entry are appended as well, so all three parallel
            // collections grow together and share index 3.
            device.ObscProfileBackup.Add(device.Clone<ProfileBase>(profile));
            device.ObscProfileInfo.Add(new ProfileInfomation(copySerialNumber, profileId, copyName));
            //备份配置文件
            device.BackupHarddiskProfile(copySerialNumber, profile);
            //选中新配置文件
            lvProfile.SelectedIndex = copySerialNumber;
        }

        /// <summary>
        /// 配置文件重命名
        /// </summary>
        /// <param name="device">设备</param>
        /// <param name="id">配置文件序号</param>
        private void ProfileOperationRename(DeviceBase device, int id)
        {
            // Opens the name dialog filled with the current name. Nothing changes if the dialog is
            // cancelled or the name is unchanged, and the comparison is case-sensitive.
            string strOldName = device.ObscProfiles[id].Name;
            NewMacroDlg macroDlg = new NewMacroDlg(strOldName, LangLibrary.Language.GetText(LangKey.inputMouseConfigName));
            macroDlg.ShowInTaskbar = false;
            macroDlg.Owner = _mainwindow;
            bool? dlgRlt = macroDlg.ShowDialog();
            // The name is written to both the live profile and its backup, so a later restore from
            // backup keeps the new name.
            if (dlgRlt.GetValueOrDefault() == true && macroDlg.Info != strOldName)
            {
                device.ObscProfiles[id].Name = macroDlg.Info;
                device.ObscProfileBackup[id].Name = macroDlg.Info;
                device.ObscProfiles[id].SetToolTip();

                // The info list is cloned, the entry whose ID matches the list index is renamed,
                // and a clone is assigned back. ObscProfileInfo ends up as a new collection
                // object, not the one edited in place.
                ObservableCollection<ProfileInfomation> tmp = device.Clone<ObservableCollection<ProfileInfomation>>(device.ObscProfileInfo);
                foreach (ProfileInfomation ele in tmp)
                {
                    if (ele.ID == id)
                    {
                        ele.Name = macroDlg.Info;
                    }
                }
                device.ObscProfileInfo = device.Clone<ObservableCollection<ProfileInfomation>>(tmp);
                //更新配置文件
                device.BackupHarddiskProfile(id, device.ObscProfiles[id]);
                // Unlike Import, nothing is reapplied when the renamed profile is already
                // selected.
                if (id != device.sel_profile_id)
                {
                    device.sel_profile_id = id;
                }
            }
        }

        /// <summary>
        /// 操作配置文件 - 关联游戏
        /// </summary>
        /// <param name="device">设备</param>
        /// <param name="id">配置文件序号</param>
        /// <param name="profileId">profile id</param>
        private void ProfileOperationLinkGame(DeviceBase device, int id, byte profileId)
        {
            // Links the profile to a program chosen in ProgrammSelectDlg, which is opened with the
            // current link path.
            ProfileBase profile = device.ObscProfiles[id];
            // A mask on the main window is shown for the whole time the dialog is open and hidden
            // again on every path below.
            _mainwindow.gdMaskDisable.Visibility = Visibility.Visible;
            ProgrammSelectDlg dlg = new ProgrammSelectDlg(profile.LinkPath);
            dlg.ShowInTaskbar = false;
            dlg.Owner = _mainwindow;
            bool? rlt = dlg.ShowDialog();
            if (rlt == true)
            {
                // The path is compared case-insensitively with the invariant culture, so
                // "C:\Game.EXE" and "c:\game.exe" count as the same program and nothing is saved.
                // Any path is accepted when no link exists yet.
                if (profile.LinkPath == null || profile.LinkPath.ToLower(CultureInfo.InvariantCulture).CompareTo(dlg.ProgrammPath.ToLower(CultureInfo.InvariantCulture)) != 0)
                {
                    profile.LinkPath = dlg.ProgrammPath;
                    profile.IsLink = true;
                    profile.SetIcon(Global.theme.Mode);
                    device.BackupHarddiskProfile(id, profile);
                    device.ObscProfileBackup[id] = device.Clone<ProfileBase>(profile);
                    if (id != device.sel_profile_id)
                    {
                        device.sel_profile_id = id;
                    }
                    else
                    {
                        device.ProfileSelectedChanged(profileId, id, id);
                    }
                }
            }
            _mainwindow.gdMaskDisable.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 操作配置文件 - 解除关联游戏
        /// </summary>
        /// <param name="device">设备</param>
        /// <param name="id">配置文件序号</param>
        /// <param name="profileId">profile id</param>
        private void ProfileOperationDeleteLink(DeviceBase device, int id, byte profileId)
        {
            // Clears the link to an empty path and saves. It runs even if no link existed, though
            // the menu only enables it for linked profiles.
            ProfileBase profile = device.ObscProfiles[id];
            profile.LinkPath = "";
            profile.IsLink = false;
            profile.SetIcon(Global.theme.Mode);
            device.BackupHarddiskProfile(id, profile);
            device.ObscProfileBackup[id] = device.Clone<ProfileBase>(profile);
            if (id != device.sel_profile_id)
            {
                device.sel_profile_id = id;
            }
            else
            {
                device.ProfileSelectedChanged(profileId, id, id);
            }
        }

        /// <summary>
        /// 操作配置文件 - 删除
        /// </summary>
        /// <param name="device">设备</param>
        /// <param name="id">配置文件序号</param>
        private void ProfileOperationDelete(DeviceBase device, ref int id)
        {
            // With no profiles, an error message is shown. With exactly one, nothing happens and
            // no message is shown, so the last profile can never be removed.
            int profileQuantity = device.ObscProfileInfo.Count;
            if (0 >= profileQuantity)
            {
                Global.MessageBoxCustom(LangLibrary.Language.GetText(LangKey.sceneErrorDelete), "");
            }
            else if (1 != profileQuantity)
            {
                // The selection is parked at 0 during removal, and the old index is restored or
                // shifted afterwards.
                int old_idx = device.sel_profile_id;
                //取消选择
                device.sel_profile_id = 0;
                //如果是板载配置文件，则删除
                if(device.ObscProfiles[id].IsOnBoard)
                    device.HidDevice.SetProfileDelete(device.ObscProfiles[id].ProfileId);
                //删除一个配置文件
                device.ObscProfiles.Remove(device.ObscProfiles[id]);
                // ObscProfiles already lost its element, but the backup and info collections are
                // still one longer. Index id therefore still names the matching entry in each, and
                // all three shrink together.
                device.ObscProfileBackup.Remove(device.ObscProfileBackup[id]);
                device.ObscProfileInfo.Remove(device.ObscProfileInfo[id]);
                //删除所有配置文件
                device.DeleteAllHarddiskProfile(device.profileDirectory);
                // Every stored profile file is deleted and then rewritten. IDs are renumbered
                // 0..n-1 in all three collections, so ID matches list position again for
                // LvOnboard_Drop and the per-index disk saves.
                int i = 0;
                //重新编号

                foreach (ProfileBase ele in device.ObscProfiles)
                {
                    ele.ID = i;
                    device.ObscProfileInfo[i].ID = i;
                    device.ObscProfileBackup[i].ID = i;
                    device.BackupHarddiskProfile(ele.ID, ele);
                    i++;
                }
                // A removal at or before the selected index shifts the selection down by one.
                // Example: selected 2, delete 1, and selection becomes 1. The ref id is then kept
                // in range; deleting the last of 3 leaves id 1, which Task_OperateProfile then
                // indexes.
                if (id <= old_idx && old_idx > 0)
                    device.sel_profile_id = old_idx - 1;
                else
                    device.sel_profile_id = old_idx;
                //选中下一个，没下一个选中最后一个
                if (id >= device.ObscProfiles.Count)
                    id = device.ObscProfiles.Count - 1;
            }
        }

        /// <summary>
        /// 操作配置文件 - 板载
        /// </summary>
        /// <param name="device">设备</param>
        /// <param name="id">拷贝板上配置文件序号</param>
        private void ProfileOperationOnboard(DeviceBase device, int id)
        {
            // Puts the profile on the device: it collects the ProfileIds of the onboard profiles
            // and passes them to Global.AutoAssignId. The result, cast to byte, is sent with
            // SetProfileCreat and stored on the profile.
            List<int> profileIds = new List<int>();
            foreach (ProfileBase ele in device.ObscProfiles)
            {
                if (ele.IsOnBoard)
                {
                    profileIds.Add(ele.ProfileId);
                }
            }
            byte newId = (byte)Global.AutoAssignId(profileIds);
            device.HidDevice.SetProfileCreat(newId);
            device.ObscProfiles[id].ProfileId = newId;
            device.ObscProfiles[id].IsOnBoard = true;
            // Reorders the list so onboard profiles come first and the rest follow, each group
            // keeping its order. Example: A(on), B, C with C onboarded becomes A, C, B, with index
            // 1 as the new selection.
            ObservableCollection<ProfileBase> tmpFuncs = new ObservableCollection<ProfileBase>();
            ObservableCollection<ProfileInfomation> tmpInfos = new ObservableCollection<ProfileInfomation>();
            int position = 0;
            int index = 0;
            foreach (ProfileBase ele in device.ObscProfiles)
            {
                if (ele.IsOnBoard)
                {
                    if (ele.ProfileId == newId)
                    {
                        index = position;
                    }
                    ProfileBase copy = device.Clone<ProfileBase>(ele);
                    copy.ID = position;
                    copy.LinkPath = ele.LinkPath;
                    copy.IsLink = ele.IsLink;
                    tmpFuncs.Add(copy);
                    tmpInfos.Add(new ProfileInfomation(position, copy.ProfileId, copy.Name));
                    position++;
                }
            }
            foreach (ProfileBase ele in device.ObscProfiles)
            {
                if (!ele.IsOnBoard)
                {
                    ProfileBase copy = device.Clone<ProfileBase>(ele);
                    copy.ID = position;
                    copy.LinkPath = ele.LinkPath;
                    copy.IsLink = ele.IsLink;
                    tmpFuncs.Add(copy);
                    tmpInfos.Add(new ProfileInfomation(position, copy.ProfileId, copy.Name));
                    position++;
                }
            }
            // Writes the reordered data back into the existing list objects by position instead of
            // replacing ObscProfiles, so the bound ListView keeps its items. Tooltips and icons
            // are refreshed.
            position = 0;
            foreach (ProfileBase ele in tmpFuncs)
            {
                device.ObscProfiles[position].Copy(ele);
                device.ObscProfiles[position].SetToolTip();
                device.ObscProfiles[position].SetIcon(Global.theme.Mode);
                position++;
            }
            // Runs after the reorder. It rewrites profile-switch buttons that pointed at the old
            // list index to point at the new device ProfileId.
            this.AnalysisKeyOnboard(id, newId);
            // The backup is rebuilt as a clone of the reordered list, and the info list is
            // replaced with the one built during the reorder.
            device.ObscProfileBackup = device.Clone<ObservableCollection<ProfileBase>>(device.ObscProfiles);
            device.ObscProfileInfo = tmpInfos;
            device.sel_profile_id = index;
            // Sensor and LED settings are checked against CurrentProfile after the selection moves
            // to the newly onboarded profile.
            device.CheckAndSetSensor(device.CurrentProfile);
            device.CheckAndSetLed(device.CurrentProfile);
        }

        /// <summary>
        /// Scans every button of every profile. A button whose FunctionId is KeyProfileSwitch and
        /// whose Data[1] equals id gets Data[1] set to 0 and Data[0] set to id_new.
        /// </summary>
        public void AnalysisKeyOnboard(int id, int id_new)
        {
            for (int i = 0; i < _currentDevice.ObscProfiles.Count; i++)
            {
                for (int j = 0; j < _currentDevice.ObscProfiles[i].ButtonsParam.Count; j++)
                {
                    // Data[1] is compared with the list index passed in, and Data[0] receives the
                    // device ProfileId. One byte is cleared while the other is filled.
                    if (_currentDevice.ObscProfiles[i].ButtonsParam[j].FunctionId == (byte)FunctionIndex.KeyProfileSwitch && id == _currentDevice.ObscProfiles[i].ButtonsParam[j].Data[1])
                    {
                        _currentDevice.ObscProfiles[i].ButtonsParam[j].Data[1] = 0;
                        _currentDevice.ObscProfiles[i].ButtonsParam[j].Data[0] = (byte)id_new;
                    }
                }
            }
        }
        /// <summary>
        /// 操作配置文件 - 取消板载
        /// </summary>
        /// <param name="device">设备</param>
        /// <param name="id">拷贝板上配置文件序号</param>
        private void ProfileOperationUnonboard(DeviceBase device, int id)
        {
            // Takes a profile off the device. Its ProfileId is read before any change, because the
            // delete command sent at the end needs it.
            byte oldId = device.ObscProfiles[id].ProfileId;
            device.ObscProfiles[id].IsOnBoard = false;
            device.ObscProfiles[id].SetToolTip();
            // IsOnBoard does not change ProfileId, so newId equals oldId here. It is used to find
            // the profile again in the off-board pass.
            int newId = device.ObscProfiles[id].ProfileId;
            ObservableCollection<ProfileBase> tmpFuncs = new ObservableCollection<ProfileBase>();
            ObservableCollection<ProfileInfomation> tmpInfos = new ObservableCollection<ProfileInfomation>();
            int position = 0;
            int index = 0;
            foreach (ProfileBase ele in device.ObscProfiles)
            {
                if (ele.IsOnBoard)
                {
                    ProfileBase copy = device.Clone<ProfileBase>(ele);
                    copy.ID = position;
                    copy.LinkPath = ele.LinkPath;
                    copy.IsLink = ele.IsLink;
                    tmpFuncs.Add(copy);
                    tmpInfos.Add(new ProfileInfomation(position, copy.ProfileId, copy.Name));
                    position++;
                }
            }
            // Onboard profiles are placed first, then off-board ones, as in
            // ProfileOperationOnboard. The unonboarded profile's new position becomes the
            // selection.
            index=0;
            foreach (ProfileBase ele in device.ObscProfiles)
            {
                if (!ele.IsOnBoard)
                {
                    // The match resets the original's ProfileId to 0 before it is cloned, so the
                    // rewritten entry carries 0. Any other off-board profile with the same
                    // ProfileId would also match.
                    if(ele.ProfileId==newId)
                    {
                        index=position;
                        ele.ProfileId=0x0;
                    }
                    ProfileBase copy = device.Clone<ProfileBase>(ele);
                    copy.ID = position;
                    copy.LinkPath = ele.LinkPath;
                    copy.IsLink = ele.IsLink;
                    tmpFuncs.Add(copy);
                    tmpInfos.Add(new ProfileInfomation(position, copy.ProfileId, copy.Name));
                    position++;
                }
            }
            position = 0;
            foreach (ProfileBase ele in tmpFuncs)
            {
                device.ObscProfiles[position].Copy(ele);
                device.ObscProfiles[position].SetToolTip();
                device.ObscProfiles[position].SetIcon(Global.theme.Mode);
                position++;
            }
            // As in ProfileOperationOnboard, the backup is re-cloned from the live list and the
            // info list replaced before the selection is set.
            device.ObscProfileBackup = device.Clone<ObservableCollection<ProfileBase>>(device.ObscProfiles);
            device.ObscProfileInfo = tmpInfos;
            device.sel_profile_id = index;
            // The device is told to delete the old id only after the list has been rebuilt.
            device.HidDevice.SetProfileDelete(oldId);
        }
        /// <summary>
        /// 任务处理
        /// </summary>
        /// <param name="obj"></param>
        private void Task_OperateProfile(object obj)
        {
            // Runs on the UI thread through BeginInvoke, since the operations open dialogs and
            // change bound collections. The DispatcherOperation's Completed event goes to a
            // handler with an empty body.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                int id = 0;
                Global.MutiParam param = obj as Global.MutiParam;
                if (param != null)
                {
                    ProfileOperation kind = (ProfileOperation)param.ID;
                    id = (int)param.Tag;
                    // The ProfileId is read before the operation because Onboard, Unonboard and
                    // Delete change it or the list order.
                    byte profileId = _currentDevice.ObscProfiles[id].ProfileId;
                    ListViewItem lvi = param.Obj as ListViewItem;
                    // A profile other than the selected one keeps the red highlight while its
                    // operation runs; the SetIcon call after the switch resets it.
                    if (_currentDevice.sel_profile_id != id)
                    {
                        ProfileBase profile = _currentDevice.ObscProfiles[id];
                        profile.HoverColorString = "#FF0000";
                        profile.BorderColorString = "#FF0000";
                    }
                    switch (kind)
                    {
                        case ProfileOperation.Import:
                            this.ProfileOperationImport(_currentDevice, id, profileId);
                            break;
                        case ProfileOperation.Export:
                            this.ProfileOperationExport(_currentDevice, id);
                            break;
                        case ProfileOperation.Copy:
                            this.ProfileOperationCopy(_currentDevice, id);
                            break;
                        case ProfileOperation.Rename:
                            this.ProfileOperationRename(_currentDevice, id);
                            break;
                        case ProfileOperation.LinkGame:
                            this.ProfileOperationLinkGame(_currentDevice, id, profileId);
                            break;
                        case ProfileOperation.DeleteLink:
                            this.ProfileOperationDeleteLink(_currentDevice, id, profileId);
                            break;
                        case ProfileOperation.Delete:
                            // Delete passes id by reference so it can clamp the index. Without
                            // that, the SetIcon call below could index past the end of the shrunk
                            // list.
                            this.ProfileOperationDelete(_currentDevice, ref id);
                            break;
                        case ProfileOperation.Onboard:
                            this.ProfileOperationOnboard(_currentDevice, id);
                            break;
                        case ProfileOperation.UnOnboard:
                            this.ProfileOperationUnonboard(_currentDevice, id);
                            break;
                        default:
                            break;
                    }
                    // Always true for menu clicks, because the menu's context parameter is the
                    // ListViewItem. The entry at index id gets a fresh icon, which after a reorder
                    // may be a different profile.
                    if (lvi != null)
                    {
                        _currentDevice.ObscProfiles[id].SetIcon(Global.theme.Mode);
                    }
                }
            })).Completed += this.Task_OperateProfile_Completed;
        }

        /// <summary>
        /// Receives the Completed event of the dispatcher operation posted in Task_OperateProfile;
        /// the body is empty.
        /// </summary>
        public void Task_OperateProfile_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCustomAdd_Click(object sender, RoutedEventArgs e)
        {
            // Appends a new default profile named with the localized scene word and the current
            // count, for example "Scene 3" when 3 profiles exist. ID equals its position and
            // ProfileId is 0.
            byte profileId = 0;
            int copySerialNumber = _currentDevice.ObscProfiles.Count;
            string copyName = string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.scene), copySerialNumber);
            ProfileBase profile = _currentDevice.CreateProfile(copySerialNumber, profileId, copyName, false);
            // Unlike the menu copy, a new profile gets region LED parameters from the device
            // before the three collections are extended in step and the profile is saved.
            _currentDevice.AddRegionLedParams(profile);
            profile.SetToolTip();
            profile.SetIcon(Global.theme.Mode);
            _currentDevice.ObscProfiles.Add(profile);
            _currentDevice.ObscProfileBackup.Add(_currentDevice.Clone<ProfileBase>(profile));
            _currentDevice.ObscProfileInfo.Add(new ProfileInfomation(copySerialNumber, profileId, copyName));
            //备份配置文件
            _currentDevice.BackupHarddiskProfile(copySerialNumber, profile);
            //选中新配置文件
            lvProfile.SelectedIndex = copySerialNumber;
        }

        /// <summary>
        /// 配置文件更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LvOnboard_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any selection change clears the device's Fn-pressed flag and enables dropping once
            // an item is selected.
            _currentDevice.IsFnButtonPressed = false;
            ListView lvOnboard = sender as ListView;
            if (lvOnboard.SelectedIndex >= 0)
            {
                lvOnboard.AllowDrop = true;
            }
        }

        /// <summary>
        /// Called when the device announces a profile switch. It shows a modal wait window until
        /// the device reports that the switch is finished.
        /// </summary>
        public void SwitchProfileChanged()
        {
            //弹出消息框
            WndWait dlg = new WndWait(_mainwindow, LangLibrary.Language.GetText(LangKey.waitting), true);
            // The thread spins until IsSwitchProfileFinished becomes true, then closes the window
            // through the window's own dispatcher, since it cannot touch the window directly.
            Thread tick = new Thread(delegate ()
            {
                //判断是否读取完毕
                while (!_currentDevice.IsSwitchProfileFinished) ;
                dlg.Dispatcher.Invoke(new System.Action(() =>
                {
                    dlg.CloseWindow();
                }));
            });
            // A background thread does not keep the process alive if the app exits while it is
            // still waiting.
            tick.IsBackground = true;
            tick.SetApartmentState(ApartmentState.STA);
            tick.Start();
            // ShowDialog blocks this handler until the worker closes the window.
            dlg.ShowDialog();
        }
        /// <summary>
        /// Lets other parts of the program give keyboard focus back to the profile list.
        /// </summary>
        public void SetListViewFocus()
        {
            lvProfile.Focus();
        }
        #region 拖动
        private void LvOnboard_DragOver(object sender, DragEventArgs e)
        {
            // The index is read but not used; DragEnter has an empty body as well.
            int tarIndex = _dragDefault.IndexUnderDragCursor;
        }

        private void LvOnboard_DragEnter(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// 移动配置文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LvOnboard_Drop(object sender, DragEventArgs e)
        {
            // The source is the selected profile's ID, used as an index into ObscProfiles. This
            // relies on ID equalling list position, which the add, copy, delete and onboard paths
            // keep. Nothing happens without a selection, without a target, or when dropping onto
            // itself.
            int srcIndex = (sender as ListView).SelectedItem == null ? -1 : ((sender as ListView).SelectedItem as ProfileBase).ID;
            int tarIndex = _dragDefault.IndexUnderDragCursor;
            if (srcIndex == -1 || tarIndex == -1 || srcIndex == tarIndex)
                return;
            int dropTime;
            // A drop within 300 ms of the left press is ignored. A press at t=0 and release at 250
            // ms counts as a click, while a release at 400 ms asks for confirmation.
            TimerEx.GetTimeCost(_keyDownTime,out dropTime,false);
            if(dropTime<300)
            {
                return;
            }
            // The user must confirm that the target will be replaced by the source; cancelling
            // leaves both unchanged.
            bool? rlt = new MsgBoxDlg(string.Format("{0}\"{1}\" {2}\"{3}\"", LangLibrary.Language.GetText(LangKey.scene)
                , _currentDevice.ObscProfiles[srcIndex].Name, LangLibrary.Language.GetText(LangKey.profileReplaceCheck)
                , _currentDevice.ObscProfiles[tarIndex].Name), "", 1)
            {
                ShowInTaskbar = false,
                Owner = _mainwindow
            }.ShowDialog();
            if (rlt.GetValueOrDefault() == true)
            {
                // Only function parameters and link data move to the target. The target keeps its
                // name, ID and ProfileId, and the source stays unchanged.
                ProfileBase copyFunction = _currentDevice.ObscProfiles[srcIndex];
                ProfileBase replaceFunction = _currentDevice.ObscProfiles[tarIndex];
                replaceFunction.CopyFunctionParam(copyFunction);
                replaceFunction.LinkPath = copyFunction.LinkPath;
                replaceFunction.IsLink = copyFunction.IsLink;
                _currentDevice.ObscProfileBackup[tarIndex] = _currentDevice.Clone<ProfileBase>(replaceFunction);
                _currentDevice.BackupHarddiskProfile(tarIndex, replaceFunction);
                // The backup and disk copy are updated first, and then the target is selected.
                lvProfile.SelectedIndex = tarIndex;
            }
        }
        #endregion

        private void lvOnboard_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key press and release in the list is marked handled, so keys never change the
            // list's selection or scroll it.
            e.Handled = true;
        }

        private void lvOnboard_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }
    }
}
