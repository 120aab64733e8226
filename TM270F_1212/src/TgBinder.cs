/*
 * Resolves serialized type names only within this assembly, ignoring the stored assembly name.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            return
                Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }
}
