namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// The detail menu of the function item Advance; it holds no settings of its own.
    /// </summary>
    public class MenuAdvance : MenuBase
    {
    }
}
