using BelteTor;

namespace CaldeLor.Pages.PageModule
{
    /// <summary>
    /// Region page of the Jm keyboards' lighting page: PageJmLedRegion's controls, which drive the region
    /// through ILed.
    /// </summary>
    public class PageJmKeyboardLedRegion : PageJmLedRegion
    {
        public PageJmKeyboardLedRegion(MainWindow mainWindow, DeviceBase device, PageLed mainLedPage, int id) : base(mainWindow, device, mainLedPage, id)
        {
        }
    }
}
