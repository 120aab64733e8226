/*
 * Builds the DPI lighting-mode panel. After the base setup it widens the second grid column to 30
 * star units, indents the title 110 pixels, binds its localized text and loads a DpiLedModule into
 * the inner frame; it sets no tip text.
 */
using System.Windows;

namespace CaldeLor.Pages
{
	public class DpiLedFrame : ParamFrame
    {
        public DpiLedFrame(MainWindow mainWindow, BelteTor.DeviceBase device, bool showTip)
        {
            this.InitializeComponent();
            InitControl(mainWindow, device, showTip);
        }

        protected override void InitControl(MainWindow mainWindow, BelteTor.DeviceBase device, bool showTip)
        {
            base.InitControl(mainWindow, device, showTip);
            gdMain.ColumnDefinitions[1].Width = new GridLength(30, GridUnitType.Star);
            lbTitle.Margin = new Thickness(110, 0, 0, 0);
            lbTitle.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, "LangKey.DpiLightingMode");
            frameModule.Navigate( new DpiLedModule(mainWindow, device));
        }
    }
}
