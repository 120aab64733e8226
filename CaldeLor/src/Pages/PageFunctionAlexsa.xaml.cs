/*
 * Assigns functions to the keys of an Alexsa keyboard. A key can be chosen in the list or by
 * clicking the keyboard picture; both set fm.CurrentButton, highlight the key and show the detail
 * menu of the function chosen in the second list. Keyboard and Macro open their menus. Disable
 * writes an empty function straight to the device. A change accepted by the device is copied into
 * the current button and redrawn on the picture. Handlers for the static events and the list
 * selections are attached on Loaded and removed on Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CaldeLor.Pages.FunctionMenu;
using CaldeLor.Pages.Keyboard;
using BelteTor;
using LangLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Key functions of the Alexsa keyboards: the keys (list and picture), the functions Keyboard,
    /// Macro and Disable, the detail menu of the chosen function and the profiles.
    /// </summary>
    public partial class PageFunctionAlexsa : PageFunction
    {
        /// <summary>
        /// The order must match the function list built in LanguageChanged, because ShowMenu casts
        /// its SelectedIndex to this enum.
        /// </summary>
        private enum FunctionItem { Keyboard, Macro, Disable }

        private PageProduct pageProduct;
        private MenuKeyboard _kbdMenu;
        private MenuMacroAlexsa _macroMenu;

        public PageFunctionAlexsa(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            // The picture page is created first because MenuKeyboard takes it as an argument.
            pageProduct = new PageKeyboard(fm);
            frameProduct.Navigate(pageProduct);
            _kbdMenu = new MenuKeyboard(mainWindow, fm, pageProduct);
            _macroMenu = new MenuMacroAlexsa(mainWindow, fm);
            framProfile.Navigate(new PageProfileConfig(mainWindow, fm));
            lvDistribution.ItemsSource = fm.ObscKeyButtons;
            Loaded += PageFunction_Loaded;
            Unloaded += PageFunction_Unloaded;
        }

        private void PageFunction_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            pageProduct.InitButtonInfo<DeviceBase>(fm);
            // Static events outlive the page, which is why Unloaded removes each handler added
            // here.
            PageProduct.keyButtonClick += KeyButton_Click;
            MenuBase.KeyButtonFunctionChanged += KeyButtonFunctionChanged;
            lvDistribution.SelectionChanged += LvDistribution_SelectionChanged;
            lvBtnFunction.SelectionChanged += LvBtnFunction_SelectionChanged;
            Global.LanguageChanged += LanguageChanged;
        }

        private void PageFunction_Unloaded(object sender, RoutedEventArgs e)
        {
            PageProduct.keyButtonClick -= KeyButton_Click;
            MenuBase.KeyButtonFunctionChanged -= KeyButtonFunctionChanged;
            lvDistribution.SelectionChanged -= LvDistribution_SelectionChanged;
            lvBtnFunction.SelectionChanged -= LvBtnFunction_SelectionChanged;
            Global.LanguageChanged -= LanguageChanged;
        }

        public override void LanguageChanged()
        {
            // Item order is Keyboard, Macro, Disable, matching FunctionItem.
            lvBtnFunction.ItemsSource = new List<string>
            {
                LangLibrary.Language.GetText(LangKey.Keyboard),
                LangLibrary.Language.GetText(LangKey.Macro),
                LangLibrary.Language.GetText(LangKey.Disable),
            };
        }

        protected override void ThemeChanged()
        {
        }

        // The picture's check box carries the key id in Tag.
        private void KeyButton_Click(object sender, RoutedEventArgs e)
        {
            int keyId = Convert.ToInt32((sender as CheckBox).Tag);
            // The first button with the clicked key id selects its row; a key id missing from
            // ObscKeyButtons leaves the selection as it was.
            for (int i = 0; i < fm.ObscKeyButtons.Count; i++)
            {
                if (fm.ObscKeyButtons[i].KeyId == keyId)
                {
                    lvDistribution.SelectedIndex = i;
                    break;
                }
            }
        }

        private void LvDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = lvDistribution.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            // The list shows fm.ObscKeyButtons, so the row index is also the button's index there.
            fm.CurrentButton = fm.ObscKeyButtons[index];
            pageProduct.SetKeyButtonState(fm.CurrentButton.KeyId);
            ShowMenu();
        }

        private void LvBtnFunction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowMenu();
        }

        private void ShowMenu()
        {
            if (fm.CurrentButton == null || lvBtnFunction.SelectedIndex < 0)
            {
                return;
            }
            // Disable sets no menu, so the frame shows an empty MenuBase after the write.
            MenuBase menu = null;
            switch ((FunctionItem)lvBtnFunction.SelectedIndex)
            {
                case FunctionItem.Keyboard:
                    menu = _kbdMenu;
                    break;
                case FunctionItem.Macro:
                    menu = _macroMenu;
                    break;
                case FunctionItem.Disable:
                    SetButtonDisable();
                    break;
            }
            frameDetailMenu.Navigate(menu ?? new MenuBase());
            // The chosen menu reloads after it has been navigated to.
            menu?.ReLoad();
        }

        // Function 0 with zero data: no function.
        private void SetButtonDisable()
        {
            KeyButtonParamBase param = new KeyButtonParamBase(fm);
            // old keeps the button as it was before the change, for KeyButtonFunctionChanged.
            KeyButtonParamBase old = new KeyButtonParamBase(fm);
            old.Copy(fm.CurrentButton);
            param.Copy(fm.CurrentButton);
            param.FunctionId = 0;
            param.Data = new byte[5];
            param.IsCustom = true;
            param.Name = LangLibrary.Language.GetText(LangKey.Disable);
            // The device is only written when the disabled setting differs from the current one.
            // The page updates only when SetKeyButtonFunction returns true.
            if (!param.Compare(fm.CurrentButton) && fm.SetKeyButtonFunction(param))
            {
                KeyButtonFunctionChanged(param, old);
            }
        }

        private void KeyButtonFunctionChanged(KeyButtonParamBase paramNew, KeyButtonParamBase paramOld)
        {
            // Copying into CurrentButton keeps the same object that the list holds, then the
            // picture redraws that key.
            fm.CurrentButton.Copy(paramNew);
            pageProduct.FunctionChanged(fm.CurrentButton);
        }
    }
}
