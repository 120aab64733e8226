using BelteTor;

namespace CaldeLor.Pages.PageModule
{
    /// <summary>
    /// Region page of the HyOHID keyboards' lighting page: PageAlexsaLedRegion's controls, which drive the region
    /// through ILed.
    /// </summary>
    public class PageHyOHIDLedRegion : PageAlexsaLedRegion
    {
        public PageHyOHIDLedRegion(MainWindow mainWindow, DeviceBase device, PageLed mainLedPage, int id) : base(mainWindow, device, mainLedPage, id)
        {
        }
    }
}
