/*
 * Runs an external firmware update tool as a child process and turns each line of its standard
 * output into progress calls on the main window. StartUpdateProcess starts the tool, redirects its
 * output and subscribes to the output and exit events. Process_OutputDataReceived matches keywords
 * in each line to set _returnFlag and report a percentage. Process_Exited then reads that same
 * flag to choose between success and failure. Both handlers run from the process's event callbacks
 * rather than on the thread that called StartUpdateProcess.
 */
using UsbLibrary;
using System;
using System.Diagnostics;

namespace TortaBex
{
    public class HsUpdateParam
    {
        /// <summary>
        /// Progress callback shape: a state flag plus a percentage, which the handlers below pass
        /// as 0, 25, 50, 75 or 100.
        /// </summary>
        public delegate void UpdateFwProcess(int Flag, int scale);
        public UpdateFwProcess UdateFwProcessChanged;
        MainWindow _mainWnd;
        public enum RETURN_FLAG
        {
            FLAG_ERROR = -1,
            FLAG_FAILURE = 0,
            FLAG_SUCCESS = 1,
            FLAG_UPDATING = 2,
            FLAG_COMPLETE = 3,
            FLAG_READY = 4,
        }
        /// <summary>
        /// Holds the last state recognised in the tool output; it starts at FLAG_ERROR, so an exit
        /// before any recognised line is reported as failure.
        /// </summary>
        RETURN_FLAG _returnFlag = RETURN_FLAG.FLAG_ERROR;


        /// <summary>
        /// FwFilePath and Pid are stored but not read anywhere in this class.
        /// </summary>
        public HsUpdateParam(string path, string pid, MainWindow mainWindow)
        {
            FwFilePath = path;
            Pid = pid;
            _mainWnd = mainWindow;
        }
        public string FwFilePath;
        public string Pid;
        public void StartUpdateProcess(string toolPath)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                FileName = toolPath
            };
            // The tool always gets the fixed switches "/b /f"; neither the firmware path nor the
            // pid is passed to it.
            startInfo.Arguments = string.Format("/b /f");
            // The Process is kept alive with EnableRaisingEvents set, so Exited is raised when the tool ends.
            Process process = Process.Start(startInfo);
            {
                // Handlers are attached before BeginOutputReadLine starts the asynchronous reads,
                // so no output line is raised before a subscriber exists.
                process.OutputDataReceived += Process_OutputDataReceived;
                process.Exited += Process_Exited;
                process.EnableRaisingEvents = true;
                process.BeginOutputReadLine();
            }
        }

        void Process_Exited(object sender, EventArgs e)
        {
            // Only FLAG_COMPLETE counts as success; if the last matched line set any other flag
            // (for example FLAG_SUCCESS from an "Operation" line), the window gets FLAG_FAILURE
            // with 0.
            if (_returnFlag != RETURN_FLAG.FLAG_COMPLETE)
            {
                _mainWnd.UpdateFwProcessChanged(RETURN_FLAG.FLAG_FAILURE, 0);
            }
            else
                _mainWnd.UpdateFwProcessChanged(RETURN_FLAG.FLAG_SUCCESS, 100);
        }
        void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null Data marks the end of the redirected output stream.
            if (e.Data != null)
            {
                string str = e.Data;
                Win32Usb.DebugString(string.Format("命令行语句：{0}", str));
                if ((str == null) || (str == ""))
                    return;
                // Keywords are tested in this order and the first match wins, so a line containing
                // both "Programming" and "Reset" is treated as the Programming stage at 25.
                if (str.IndexOf("Eraseing") != -1)
                {
                    _returnFlag = RETURN_FLAG.FLAG_UPDATING;
                    _mainWnd.UpdateFwProcessChanged(_returnFlag, 0);
                    return;
                }
                else if (str.IndexOf("Programming") != -1)
                {
                    _returnFlag = RETURN_FLAG.FLAG_UPDATING;
                    _mainWnd.UpdateFwProcessChanged(_returnFlag, 25);
                    return;
                }
                else if (str.IndexOf("Verifing") != -1)
                {
                    _returnFlag = RETURN_FLAG.FLAG_UPDATING;
                    _mainWnd.UpdateFwProcessChanged(_returnFlag, 50);
                    return;
                }
                else if (str.IndexOf("Reset") != -1)
                {
                    // "Reset" is the only keyword that sets FLAG_COMPLETE, the state
                    // Process_Exited requires in order to report success.
                    _returnFlag = RETURN_FLAG.FLAG_COMPLETE;
                    _mainWnd.UpdateFwProcessChanged(_returnFlag, 75);
                }
                else if (str.IndexOf("Operation") != -1)
                {
                    _returnFlag = RETURN_FLAG.FLAG_SUCCESS;
                    _mainWnd.UpdateFwProcessChanged(_returnFlag, 100);
                }
                else if((str.IndexOf("Use") !=-1) && (_returnFlag != RETURN_FLAG.FLAG_UPDATING))
                {
                    if(_returnFlag != RETURN_FLAG.FLAG_COMPLETE)
                    {
                        _returnFlag = RETURN_FLAG.FLAG_READY;
                        _mainWnd.UpdateFwProcessChanged(_returnFlag, 0);
                    }
                }
            }
        }
    }
}
