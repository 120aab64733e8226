/*
 * Copies the primary screen into a new bitmap of the same size, which the caller owns and must
 * dispose.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ToolLibrary
{
    /// <summary>
    /// Screen capture for the desktop lighting effect.
    /// </summary>
    public static class GdiPlus
    {
        public static Bitmap GetScreenSnapshot()
        {
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // Copying from bounds.Location to Point.Empty maps the screen's top-left corner to
                // pixel (0,0).
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            return bitmap;
        }
    }
}
