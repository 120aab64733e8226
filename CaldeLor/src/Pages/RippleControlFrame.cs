/*
 * Wraps a RippleControlModule in a collapsible frame whose title and tip text come from resource
 * keys.
 */
using BelteTor;
using LangLibrary;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
    public class RippleControlFrame : ParamFrameCollapsible
    {
        public RippleControlFrame(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle) : base()
        {
            InitializeComponent();
            InitControl(mainWindow, device, showTip, showToggle);
        }

        protected override void InitControl(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            base.InitControl(mainWindow, device, showTip, showToggle);

            // Resource references rather than fixed text let the title and tip follow later
            // changes to the language resources.
            lbTitle.SetResourceReference(ContentControl.ContentProperty, "LangKey.RippleControl");
            btnTip.SetResourceReference(UiLibrary.ImageButtonBase.TipStringProperty, "LangKey.RippleControlTips");

            frameModule.Navigate(new RippleControlModule(mainWindow, device));
        }
    }
}
