/*
 * Builds a collapsible frame titled from "LangKey.ReportRate" whose tip button uses the
 * "LangKey.HighReportRateTip" text. It hosts a ReportRateModule page. The constructor runs
 * InitializeComponent and then InitControl.
 */
using BelteTor;
using System.Windows;

namespace CaldeLor.Pages
{
    public class ReprotRateFrame : ParamFrameCollapsible
    {
        public ReprotRateFrame(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            InitializeComponent();
            InitControl(mainWindow, device, showTip, showToggle);
        }

        protected override void InitControl(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            base.InitControl(mainWindow, device, showTip, showToggle);
            this.lbTitle.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, "LangKey.ReportRate");
            this.btnTip.SetResourceReference(UiLibrary.ImageButtonBase.TipStringProperty, "LangKey.HighReportRateTip");
            // The module gets the frame's _currentDevice, read after the base InitControl call,
            // not the device parameter itself.
            frameModule.Navigate(new ReportRateModule(mainWindow, this._currentDevice));

        }
    }
}
