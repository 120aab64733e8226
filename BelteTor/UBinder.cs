using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace BelteTor
{
    /// <summary>
    /// Binder of the stored profiles. Each product assembly derives its own binder (TgBinder) that
    /// resolves type names in that assembly; this base resolves them in the framework assembly.
    /// A name it does not know gives null, and the formatter then binds it the default way.
    /// </summary>
    public class UBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            return Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }
}
