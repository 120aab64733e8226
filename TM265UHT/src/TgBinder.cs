/*
 * Resolves serialized type names only inside this assembly, ignoring the recorded assembly name.
 */
using System;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }
}
