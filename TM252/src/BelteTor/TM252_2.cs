/*
 * Uses the same base arguments and TM252ProfileWL default as TM252WL2, but has no IWireless and no
 * NewProfile override.
 */
using LanberioUtils;
using CaldeLor;

namespace BelteTor
{
    public class TM252_2 : TM252
    {
        public TM252_2() : base(9741, 4241)
        {
        }

        public TM252_2(object obj) : base(9741, 4241, obj)
        {
            profileDefalut = new TM252ProfileWL();
        }
    }
}
