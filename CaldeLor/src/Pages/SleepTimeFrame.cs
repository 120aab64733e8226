/*
 * Sets up a frame that shows the localized sleep-time title and hosts a SleepTimeModule built for
 * the given window and device.
 */
namespace CaldeLor.Pages
{
    using BelteTor;
    using LangLibrary;

    /// <summary>
    /// SleepTimeFrame.xaml 的交互逻辑
    /// </summary>
    public partial class SleepTimeFrame : ParamFrameCollapsible
    {
        public SleepTimeFrame(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            this.InitializeComponent();
            this.InitControl(mainWindow, device, showTip, showToggle);
        }

        protected override void InitControl(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            base.InitControl(mainWindow, device, showTip, showToggle);

            // A resource reference updates the title whenever the language resources change.
            this.lbTitle.SetResourceReference(ContentProperty, "LangKey.SleepTime");
            // The hosted module receives the same window and device that the frame was given.
            this.frameModule.Navigate(new SleepTimeModule(mainWindow, device));
        }
    }
}
