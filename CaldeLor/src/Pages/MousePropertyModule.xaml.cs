/*
 * Runs shell commands through a hidden cmd.exe and collects their standard output, and its button
 * handler uses this to open the main.cpl Control Panel applet. The command is piped to the shell's
 * standard input and not passed as an argument, so "&exit" is appended to make the shell end and
 * the output read finish.
 */
namespace CaldeLor.Pages
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;

    /// <summary>MousePropertyModule.xaml 的交互逻辑</summary>
    public partial class MousePropertyModule : ParamModule
    {

        public MousePropertyModule()
        {
            InitializeComponent();
        }

        protected void RunCmd(string cmd, out string output)
        {
            // Trailing '&' characters are stripped before "&exit" is added, so "main.cpl" becomes
            // "main.cpl&exit" and "dir &&" becomes "dir &exit"; without the exit the shell would
            // wait for more input and ReadToEnd would never return.
            cmd = cmd.Trim().TrimEnd('&') + "&exit";
            using (Process p = new Process())
            {
                p.StartInfo.FileName = @"C:\Windows\System32\cmd.exe";
                p.StartInfo.UseShellExecute = false;        //不使用系统外壳程序启动
                p.StartInfo.RedirectStandardInput = true;   //可以重定向输入
                p.StartInfo.RedirectStandardOutput = true;  //可以重定向输出
                p.StartInfo.RedirectStandardError = true;   //可以重定向输出错误
                p.StartInfo.CreateNoWindow = true;          //不创建窗口
                p.Start();
                p.StandardInput.WriteLine(cmd);
                p.StandardInput.AutoFlush = true;

                //获取输出信息
                output = p.StandardOutput.ReadToEnd();
                // Output is read to the end before WaitForExit, so a full output pipe cannot leave
                // the child waiting on this process.
                p.WaitForExit();
                p.Close();
            }
        }

        private void btnPropertyPage_Click(object sender, RoutedEventArgs e)
        {
            string output;
            // The output is discarded; the call blocks the UI thread until the shell exits.
            RunCmd("main.cpl", out output);
        }
    }
}
