using BelteTor;

namespace CaldeLor.Pages.PageModule
{
    /// <summary>
    /// Region page of the Hy keyboards' lighting page: PageAlexsaLedRegion's controls, which drive the region
    /// through ILed.
    /// </summary>
    public class PageHyLedRegion : PageAlexsaLedRegion
    {
        public PageHyLedRegion(MainWindow mainWindow, DeviceBase device, PageLed mainLedPage, int id) : base(mainWindow, device, mainLedPage, id)
        {
        }
    }
}
