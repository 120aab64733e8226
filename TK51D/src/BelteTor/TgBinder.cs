/*
 * Resolves every deserialized type name against the executing assembly, ignoring the assembly name
 * recorded in the stream.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    /// <summary>
    /// ジェネリック型でDeserialize
    /// </summary>
    public class TgBinder : UBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            return Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }
}
