using System;
using System.Reflection;

namespace BelteTor
{
    /// <summary>
    /// Binds stored profile types to the classes of this product assembly.
    /// </summary>
    public class TgBinder : UBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            return Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }
}
