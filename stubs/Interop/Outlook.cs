// Stand-in for the Microsoft.Office.Interop.Outlook assembly that Office installs: the Outlook
// COM interfaces that the add-in uses, with only the members that it calls.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Outlook's OlSaveAsType also lists other formats, such as plain text, RTF, HTML and vCard;
    /// this stub keeps only olMSG, which has the same value 3 as in Outlook.
    /// </summary>
    public enum OlSaveAsType
    {
        olMSG = 3
    }

    /// <summary>
    /// Outlook's OlAttachmentType also has by-reference, embedded-item and OLE kinds; this stub
    /// keeps only olByValue, which has Outlook's value 1.
    /// </summary>
    public enum OlAttachmentType
    {
        olByValue = 1
    }

    [ComImport, Guid("184AA39D-C473-469D-9029-682485D90053"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Application
    {
        Explorer ActiveExplorer();
    }

    [ComImport, Guid("A1CCF03C-6E29-4713-A0E2-D0ED232028AE"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Explorer
    {
        Selection Selection { get; }
    }

    /// <summary>
    /// The selected items, 1-based.
    /// </summary>
    [ComImport, Guid("A85C7723-E090-48A6-A738-2D1FE2C44725"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Selection
    {
        int Count { get; }
        object this[int Index] { get; }
    }

    /// <summary>
    /// An item's attachments, 1-based.
    /// </summary>
    [ComImport, Guid("747AE2B5-D421-4D5A-ACEC-ADEE9D05E1B3"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Attachments
    {
        int Count { get; }
        Attachment this[int Index] { get; }
    }

    [ComImport, Guid("FDF3AD44-C9F7-4499-97AA-58914E1ED534"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Attachment
    {
        string FileName { get; }
        OlAttachmentType Type { get; }
        PropertyAccessor PropertyAccessor { get; }
        void SaveAsFile(string Path);
    }

    [ComImport, Guid("A2BB6762-FB7C-4837-A0B9-247216A1807D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface PropertyAccessor
    {
        dynamic GetProperty(string SchemaName);
    }

    [ComImport, Guid("472C99B2-13A5-4763-A2BE-956B1C6AE58F"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface MailItem
    {
        string Subject { get; }
        Attachments Attachments { get; }
        void SaveAs(string Path, OlSaveAsType Type);
    }

    [ComImport, Guid("F20FCEBC-44CB-49E3-AF7D-84338D5F6DA2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface AppointmentItem
    {
        string Subject { get; }
        Attachments Attachments { get; }
        void SaveAs(string Path, OlSaveAsType Type);
    }

    [ComImport, Guid("4CFF7BAB-3307-47C4-8C5B-1E10AA79AE99"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface MeetingItem
    {
        string Subject { get; }
        Attachments Attachments { get; }
        void SaveAs(string Path, OlSaveAsType Type);
    }

    [ComImport, Guid("1513F7A1-116D-40E6-B024-E94426F04CA6"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ReportItem
    {
        string Subject { get; }
        Attachments Attachments { get; }
        void SaveAs(string Path, OlSaveAsType Type);
    }

    [ComImport, Guid("96BDC8FF-0D2C-4249-9392-1EE34FFD6C47"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface RemoteItem
    {
        string Subject { get; }
        Attachments Attachments { get; }
        void SaveAs(string Path, OlSaveAsType Type);
    }

    [ComImport, Guid("DE59C2B3-188C-4A00-AD1C-28F5FA62C5D3"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface TaskItem
    {
        string Subject { get; }
        Attachments Attachments { get; }
        void SaveAs(string Path, OlSaveAsType Type);
    }

    [ComImport, Guid("8D0B53AF-F6DF-4057-844C-8FA05579F419"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface TaskRequestItem
    {
        string Subject { get; }
        Attachments Attachments { get; }
        void SaveAs(string Path, OlSaveAsType Type);
    }
}
