using System.Collections.Generic;
using BelteTor;

namespace CaldeLor.Pages;

/// <summary>
/// 行程功能界面基类
/// </summary>
public abstract class PageStroke : NavigationPage
{
    public enum OpenType
    {
        Normal,
        SingleTrigger,
        QuickTrigger
    }

    /// <summary>
    /// Not set here, so it defaults to Normal, the first enum value.
    /// </summary>
    public OpenType Open_Type;

    /// <summary>
    /// Every derived stroke page reports the key-travel page index.
    /// </summary>
    public override PageIndex PageId => PageIndex.KeyTravel;

    /// <summary>
    /// 获取当前所有选中的按键
    /// </summary>
    /// <returns></returns>
    public virtual List<byte> GetSelectKeys()
    {
        // Returns null, not an empty list, unless overridden; callers must check for null.
        return null;
    }

    /// <summary>
    /// 重载所有的键盘数据
    /// </summary>
    public virtual void ReloadKeyboardInformation()
    {
    }

    /// <summary>
    /// 设置游戏推荐配置
    /// </summary>
    /// <param name="type">配置文件类型</param>
    public virtual void SetGameRecommendProfile(ProfileType type)
    {
    }
}
