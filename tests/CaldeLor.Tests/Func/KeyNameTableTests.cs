using System.Linq;
using BelteTor;
using Xunit;

namespace CaldeLor.Tests
{
    // The key names of the function pages: PageKeyboard.LanguageChanged renames keys in
    // KeysOperator.usage_id_str_list for the Spanish and Portuguese layouts, and every key name
    // (GetKeyString) follows it.
    public class KeyNameTableTests
    {
        [Fact]
        public void RenamedKey_GivesItsNewName_UntilRenamedBack()
        {
            KeysOperator.UsageIdStr key = KeysOperator.usage_id_str_list.First(k => k.usageId == 51);
            Assert.Equal(";", KeysOperator.GetKeyString(51));
            try
            {
                key.str = "Ñ";
                Assert.Equal("Ñ", KeysOperator.GetKeyString(51));
            }
            finally
            {
                key.str = ";";
            }
            Assert.Equal(";", KeysOperator.GetKeyString(51));
            Assert.Equal("Ñ", KeysOperator.usage_id_str_list_shift_SP.First(k => k.usageId == 0x33).str);
        }
    }
}
