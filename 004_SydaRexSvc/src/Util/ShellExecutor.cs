/*
 * Wraps one PowerShell instance, created in the constructor and released in Dispose, so callers
 * use it inside a using block. One overload runs a command with positional arguments and reports
 * whether it ran without an exception. The other keeps the matching output lines in a caller's
 * list. Both overloads add commands to the same instance, and the callers shown create a new
 * executor for each command. Exceptions are logged as errors and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace SydaRex.Svc.Util
{
    public class ShellExecutor : IDisposable
    {
        PowerShell shell = null;
        public ShellExecutor()
        {
            shell = PowerShell.Create();
        }

        public void Dispose()
        {
            if (shell != null)
            {
                shell.Dispose();
            }
        }

        /// <summary>
        /// Returns true only when cmd is non-empty and Invoke completes without throwing; output
        /// objects are discarded. For example, cmd "Stop-Service", empty paras and args ["X"] run
        /// "Stop-Service X" and return true.
        /// </summary>
        public bool RunShell(string cmd, IList<string> paras, IList<string> args)
        {
            NortazoEventLog.LogInfo("ShellExecutor::RunShell() cmd:" + cmd);
            bool results = false;
            try
            {
                // A null or empty cmd skips everything, and the method returns false.
                if (!string.IsNullOrEmpty(cmd))
                {
                    shell.AddCommand(cmd);

                    if (paras!= null && paras.Count > 0)
                    {
                        foreach (var para in paras)
                        {
                            // Each entry is passed to the command as written, e.g. "/Service".
                            shell.AddArgument(para);
                        }
                    }

                    // Args are added after paras, so positional binding sees all paras entries
                    // first.
                    if (args != null && args.Count > 0)
                    {
                        foreach (var arg in args)
                        {
                            shell.AddArgument(arg);
                        }
                    }

                    shell.Invoke();
                    results = true;
                }
            }
            catch (Exception e)
            {
                NortazoEventLog.LogError("ShellExecutor::RunShell() Exception:" + e.Message);
                NortazoEventLog.LogError("ShellExecutor::Stack:" + e.StackTrace);
            }

            return results;
        }
        /// <summary>
        /// Appends to results only the output lines containing "Nortazo"; nothing runs when cmd is
        /// empty or results is null.
        /// </summary>
        public void RunShell(string cmd, string para, IList<string> results)
        {
            try
            {
                if (!string.IsNullOrEmpty(cmd) && results!=null)
                {
                    shell.AddCommand(cmd);

                    if (!string.IsNullOrEmpty(para))
                    {
                        // AddParameter with only a name adds it as a switch parameter with no
                        // value.
                        shell.AddParameter(para);
                    }

                    var tmpResults = shell.Invoke();
                    if (tmpResults != null && tmpResults.Count > 0)
                    {
                        foreach (var obj in tmpResults)
                        {
                            // Each output object is compared by its ToString form, and only lines
                            // containing the fixed marker are kept.
                            if (obj.ToString().Contains("Nortazo"))
                            {
                                results.Add(obj.ToString());
                                NortazoEventLog.LogInfo("ShellExecutor::RunShell() Obj:" + obj.ToString());
                            }
                        }
                    }
                    // The count includes any entries the caller had put in the list before this
                    // call.
                    NortazoEventLog.LogInfo("ShellExecutor::RunShell() ResultsCount:" + results.Count);

                }
            }
            catch (Exception e)
            {
                NortazoEventLog.LogError("ShellExecutor::RunShell() Exception:" + e.Message);
                NortazoEventLog.LogError("ShellExecutor::RunShell() Stack:" + e.StackTrace);
            }
        }
    }
}
