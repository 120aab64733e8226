/*
 * Builds the battery-management panel around a BatteryManageModule for the same window and device,
 * shown in the inner frame.
 */
namespace CaldeLor.Pages
{
	public class BatteryManageFrame : ParamFrame
    {
        public BatteryManageFrame(MainWindow mainWindow, BelteTor.DeviceBase device, bool showTip)
        {
            this.InitializeComponent();
            InitControl(mainWindow, device, showTip);
        }

        protected override void InitControl(MainWindow mainWindow, BelteTor.DeviceBase device, bool showTip)
        {
            base.InitControl(mainWindow, device, showTip);
            // Gives the first grid row three star units and moves the inner frame down 10 pixels,
            // then binds the localized title and tip and navigates to the module.
            gdMain.RowDefinitions[0].Height = new System.Windows.GridLength(3, System.Windows.GridUnitType.Star);
            lbTitle.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, "LangKey.BatteryManage");
            btnTip.SetResourceReference(UiLibrary.ImageButtonBase.TipStringProperty, "LangKey.BatteryManageTip");
            frameModule.Margin = new System.Windows.Thickness(0, 10, 0, 0);
            frameModule.Navigate( new BatteryManageModule(mainWindow, device));
        }
    }
}
