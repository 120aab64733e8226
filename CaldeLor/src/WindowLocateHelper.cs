/*
 * Positions a window on the same monitor as another window, handling each axis separately. On each
 * axis it can go to the start, middle or end of that monitor's bounds, with an optional margin.
 * Locate picks the screen from the reference window's handle and calls CalcLocation once per axis.
 * CalcLocation converts the screen's pixel bounds to WPF units and sets Left or Top.
 */
using System.Windows;
using BelteTor;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace CaldeLor
{
    public static class WindowLocateHelper
    {
        enum LocateInnerType
        {
            BEGIN,
            MIDDLE,
            END,
        }

        public static void Locate(this Window subWindow, Window reletiveWindow, HorizontalLocate horizontalLocate, VerticalLocate verticalLocate, double marginHorizontal = 0, double marginVertical = 0)
        {
            // The reference window needs a native handle for this lookup; the result is the screen
            // that holds most of it.
            Forms.Screen targetScreen = GetWindowScreen(reletiveWindow);
            Global.DebugString(string.Format("top={0}, left={1}", targetScreen.Bounds.Top, targetScreen.Bounds.Left));

            switch (horizontalLocate)
            {
                case HorizontalLocate.LEFT:
                    CalcLocation(subWindow, targetScreen, false, LocateInnerType.BEGIN, marginHorizontal);
                    break;
                case HorizontalLocate.CENTER:
                    CalcLocation(subWindow, targetScreen, false, LocateInnerType.MIDDLE, marginHorizontal);
                    break;
                case HorizontalLocate.RIGHT:
                    CalcLocation(subWindow, targetScreen, false, LocateInnerType.END, marginHorizontal);
                    break;
                // Unlisted values leave this axis where it was.
                default:
                    break;
            }

            switch (verticalLocate)
            {
                case VerticalLocate.TOP:
                    CalcLocation(subWindow, targetScreen, true, LocateInnerType.BEGIN, marginVertical);
                    break;
                case VerticalLocate.CENTER:
                    CalcLocation(subWindow, targetScreen, true, LocateInnerType.MIDDLE, marginVertical);
                    break;
                case VerticalLocate.BOTTOM:
                    CalcLocation(subWindow, targetScreen, true, LocateInnerType.END, marginVertical);
                    break;
                default:
                    break;
            }
        }

        static void CalcLocation(Window window, Forms.Screen targetScreen, bool isVertical, LocateInnerType locateType, double margin = 0)
        {
            // Uses the window's set Width or Height, not its rendered size.
            double dim = isVertical ? window.Height : window.Width;

            double newPosition = 0;
            // Ratio of WPF units to pixels on the primary screen, applied to every screen; e.g. at
            // 150% scaling, 1280 / 1920 is about 0.667.
            double scale = isVertical ? SystemParameters.PrimaryScreenHeight / Forms.Screen.PrimaryScreen.Bounds.Height
                : SystemParameters.PrimaryScreenWidth / Forms.Screen.PrimaryScreen.Bounds.Width;
            double inicialPosition = (isVertical ? targetScreen.Bounds.Top : targetScreen.Bounds.Left) * scale;
            // Full screen bounds are used, so the taskbar area counts as usable space.
            double workingScreenArea = (isVertical ? targetScreen.Bounds.Height : targetScreen.Bounds.Width) * scale;
            switch (locateType)
            {
                case LocateInnerType.BEGIN:
                    newPosition = inicialPosition + margin;
                    break;
                case LocateInnerType.MIDDLE:
                    // MIDDLE ignores the margin. E.g. a screen starting at 1920 px and 1920 px
                    // wide, at scale 0.667, with a window 400 wide gives 1280 + 640 - 200 = 1720.
                    newPosition = inicialPosition + workingScreenArea / 2 - dim / 2;
                    break;
                case LocateInnerType.END:
                    // END subtracts both the window size and the margin, so the margin is the gap
                    // to the far edge.
                    newPosition = inicialPosition + workingScreenArea - dim - margin;
                    break;
                default:
                    break;
            }

            if (isVertical)
            {
                window.Top = newPosition;
                Global.DebugString(string.Format("top={0}", newPosition));
            }
            else
            {
                window.Left = newPosition;
                Global.DebugString(string.Format("Left={0}", newPosition));
            }
        }

        static Forms.Screen GetWindowScreen(Window reletiveWindow)
        {
            WindowInteropHelper wih = new WindowInteropHelper(reletiveWindow);
            Forms.Screen targetScreen = Forms.Screen.FromHandle(wih.Handle);
            return targetScreen;
        }
    }
}
