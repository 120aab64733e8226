/*
 * Builds the collapsible mode-select panel. After the base frame setup, the title and tip are
 * bound to language resources that follow language switches, and the frame shows a
 * ModelSelectedModule for the device.
 */
using BelteTor;
using LangLibrary;

namespace CaldeLor.Pages
{
    public class ModelSelectedFrame : ParamFrameCollapsible
    {
        public ModelSelectedFrame(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            InitializeComponent();
            InitControl(mainWindow, device, showTip, showToggle);
        }

        protected override void InitControl(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            base.InitControl(mainWindow, device, showTip, showToggle);

            lbTitle.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, "LangKey.ModeSelect");
            btnTip.SetResourceReference(UiLibrary.ImageButtonBase.TipStringProperty, "LangKey.ModeSelectTip");

            frameModule.Navigate(new ModelSelectedModule(mainWindow, device));
        }
    }
}
