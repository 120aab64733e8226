/*
 * Abstract base for the key-setting pages. It holds the binding being edited, the owning page and
 * the travel label. It also offers helpers that copy, clear and test CharacterKey data contexts
 * and set offsets on KeyBindingStyleParam objects. Subclasses implement SaveBindingParam to write
 * their edits into _hyBindingParam, which HyBindingParam exposes read-only. Keyboard input enters
 * through KeyboardDataArrived and is forwarded to ParseKeyboardData, which does nothing unless
 * overridden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelteTor;
using System.Windows.Controls.Primitives;

namespace CaldeLor.Pages
{
    /// <summary>
    /// 按键设置页面基类
    /// </summary>
    public abstract class PageKeySettingOHID : Page
    {
        public HyKeyParam HyBindingParam { get => _hyBindingParam; }
        protected PageKeyBindingHyOHID _pageAdvance = null;
        protected KeyTravelLabelParam _hyKeyTravelParam = null;
        protected HyKeyParam _hyBindingParam = null;
        /// <summary>
        /// This is null whenever the current device is not an HyOHIDKeyboard, so callers must check
        /// it before use.
        /// </summary>
        protected HyOHIDKeyboard _hyKeyboard { get => Global.CurrDevice as HyOHIDKeyboard; }
        protected PageKeySettingOHID() { }
        protected CheckBox _dragButton = null;
        protected CheckBox _selectedButton = null;
        
        protected const double DEFAULT_DELAY = 200;
        
        public abstract void SaveBindingParam();
        #region//设置图形
        protected void SetDataContext(object objSrc, object objDst)
        {
            // The copy happens only when both objects are CharacterKey; any other pair is a no-op.
            if (objSrc is CharacterKey kSrc && objDst is CharacterKey kDst)
                kDst.SetKey(kSrc);
        }
        
        protected void SetOffset(object obj, double hOffset, double vOffset)
        {
            // Objects that are not KeyBindingStyleParam are ignored.
            if (obj is KeyBindingStyleParam kObj)
            {
                kObj.HOffset = hOffset;
                kObj.VOffset = vOffset;
            }
        }
        
        protected void SetKeyNull(object data)
        {
            if (data is CharacterKey ck)
                ck.SetNull();
        }

        /// <summary>
        /// Anything that is not a CharacterKey, including null, counts as an empty key.
        /// </summary>
        protected bool KeyIsNull(object data)
        {
            bool result = true;
            if (data is CharacterKey ck)
                result = ck.IsNull;
            return result;
        }
        #endregion

        /// <summary>
        /// Always returns 0 once the subclass has handled the data.
        /// </summary>
        protected nint KeyboardDataArrived(int vk, int usageId, ushort flags)
        {
            this.ParseKeyboardData(vk, usageId, flags);
            return 0;
        }
        
        protected virtual void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            
        }
    }
}
