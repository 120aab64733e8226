using LangLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Key ids of the mouse buttons, under the names the function menus and PageMouse use. The
    /// button ids are the products' own (1-5, wheel 10-13; the Jm products' ButtonKeyIndex), the
    /// gesture keys are TM228's four gesture labels (16-19).
    /// </summary>
    public enum ButtonIndex
    {
        Left = 1, LButton = 1, LEFT_BUTTON = 1,
        Right = 2, RButton = 2, RIGHT_BUTTON = 2,
        Middle = 3, MButton = 3, MIDDLE_BUTTON = 3,
        Backward = 4, BACKWARD_BUTTON = 4,
        Forward = 5, FORWARD_BUTTON = 5,
        ScrollUp = 10, SCROLL_UP = 10,
        ScrollDown = 11, SCROLL_DOWN = 11,
        ScrollLeft = 12, SCROLL_LEFT = 12,
        ScrollRight = 13, SCROLL_RIGHT = 13,
        Gestures_Left = 16, Gestures_Right, Gestures_Up, Gestures_Down,
        // No product of the tree gives these key ids (the finger gestures; MultiSwitch..MultiSwith8
        // are the DPI1..DPI8 keys of the multi-app mice): they lie past every key id the products
        // use, so the checks on them match no key until a product names them.
        ThreeFingerUp = 0xF0, ThreeFingerDown, FourFingerUp, FourFingerDown,
        MultiSwitch = 0xF4, MultiSwith8 = 0xFB,
    }

    /// <summary>
    /// Assignment function 1 (a mouse button; Data[0] is the button, MouseType).
    /// </summary>
    public enum FunctionType : byte
    {
        Mouse = 1,
    }

    public enum MouseType : byte
    {
        Left_Button = 1,
    }

    /// <summary>
    /// Names of the mouse buttons by their key id (ButtonIndex).
    /// </summary>
    public static class MouseBase
    {
        public static string GetMouseButtonString(int buttonId)
        {
            switch ((ButtonIndex)buttonId)
            {
                case ButtonIndex.Left: return Language.GetText(LangKey.LeftButton);
                case ButtonIndex.Right: return Language.GetText(LangKey.RightButton);
                case ButtonIndex.Middle: return Language.GetText(LangKey.MiddleButton);
                case ButtonIndex.Backward: return Language.GetText(LangKey.BackwardButton);
                case ButtonIndex.Forward: return Language.GetText(LangKey.ForwardButton);
                case ButtonIndex.ScrollUp: return Language.GetText(LangKey.ScrollUp);
                case ButtonIndex.ScrollDown: return Language.GetText(LangKey.ScrollDown);
                case ButtonIndex.ScrollLeft: return Language.GetText(LangKey.ScrollLeft);
                case ButtonIndex.ScrollRight: return Language.GetText(LangKey.ScrollRight);
            }
            return string.Empty;
        }
    }
}
