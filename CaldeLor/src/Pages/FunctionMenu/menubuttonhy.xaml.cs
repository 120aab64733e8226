/*
 * Lists mouse functions and, when a click on a row is released, assigns that function to the
 * device's current key. ReLoad copies the current key into buttonParamBackup, and also into
 * lastTurboParam when the key holds a turbo function, then selects the matching row.
 * LanguageChanged rebuilds the localized rows on load and whenever the language changes. A click
 * builds a new parameter from the backup, fills its data bytes, function id, name and custom flag
 * for the chosen row, and passes it to the device. SetFunctionSelectedIndex maps a parameter back
 * to a row and also writes the shared selectedId field, so every call changes which row the list
 * selects next.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BelteTor;
using LangLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
  /// <summary>
  /// Interaction logic for MenuButtonHy.xaml
  /// </summary>
  public partial class MenuButtonHy : MenuBase
  {
    bool isWheel = false;
    const int maxTurbo = 100;

    /// <summary>
    /// The assignment functions this menu sets, with the ids MenuButtonV1 sends for them.
    /// </summary>
    static class FUNCTION_ID
    {
      /// <summary>
      /// Mouse and KeyboardMouse share the value 1, so a test against either one matches both.
      /// </summary>
      public const byte Mouse = 1, KeyboardMouse = 1, Turbo = 3, UpDownScroll = 4, TurboScroll = 5,
        CursorMove = 31, TurboCursorMove = 32, LeftRightScroll = 34;
    }

    /// <summary>
    /// Each value equals a row index in lvFunctionDetail. LanguageChanged adds its rows in this
    /// order, and the click handler casts SelectedIndex straight to this enum, so the order must
    /// stay the same in both places.
    /// </summary>
    enum BUTTON_ITEM
    {
      leftButton,
      rightButton,
      middleButton,
      forwardButton,
      backwardButton,
      scrollUp,
      scrollDown,
      scrollLeft,
      scrollRight,
      cursorUp,
      cursorDown,
      cursorLeft,
      cursorRight
    }

    List<MenuItemDataEx> _listDetail = new List<MenuItemDataEx>();
    /// <summary>
    /// The setter raises a change notification so bindings to the list refresh when LanguageChanged
    /// replaces it.
    /// </summary>
    public List<MenuItemDataEx> listDetail
    {
      get => _listDetail;
      set
      {
        _listDetail = value;
        NotifyPropertyChanged("listDetail");
      }
    }

    /// <summary>
    /// Holds the last turbo assignment that ReLoad saw. Its row and key id decide whether a new
    /// pick keeps turbo, and its turbo bytes are copied into that pick.
    /// </summary>
    protected KeyButtonParamBase lastTurboParam = new ButtonParam(Global.CurrDevice);
    /// <summary>
    /// A value of -1 means no row. SetFunctionSelectedIndex overwrites this field on every call.
    /// </summary>
    private int selectedId = -1;

    public MenuButtonHy(MainWindow mainWindow, DeviceBase device) : base()
    {
      InitializeComponent();

      InitParam(mainWindow, device);
      InitPage();

      // Subscriptions are added in Loaded and removed in Unloaded, so loading the page again does
      // not attach the handlers twice.
      Loaded += MenuButton_Loaded;
      Unloaded += MenuButton_Unloaded;
    }

    private void MenuButton_Loaded(object sender, RoutedEventArgs e)
    {
      // The rows are built before the handlers are attached, so the first selection is set before
      // any event can arrive.
      LanguageChanged();

      lvFunctionDetail.SelectionChanged += LvFunctionDetail_SelectionChanged;
      Global.LanguageChanged += LanguageChanged;
      // This event is shared with other list views, so the handler must filter on the sender.
      ControlEventSetter.lvMouseButtonEvent += LvMouseLeftButtonDownEvent;
    }
    private void MenuButton_Unloaded(object sender, RoutedEventArgs e)
    {
      lvFunctionDetail.SelectionChanged -= LvFunctionDetail_SelectionChanged;
      Global.LanguageChanged -= LanguageChanged;
      ControlEventSetter.lvMouseButtonEvent -= LvMouseLeftButtonDownEvent;
    }

    public void LvMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
    {
      ListView listView = sender as ListView;

      if (listView == null || listView != lvFunctionDetail) return;
      // Only the release of the click is acted on; the press is ignored.
      if (e.ButtonState == MouseButtonState.Pressed) return;

      int i = listView.SelectedIndex;
      if (0 > i) return;

      // Finds the row of the key's current function. Clicking that same row again changes nothing.
      selectedId = SetFunctionSelectedIndex(buttonParamBackup);
      if (i == selectedId) return;

      // Starting from the backup keeps the key's own fields, such as KeyId. Only Data, Name,
      // FunctionId and IsCustom are rewritten below.
      var lastParam = new KeyButtonParamBase(_currentDevice);
      lastParam.Copy(buttonParamBackup);

      var param = new KeyButtonParamBase(_currentDevice);
      param.Copy(_currentDevice.CurrentButton);

      // Turbo carries over only when the clicked row is the turbo assignment's row on the same
      // key. For example, if lastTurboParam is a turbo left button on the key being edited,
      // clicking row 0 keeps turbo, while clicking row 1 drops it. This call also moves selectedId
      // to the turbo row.
      bool isTurbo = i == SetFunctionSelectedIndex(lastTurboParam) && param.KeyId == lastTurboParam.KeyId;

      // A fresh zeroed buffer means any byte a case does not set stays 0, including the turbo
      // bytes when isTurbo is false.
      lastParam.Data = new byte[5];

      switch ((BUTTON_ITEM)i)
      {
        case BUTTON_ITEM.leftButton:
        case BUTTON_ITEM.rightButton:
        case BUTTON_ITEM.middleButton:
          // Rows 0 to 2 map to button codes 1 to 3. For example, the right button row (i = 1)
          // writes 2, and it is marked custom unless the key's own id is 2 and turbo is off.
          lastParam.Data[0] = (byte)(i + 1);
          if(isTurbo)
          {
            lastParam.Data[1] = lastTurboParam.Data[1];
            lastParam.Data[2] = lastTurboParam.Data[2];
          }
          lastParam.IsCustom = lastParam.KeyId != (i + 1) || isTurbo;
          lastParam.Name = string.Format("{0}", MouseBase.GetMouseButtonString(i + 1));
          lastParam.FunctionId = (isTurbo  ? FUNCTION_ID.Turbo : FUNCTION_ID.KeyboardMouse);
          break;

        case BUTTON_ITEM.forwardButton:
          // Forward writes code 5 and backward writes code 4. IsCustom is false only when the key
          // itself carries that code and turbo is off.
          lastParam.Data[0] = 5;
          if(isTurbo)
          {
            lastParam.Data[1] = lastTurboParam.Data[1];
            lastParam.Data[2] = lastTurboParam.Data[2];
          }
          lastParam.IsCustom = lastParam.KeyId != 5 || isTurbo;
          lastParam.Name = string.Format("{0}", MouseBase.GetMouseButtonString(5));
          lastParam.FunctionId = (isTurbo  ? FUNCTION_ID.Turbo : FUNCTION_ID.KeyboardMouse);
          break;

        case BUTTON_ITEM.backwardButton:
          lastParam.Data[0] = 4;
          if(isTurbo)
          {
            lastParam.Data[1] = lastTurboParam.Data[1];
            lastParam.Data[2] = lastTurboParam.Data[2];
          }
          lastParam.IsCustom = lastParam.KeyId != 4 || isTurbo;
          lastParam.Name = string.Format("{0}", MouseBase.GetMouseButtonString(4));
          lastParam.FunctionId = (isTurbo  ? FUNCTION_ID.Turbo : FUNCTION_ID.KeyboardMouse);
          break;

        case BUTTON_ITEM.scrollUp:
          // Scroll up writes 1 and scroll down writes 255 in the direction byte. They count as
          // non-custom only on keys 10 and 11 respectively, without turbo.
          lastParam.Data[0] = 1;
          if(isTurbo)
          {
            lastParam.Data[1] = lastTurboParam.Data[1];
            lastParam.Data[2] = lastTurboParam.Data[2];
          }
          lastParam.IsCustom = lastParam.KeyId != 10 || isTurbo;
          lastParam.Name = string.Format("{0}", MouseBase.GetMouseButtonString(10));
          lastParam.FunctionId = (isTurbo ? FUNCTION_ID.TurboScroll : FUNCTION_ID.UpDownScroll);
          break;

        case BUTTON_ITEM.scrollDown:
          lastParam.Data[0] = 255;
          if(isTurbo)
          {
            lastParam.Data[1] = lastTurboParam.Data[1];
            lastParam.Data[2] = lastTurboParam.Data[2];
          }
          lastParam.IsCustom = lastParam.KeyId != 11 || isTurbo;
          lastParam.Name = string.Format("{0}", MouseBase.GetMouseButtonString(11));
          lastParam.FunctionId = (isTurbo ? FUNCTION_ID.TurboScroll : FUNCTION_ID.UpDownScroll);
          break;

        case BUTTON_ITEM.scrollLeft:
          // Horizontal scroll uses the same 255/1 direction byte as vertical scroll but a
          // different function id, and it is always custom.
          lastParam.Data[0] = 255;
          if(isTurbo)
          {
            lastParam.Data[1] = lastTurboParam.Data[1];
            lastParam.Data[2] = lastTurboParam.Data[2];
          }
          lastParam.IsCustom = true;
          lastParam.Name = string.Format("{0}", MouseBase.GetMouseButtonString(12));
          lastParam.FunctionId = (isTurbo ? FUNCTION_ID.TurboScroll : FUNCTION_ID.LeftRightScroll);
          break;

        case BUTTON_ITEM.scrollRight:
          lastParam.Data[0] = 1;
          if(isTurbo)
          {
            lastParam.Data[1] = lastTurboParam.Data[1];
            lastParam.Data[2] = lastTurboParam.Data[2];
          }
          lastParam.IsCustom = true;
          lastParam.Name = string.Format("{0}", MouseBase.GetMouseButtonString(13));
          lastParam.FunctionId = (isTurbo ? FUNCTION_ID.TurboScroll : FUNCTION_ID.LeftRightScroll);
          break;

        case BUTTON_ITEM.cursorUp:
          // ByteFromShort writes x into bytes 0 and 1 and y into bytes 2 and 3, which is the
          // layout SetFunctionSelectedIndex decodes. A negative y means up, and byte 4 carries the
          // turbo value.
          Global.ByteFromShort((short)(0), (short)(-1 * Global.CURSOR_UNIT), ref lastParam.Data);
          if(isTurbo)
          {
            lastParam.Data[4] = lastTurboParam.Data[4];
          }
          lastParam.IsCustom = true;
          lastParam.Name = LangLibrary.Language.GetText(LangKey.MenuMouseMoveUp);
          lastParam.FunctionId = (isTurbo ? FUNCTION_ID.TurboCursorMove : FUNCTION_ID.CursorMove);
          break;

        case BUTTON_ITEM.cursorDown:
          Global.ByteFromShort((short)(0), (short)(Global.CURSOR_UNIT), ref lastParam.Data);
          if(isTurbo)
          {
            lastParam.Data[4] = lastTurboParam.Data[4];
          }
          lastParam.IsCustom = true;
          lastParam.Name = LangLibrary.Language.GetText(LangKey.MenuMouseMoveDown);
          lastParam.FunctionId = (isTurbo ? FUNCTION_ID.TurboCursorMove : FUNCTION_ID.CursorMove);
          break;

        case BUTTON_ITEM.cursorLeft:
          Global.ByteFromShort((short)(-1 * Global.CURSOR_UNIT), (short)(0), ref lastParam.Data);
          if(isTurbo)
          {
            lastParam.Data[4] = lastTurboParam.Data[4];
          }
          lastParam.IsCustom = true;
          lastParam.Name = LangLibrary.Language.GetText(LangKey.MenuMouseMoveLeft);
          lastParam.FunctionId = (isTurbo ? FUNCTION_ID.TurboCursorMove : FUNCTION_ID.CursorMove);
          break;

        case BUTTON_ITEM.cursorRight:
          Global.ByteFromShort((short)(Global.CURSOR_UNIT), (short)(0), ref lastParam.Data);
          if(isTurbo)
          {
            lastParam.Data[4] = lastTurboParam.Data[4];
          }
          lastParam.IsCustom = true;
          lastParam.Name = LangLibrary.Language.GetText(LangKey.MenuMouseMoveRight);
          lastParam.FunctionId = (isTurbo ? FUNCTION_ID.TurboCursorMove : FUNCTION_ID.CursorMove);
          break;
      }

      // On a keyboard, any mouse function counts as custom.
      if (_currentDevice.DevType == DeviceType.KEYBOARD)
        lastParam.IsCustom = true;

      // Only a successful call passes the old and new parameters to KeyButtonFunctionChanged and
      // refreshes the backup from the device. On failure the backup keeps the previous function.
      if (_currentDevice.SetKeyButtonFunction(lastParam, true))
      {
        KeyButtonFunctionChanged(lastParam, buttonParamBackup);
        buttonParamBackup.Copy(_currentDevice.CurrentButton);
      }
      // The isTurbo lookup above left selectedId on the turbo function's row; it follows the
      // key's function again, so a rebuilt list selects the right row.
      selectedId = SetFunctionSelectedIndex(buttonParamBackup);
    }

    /// <summary>
    /// Called on load and on every language change, this replaces the rows with newly localized
    /// text. It then restores the selection from selectedId instead of from the device.
    /// </summary>
    private void LanguageChanged()
    {
      List<MenuItemDataEx> list = new List<MenuItemDataEx>();
      // Nine rows are added here, matching the first nine BUTTON_ITEM values. The cursor values 9
      // to 12 have no row.
      list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MouseParamLeftButton), (int)BUTTON_ITEM.leftButton, false, true, false)); // 마우스 왼쪽 버튼
      list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MouseParamRightButton), (int)BUTTON_ITEM.rightButton, false, true, false)); // 마우스 오른쪽 버튼
      list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MouseParamMiddleButton), (int)BUTTON_ITEM.middleButton, false, true, false)); // 마우스 중간 버튼
      list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MouseParamForwardButton), (int)BUTTON_ITEM.forwardButton, false, true, false)); // 마우스 앞 버튼
      list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MouseParamBackwardButton), (int)BUTTON_ITEM.backwardButton, false, true, false)); // 마우스 뒤 버튼
      list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MenuMouseScrollUp), (int)BUTTON_ITEM.scrollUp, false, true, false)); // 마우스 스크롤 위
      list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MenuMouseScrollDown), (int)BUTTON_ITEM.scrollDown, false, true, false)); // 마우스 스크롤 아래
      list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MenuMouseScrollLeft), (int)BUTTON_ITEM.scrollLeft, false, true, false)); // 마우스 스크롤 왼쪽
      list.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.MenuMouseScrollRight), (int)BUTTON_ITEM.scrollRight, false, true, false)); // 마우스 스크롤 오른쪽
      listDetail = list;
      lvFunctionDetail.ItemsSource = listDetail;

      lvFunctionDetail.SelectedIndex = selectedId;
      // The bounds check skips scrolling when selectedId is -1 or points past the nine rows, as it
      // does for a cursor function.
      if (selectedId > -1 && selectedId < listDetail.Count)
        lvFunctionDetail.ScrollIntoView(listDetail[selectedId]);
    }

    private void InitPage()
    {
    }

    private void LvFunctionDetail_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }

    /// <summary>
    /// Resets the field selectedId to -1 and then matches the parameter's function id and data
    /// bytes to a row. It returns -1 when nothing matches. Button and turbo functions are matched
    /// by their button code in Data[0].
    /// </summary>
    public int SetFunctionSelectedIndex(KeyButtonParamBase param)
    {
      selectedId = -1;
      if (param.FunctionId == FUNCTION_ID.Mouse || param.FunctionId == FUNCTION_ID.Turbo)
      {
        switch ((ButtonIndex)param.Data[0])
        {
          case ButtonIndex.LEFT_BUTTON: selectedId = (int)BUTTON_ITEM.leftButton; break;
          case ButtonIndex.RIGHT_BUTTON: selectedId = (int)BUTTON_ITEM.rightButton; break;
          case ButtonIndex.MIDDLE_BUTTON: selectedId = (int)BUTTON_ITEM.middleButton; break;
          case ButtonIndex.FORWARD_BUTTON: selectedId = (int)BUTTON_ITEM.forwardButton; break;
          case ButtonIndex.BACKWARD_BUTTON: selectedId = (int)BUTTON_ITEM.backwardButton; break;
          case ButtonIndex.SCROLL_UP: selectedId = (int)BUTTON_ITEM.scrollUp; break;
          case ButtonIndex.SCROLL_DOWN: selectedId = (int)BUTTON_ITEM.scrollDown; break;
          case ButtonIndex.SCROLL_LEFT: selectedId = (int)BUTTON_ITEM.scrollLeft; break;
          case ButtonIndex.SCROLL_RIGHT: selectedId = (int)BUTTON_ITEM.scrollRight; break;
        }
      }
      else if (param.FunctionId == FUNCTION_ID.UpDownScroll || param.FunctionId == FUNCTION_ID.TurboScroll)
      {
        // In the direction byte, 1 means up and 255 means down.
        if (param.Data[0] == 1) selectedId = (int)BUTTON_ITEM.scrollUp;
        else if (param.Data[0] == 255) selectedId = (int)BUTTON_ITEM.scrollDown;
      }
      else if (param.FunctionId == FUNCTION_ID.LeftRightScroll || param.FunctionId == FUNCTION_ID.TurboScroll)
      {
        // For horizontal scroll, 255 selects left and 1 selects right.
        if (param.Data[0] == 255) selectedId = (int)BUTTON_ITEM.scrollLeft;
        else if (param.Data[0] == 1) selectedId = (int)BUTTON_ITEM.scrollRight;
      }
      else if (param.FunctionId == FUNCTION_ID.CursorMove || param.FunctionId == FUNCTION_ID.TurboCursorMove)
      {
        // Only a move along a single axis matches a row. For example, x = 0 with y = -5 gives
        // cursorUp, while a diagonal move or a zero move stays at -1.
        int x = Global.ByteToShort(param.Data[0], param.Data[1]);
        int y = Global.ByteToShort(param.Data[2], param.Data[3]);
        if (x == 0 && y < 0) selectedId = (int)BUTTON_ITEM.cursorUp;
        else if (x == 0 && y > 0) selectedId = (int)BUTTON_ITEM.cursorDown;
        else if (x < 0 && y == 0) selectedId = (int)BUTTON_ITEM.cursorLeft;
        else if (x > 0 && y == 0) selectedId = (int)BUTTON_ITEM.cursorRight;
      }
      
      return selectedId;
    }

    /// <summary>
    /// Does nothing when the device has no current key. Otherwise it copies that key so later
    /// clicks can compare against it and report it as the old value.
    /// </summary>
    public override void ReLoad()
    {
      if (_currentDevice.CurrentButton != null)
      {
        buttonParamBackup = new KeyButtonParamBase(_currentDevice);
        buttonParamBackup.Copy(_currentDevice.CurrentButton);

        // Only Turbo and TurboScroll update lastTurboParam. Any other function leaves the previous
        // turbo assignment in place.
        if (buttonParamBackup.FunctionId == FUNCTION_ID.Turbo || buttonParamBackup.FunctionId == FUNCTION_ID.TurboScroll)
        {
          lastTurboParam = new KeyButtonParamBase(_currentDevice);
          lastTurboParam.Copy(buttonParamBackup);
        }
        selectedId = SetFunctionSelectedIndex(buttonParamBackup);

        if (_currentDevice.DevType == DeviceType.MOUSE)
        {
          // Set only for mouse devices: true when the current key is one of the four wheel
          // directions.
          isWheel = (_currentDevice.CurrentButton.KeyId == (byte)ButtonIndex.SCROLL_UP 
            || _currentDevice.CurrentButton.KeyId == (byte)ButtonIndex.SCROLL_DOWN 
            || _currentDevice.CurrentButton.KeyId == (byte)ButtonIndex.SCROLL_LEFT 
            || _currentDevice.CurrentButton.KeyId == (byte)ButtonIndex.SCROLL_RIGHT);
        }
        // Setting -1 here clears the list selection.
        lvFunctionDetail.SelectedIndex = selectedId; 
      }
    }
  }
}
