using BelteTor;

namespace CaldeLor.Pages.PageHy
{
    /// <summary>
    /// Sets the DKS trigger travel, in 0.1 mm, within the keyboard's single-trigger travel range (mm).
    /// </summary>
    public class SetDksTravelDlgTg : SetDksTravelDlg
    {
        public SetDksTravelDlgTg(TgKeyboard device, byte travel)
            : base(device == null ? new double[] { 0.1, 4.0 } : new[] { device.TgTravelParam.Single_Min, device.TgTravelParam.Single_Max }, travel)
        {
        }
    }
}
