namespace BelteTor
{
    /// <summary>
    /// Function ids of a Tg mouse button (MenuButtonV2): the ids MenuButtonV2 writes as numbers;
    /// no file gives Combination and Snapshot: chosen.
    /// </summary>
    public enum Function : byte
    {
        Key = 1,
        KeyTurbo = 3,
        ScrollWheel = 4,
        ScrollWheelTurbo = 5,
        ScrollWheel2 = 34,
        CostumPointer = 31,
        CostumPointerTurbo = 32,
        Combination = 0x26,
        Snapshot = 0x2D,
    }
}

namespace BelteTor
{
    /// <summary>
    /// The Tg mice whose buttons take the second button menu (MenuButtonV2: key, wheel and pointer
    /// functions with turbo); a product derives from it.
    /// </summary>
    public abstract class TgMouseV2 : TgMouse
    {
        protected TgMouseV2()
        {
        }

        protected TgMouseV2(ushort vid, ushort pid) : base(vid, pid)
        {
        }

        protected TgMouseV2(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
        }
    }
}

namespace BelteTor
{
    /// <summary> Data[0] of a Tg DPI key (function 10); MM: DPI up and down on one key. No file gives the value: chosen. </summary>
    public enum DpiChangedValue : byte
    {
        MM = 0x03,
    }
}
