/*
 * Builds the battery-level panel. After the base setup it binds the title and tip to their
 * localized resource keys and loads a BatteryModule for the same window and device into the inner
 * frame.
 */
namespace CaldeLor.Pages
{
	public class BatteryFrame : ParamFrame
    {
        public BatteryFrame(MainWindow mainWindow, BelteTor.DeviceBase device, bool showTip)
        {
            this.InitializeComponent();
            InitControl(mainWindow, device, showTip);
        }

        protected override void InitControl(MainWindow mainWindow, BelteTor.DeviceBase device, bool showTip)
        {
            base.InitControl(mainWindow, device, showTip);

            lbTitle.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, "LangKey.BatteryLevel");
            btnTip.SetResourceReference(UiLibrary.ImageButtonBase.TipStringProperty, "LangKey.BatteryLevelTip");

            frameModule.Navigate( new BatteryModule(mainWindow, device));
        }
    }
}
