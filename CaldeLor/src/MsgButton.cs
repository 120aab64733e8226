namespace CaldeLor
{
    /// <summary>
    /// The mode argument of WndConfirm and MsgBoxDlg: 0 shows OK only, any other value OK and Cancel.
    /// </summary>
    public enum MsgButton
    {
        OK = 0,
        YesNo = 1
    }
}
