/*
 * Wireless variant of TK52L0078 that stores its dongle's name and path, reports query mode as
 * unsupported, and gives a sleep-time range of 5 to 30.
 */
using BelteTor;

namespace BelteTor {
  public class TK52L0078WL : TK52L0078, IWireless, IBattery {
    private string dongleName;
    private string donglePath;

    public TK52L0078WL() : base() { }
    public TK52L0078WL(object obj) : base(obj) { }

    public string DongleName {
      get { return dongleName; }
      set { dongleName = value; }
    }

    public string DonglePath {
      get { return donglePath; }
      set { donglePath = value; }
    }
    
    public override bool IsSupportQueryMode { get { return false; } }

    public double MinSleepTime { get { return 5; } }

    public double MaxSleepTime { get { return 30; } }

    /// <summary>
    /// The explicit IBattery members forward to the inherited battery values, so interface callers
    /// share the base class state.
    /// </summary>
    byte IBattery.BatteryLevel {
      get { return BatteryLevel; }
      set { BatteryLevel = value; }
    }

    byte IBattery.BatteryStatus {
      get { return BatteryStatus; }
      set { BatteryStatus = value; }
    }
  }
}
