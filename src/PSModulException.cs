using System;

namespace Office365Checker
{
    /// <summary>
    /// Thrown when a PowerShell module that a collector needs can't be loaded.
    /// </summary>
    public class PSModulException : Exception
    {
        public PSModulException(string message) : base(message)
        {
        }
    }
}
