using System;
using System.Reflection;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Ignores assemblyName; unknown types come back null instead of loading elsewhere.
            return Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }
}
