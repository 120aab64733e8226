/*
 * Resolves type names against the executing assembly alone and packs that assembly's version into
 * one integer.
 */
namespace BelteTor
{
    public class TgBinder : UBinder
    {
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            // The assemblyName argument is ignored, and GetType returns null when typeName is not
            // found here.
            return System.Reflection.Assembly.GetExecutingAssembly().GetType(typeName);
        }
        /// <summary>
        /// 获取此软件的运行版本号
        /// </summary>
        public static int GetSoftwareVersion()
        {
            System.Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            return v.Major << 24 | v.Minor << 16 | v.Build << 8 | v.Revision;
        }
    }
}
