// Stand-in for the office interop assembly that Office installs: the ribbon interfaces that
// Outlook asks an add-in for.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    [ComImport, Guid("0B09863C-A5E2-4F02-A2C8-E6F85968202C"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    /// <summary>
    /// The ribbon control that Outlook hands to an onAction callback.
    /// </summary>
    [ComImport, Guid("18635F3A-033D-43D7-980E-9814F7384078"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IRibbonControl
    {
    }
}
