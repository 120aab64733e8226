namespace TortaBex.Properties
{
    /// <summary>
    /// The strongly typed resources of Resources.resx.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("TortaBex.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The window texts, an ini with the sections [SimpleChinese] and [English].
        /// </summary>
        public static string LANGUAGE
        {
            get { return ResourceManager.GetString("LANGUAGE"); }
        }
    }
}
