/*
 * Builds the collapsible tracking-distance panel. After the base frame setup, the title and tip
 * are bound to language resources so they follow language switches, and the frame then shows the
 * slider module that fits the device.
 */
using BelteTor;
using LangLibrary;

namespace CaldeLor.Pages
{
    public class LiftedFrame : ParamFrameCollapsible
    {
        public LiftedFrame(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            InitializeComponent();
            InitControl(mainWindow, device, showTip, showToggle);
        }

        protected override void InitControl(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            base.InitControl(mainWindow, device, showTip, showToggle);

            lbTitle.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, "LangKey.TrackingDistance");
            btnTip.SetResourceReference(UiLibrary.ImageButtonBase.TipStringProperty, "LangKey.TrackingDistanceTip");

            // A device with IsSupportThree gets LiftedModuleJm3 only when it is also a JmDevice;
            // otherwise the frame gets no module.
            if (device.IsSupportThree)
            {
                if (device is JmDevice)
                {
                    frameModule.Navigate(new LiftedModuleJm3(mainWindow, device));
                }
            }
            else
            {
                frameModule.Navigate(new LiftedModule(mainWindow, device));
            }
        }
    }


}
