/*
 * Abstract WPF page base that keeps the main window and current device passed to InitParam, and
 * static delegate slots for key button click and mouse enter/leave; subclasses fill in button info
 * from a device.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelteTor;

namespace CaldeLor.Pages;

public abstract class PageHyProduct : Page
{
    public delegate void ButtonClickEvent(object sender, RoutedEventArgs e);

    public delegate void ButtonMouseEnterLeaveEvent(object sender, MouseEventArgs e);

    /// <summary>
    /// Static, so every page shares these three delegates; plain assignment replaces any earlier
    /// handler.
    /// </summary>
    public static ButtonClickEvent keyButtonClick;

    public static ButtonMouseEnterLeaveEvent ButtonMouseEnter;

    public static ButtonMouseEnterLeaveEvent ButtonMouseLeave;

    protected DeviceBase _currentDevice;

    protected MainWindow _mainWindow;

    public List<byte> CheckedKeys;

    /// <summary>
    /// 初始化按键信息
    /// </summary>
    public abstract void InitButtonInfo<T>(T device);

    /// <summary>
    /// Until this runs, _mainWindow and _currentDevice stay null.
    /// </summary>
    protected void InitParam(MainWindow mainWindow, DeviceBase device)
    {
        _mainWindow   = mainWindow;
        _currentDevice = device;
    }
}
