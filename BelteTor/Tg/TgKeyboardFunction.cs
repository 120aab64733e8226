namespace BelteTor
{
    public abstract partial class TgKeyboard
    {
        /// <summary>
        /// Puts param into the current profile's layer (sel_fn_layer) and sends it to that layer
        /// of the keyboard with Key Assignment, the write of GetKeyFunctionParamList's read.
        /// </summary>
        public override bool SetKeyButtonFunction(KeyButtonParamBase param, bool isSave = false)
        {
            ProfileKeyButtonParam button = StoreKeyButtonFunction(param);
            return button != null && HidDevice.SetKeyAssign(sel_profile, button.KeyId, sel_fn_layer, button.FunctionId, button.Data, button.Data.Length);
        }
    }
}
