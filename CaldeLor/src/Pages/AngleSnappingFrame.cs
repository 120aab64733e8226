/*
 * Builds the collapsible angle-snapping panel. After the base setup it ties the title and tip to
 * their localized resource keys, then shows an AngleSnappingModule for the same window and device
 * inside the inner frame.
 */
namespace CaldeLor.Pages
{
	public class AngleSnappingFrame : ParamFrameCollapsible
    {
        public AngleSnappingFrame(MainWindow mainWindow, BelteTor.DeviceBase device, bool showTip, bool showToggle)
        {
            this.InitializeComponent();
            InitControl(mainWindow, device, showTip, showToggle);
        }

        protected override void InitControl(MainWindow mainWindow, BelteTor.DeviceBase device, bool showTip, bool showToggle)
        {
            base.InitControl(mainWindow, device, showTip, showToggle);
            // SetResourceReference re-reads the resource key whenever that resource changes, so no
            // extra code is needed to refresh the text.
            lbTitle.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, "LangKey.AngleSnapping");
            btnTip.SetResourceReference(UiLibrary.ImageButtonBase.TipStringProperty, "LangKey.AngleSnappingTips");

            frameModule.Navigate( new AngleSnappingModule(mainWindow, device));
        }
    }
}
