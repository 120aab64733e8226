/*
 * Resolves serialized type names within the executing assembly, ignoring the recorded assembly
 * name; unknown names give null.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            //versoin, culture, publickeytoken 정보를 모두 빼버림
            Assembly assembly = Assembly.GetExecutingAssembly();
            return assembly.GetType(typeName);
        }
    }
}
