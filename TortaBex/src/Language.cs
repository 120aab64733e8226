/*
 * Holds the UI language setting and the enums that index UI strings, languages and font kinds.
 * GetTextFont maps a font kind to a Font, but no case assigns one, so it currently yields null.
 */
using System.Drawing;

namespace TortaBex
{
    public class Language
    {
        /// <summary>
        /// Because this field is never assigned here, it defaults to Type_CN, the enum's zero
        /// value.
        /// </summary>
        public Language_Type LanguageType;

        #region 界面语言定义
        /// <summary>
        /// Values run without gaps from 0 to 19, one per UI text, so a string table can be indexed
        /// directly by the cast value.
        /// </summary>
        public enum LanguageIndex
        {
            TitleText = 0,                 //软件标题
            Notice1 = 1,                   //提示语1
            Notice2 = 2,                   //提示语2
            DeviceConnected = 3,           //设备已连接状态提示语
            DeviceDisconnected = 4,        //设备未连接状态提示语
            DeviceDisconnectedNotice = 5, //设备未连接状态下错误提示
            NowVersion = 6,                //当前版本号提示语
            NewVersion = 7,                //最新版本号提示语
            VersionCompareView = 8,        //更新对比界面版本号提示语
            NoHexFile = 9,                 //当前选择设备未找到Hex文件
            UpdateNotice1 = 10,             //升级提示语1
            UpdateNotice2 = 11,            //升级提示语2
            UpdateNotice3 = 12,            //升级提示语3
            UpdateNotice4 = 13,
            UpdateNotice5 = 14,
            UpdateVersionCom = 15,         //版本更新界面文字
            BtnUpdate = 16,                //更新按钮文字
            BtnCancel1 = 17,               //更新界面取消按钮文字
            BtnCancel2 = 18,                //未找到文件界面取消按钮文字
            ReadyToUpdate = 19,            //准备就绪
        }
        #endregion

        #region 界面语言支持类型定义
        /// <summary>
        /// Implicit values: Type_CN is 0 and Type_EN is 1.
        /// </summary>
        public enum Language_Type
        {
            Type_CN,
            Type_EN,
        }
        #endregion

        #region 界面字体类型定义
        /// <summary>
        /// Only the first member is given a value; the rest count up from it, ending with
        /// Type_Version_Font at 4.
        /// </summary>
        public enum Font_Type
        {
            Type_Title_Font = 0,    //主界面标题字体
            Type_Notice_Font,       //主界面提示语字体
            Type_Button_Font,       //界面按钮字体
            Type_ConnectStatus_Font,//连接状态字体
            Type_Version_Font,      //更新版本界面字体
        }
        #endregion
        /// <summary>
        /// Every case only breaks, so the method returns null for every input, including values
        /// outside the enum; callers must handle a null Font.
        /// </summary>
        public Font GetTextFont(Font_Type font_Type)
        {
            Font font = null;
            switch (font_Type)
            {
                case Font_Type.Type_Title_Font: break;//主界面标题字体
                case Font_Type.Type_Notice_Font: break;//主界面提示语字体
                case Font_Type.Type_Button_Font: break;//界面按钮字体
                case Font_Type.Type_ConnectStatus_Font: break;//连接状态字体
                case Font_Type.Type_Version_Font: break;//更新版本界面字体
            }
            return font;
        }
    }
}
