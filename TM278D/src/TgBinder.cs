/*
 * Resolves serialized type names only in this assembly, ignoring the assembly name given.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            return Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }
}
