using BelteTor;
using CaldeLor.Pages.PageModule;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Lighting page (slot 6) of the Jm mice: PageLedAlexsa's page with the Jm region page
    /// (PageJmLedRegion: LED sleep time and the moving-mouse light besides the effect).
    /// </summary>
    public class PageLedJm : PageLedAlexsa
    {
        public PageLedJm(MainWindow mainWindow, DeviceBase device) : base(mainWindow, device)
        {
        }

        protected override PageLedRegion NewRegionPage(MainWindow mainWindow, int id)
        {
            return new PageJmLedRegion(mainWindow, fm, this, id);
        }
    }
}
