using System;
using System.Reflection;

namespace BelteTor
{
    /// <summary>
    /// For Converter Custom Object
    /// To ensure that when it is serialized and deserialized, the class name does not change
    /// </summary>
    public class TgBinder : UBinder
    {
        /// <summary>
        /// Ignores assemblyName and resolves typeName in this assembly only, so a type name not
        /// found here yields null.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            return Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }
}
