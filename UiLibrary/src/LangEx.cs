using System;
using System.Windows;
using System.Windows.Markup;

namespace UiLibrary
{
    /// <summary>
    /// {LangEx Key=X}: the text of language key X, as a DynamicResource of the key "LangKey.X" (the
    /// resource key LangLibrary.Language.GetKeyString gives), so it follows a language change.
    /// </summary>
    public class LangEx : MarkupExtension
    {
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new DynamicResourceExtension("LangKey." + Key).ProvideValue(serviceProvider);
        }
    }
}
