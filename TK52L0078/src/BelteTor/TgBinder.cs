/*
 * Resolves stored-profile type names in this keyboard's assembly, ignoring the assembly name
 * given.
 */
using System;
using System.Reflection;
using BelteTor;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            return Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }
}
