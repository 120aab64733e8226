/*
 * Builds the lighting page for devices with several LED regions: a button and a region page for
 * each entry of the LED's region list, plus a colour picker. Selecting a region (by its button, on
 * load, or when a region page raises the static LedEffectChanged event) loads that region's
 * profile parameters into its page, shows it, and rebuilds the colour buttons from the region's
 * colour list. Clicking a colour button puts that colour in the picker. Confirming writes it into
 * a copy of the list and sends the effect with the region's other stored parameters.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BelteTor;
using CaldeLor.Pages.PageModule;
using LangLibrary;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Lighting page (slot 6) of the Alexsa devices: a button per LED region opens its region page
    /// (PageAlexsaLedRegion), which sends the effect, brightness and speed; the colours of the
    /// current region's effect (three bytes each) are listed below, and the colour picker
    /// replaces the chosen one and sends the effect with it.
    /// </summary>
    public partial class PageLedAlexsa : PageLed
    {
        public PageLedAlexsa(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            // The same index i is the region page's slot, the button's Tag and, in SelectRegion,
            // the index into the profile's LedParams.
            _pageRegions = new PageLedRegion[_currentLed.RegionList.Count];
            for (int i = 0; i < _pageRegions.Length; i++)
            {
                _pageRegions[i] = NewRegionPage(mainWindow, i);
                Button button = new Button { Tag = i, Width = 120, Height = 30 };
                // A resource reference rather than a fixed string, so the caption updates when the
                // language resource changes.
                button.SetResourceReference(ContentControl.ContentProperty, LangLibrary.Language.GetKeyString((LangKey)_currentLed.RegionList[i].NameId));
                button.Click += RegionButton_Click;
                spRegion.Children.Add(button);
            }
            // The first callback keeps CurrentColor in step with the picker; ColorConfirm runs
            // only when the colour is confirmed.
            _pageColorPicker = new PageColorPicker(mainWindow, CurrentColor, color => CurrentColor = color, ColorConfirm);
            frameColorPicker.Navigate(_pageColorPicker);
            Loaded += PageLed_Loaded;
            Unloaded += PageLed_Unloaded;
        }

        /// <summary> Makes the region page (PageLedJm makes its own) </summary>
        protected virtual PageLedRegion NewRegionPage(MainWindow mainWindow, int id)
        {
            return new PageAlexsaLedRegion(mainWindow, fm, this, id);
        }

        private void PageLed_Loaded(object sender, RoutedEventArgs e)
        {
            // The event is static, so the handler is removed again on Unloaded; a page left
            // subscribed would keep reacting while not shown.
            PageLedRegion.LedEffectChanged += LedEffectChanged;
            // Reapplies the last selected region, which is 0 the first time, whenever the page is
            // shown.
            SelectRegion(_currentRegionId);
        }

        private void PageLed_Unloaded(object sender, RoutedEventArgs e)
        {
            PageLedRegion.LedEffectChanged -= LedEffectChanged;
        }

        private void RegionButton_Click(object sender, RoutedEventArgs e)
        {
            SelectRegion((int)((Button)sender).Tag);
        }

        private bool LedEffectChanged(byte regionId, byte effect)
        {
            // Maps the device's region id to the list position; a negative result means the region
            // is not on this page, and the returned false reports that.
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            if (sel >= 0)
            {
                SelectRegion(sel);
            }
            return sel >= 0;
        }

        private void SelectRegion(int id)
        {
            // Ids at or past the number of region pages are ignored.
            if (id >= _pageRegions.Length)
            {
                return;
            }
            _currentRegionId = id;
            ProfileLedParam param = _currentProfile.LedParams[id];
            _pageRegions[id].SetEffectButtonState(param.ActiveEffect);
            _pageRegions[id].SetLedParamControllerState(param);
            frameRegion.Navigate(_pageRegions[id]);
            SetCustomColorController();
        }

        /// <summary> Makes buttons of the colours of the current region's effect </summary>
        public void SetCustomColorController()
        {
            List<byte> colors = _currentProfile.LedParams[_currentRegionId].ColorList;
            _obscCustomColor.Clear();
            wpColor.Children.Clear();
            // Colours are read in groups of three bytes and leftover bytes are skipped: 7 bytes
            // give two buttons, tagged 0 and 1.
            for (int i = 0; i + 2 < colors.Count; i += 3)
            {
                Color color = Color.FromRgb(colors[i], colors[i + 1], colors[i + 2]);
                _obscCustomColor.Add(color);
                Button button = new Button { Tag = i / 3, Width = 24, Height = 24, Margin = new Thickness(4), Background = new SolidColorBrush(color) };
                button.Click += ColorButton_Click;
                wpColor.Children.Add(button);
            }
            // Resets to the first colour, so confirming before any colour button is clicked
            // replaces colour 0.
            _currentColorId = 0;
        }

        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            _currentColorId = (int)((Button)sender).Tag;
            _pageColorPicker.SetColor(_obscCustomColor[_currentColorId]);
        }

        /// <summary> Replaces the chosen colour and sends the effect </summary>
        private void ColorConfirm(Color color)
        {
            ProfileLedParam param = _currentProfile.LedParams[_currentRegionId];
            // Nothing is sent when the chosen colour lies past the list, for example when the list
            // is empty.
            if (_currentColorId * 3 + 2 >= param.ColorList.Count)
            {
                return;
            }
            // The new colours go into a copy, which SetLedEffect receives; the profile's list
            // itself is not edited here.
            List<byte> colors = new List<byte>(param.ColorList);
            colors[_currentColorId * 3] = color.R;
            colors[_currentColorId * 3 + 1] = color.G;
            colors[_currentColorId * 3 + 2] = color.B;
            _currentLed.SetLedEffect(param.RegionId, param.ActiveEffect, param.Flag, param.Speed, colors, param.IsRandom, true);
            // Rebuilds the buttons from the profile's list and sets the chosen colour back to 0.
            SetCustomColorController();
        }
    }
}
