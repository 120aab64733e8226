namespace BelteTor
{
    /// <summary>
    /// Base of the Alexsa products; the program gives them their own function, LED, macro and
    /// travel pages (the travel page through ITravelAlexsa).
    /// </summary>
    public abstract class AlexsaDevice : DeviceBase
    {
        protected AlexsaDevice(ushort vid, ushort pid) : base(vid, pid)
        {
        }

        protected AlexsaDevice(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
        }

        #region キーの機能
        /// <summary>
        /// Keeps the assignment in the selected profile (layer, backup and file); the tree holds no
        /// Alexsa transport to send it with.
        /// </summary>
        public override bool SetKeyButtonFunction(KeyButtonParamBase param, bool isSave = false)
        {
            return StoreKeyButtonFunction(param) != null;
        }
        #endregion
    }
}
