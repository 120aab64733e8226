/*
 * Looks up each serialized type name in the executing assembly and ignores the recorded assembly
 * name; unknown names yield null.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            return assembly.GetType(typeName);
        }
    }
}
