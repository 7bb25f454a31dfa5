// Stand-in for Microsoft.Office.Interop.Excel: Microsoft Excel is not available here, so starting
// the automation (creating the application) throws a COMException.

using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The Excel application.</summary>
    public interface Application
    {
        /// <summary>The open workbooks.</summary>
        Workbooks Workbooks { get; }
    }

    /// <summary>The Excel application class; creating one throws, as Excel is not available here.</summary>
    public class ApplicationClass : Application
    {
        /// <summary>Throws a COMException: Microsoft Excel is not available on this machine.</summary>
        public ApplicationClass()
        {
            throw new COMException("Microsoft Excel is not available on this machine: Excel automation cannot start.",
                unchecked((int)0x80040154));
        }

        /// <summary>Whether Excel shows prompts and alerts.</summary>
        public bool DisplayAlerts { get; set; }

        /// <summary>The open workbooks.</summary>
        public Workbooks Workbooks { get; }
    }
}
