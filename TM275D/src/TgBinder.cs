/*
 * Resolves serialized type names against this assembly only, ignoring the recorded assembly name.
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
