/*
 * Wraps one selected Outlook object so callers can read its subject and attachments, save it and
 * release it without knowing its item type. The constructor tests the object against seven interop
 * item types in a fixed order and keeps it in the first matching field, leaving the rest null.
 * Every member then dispatches on whichever field is set. Connect builds one wrapper per selected
 * item and reads Subject or Attachments from it. In ImportMsg it calls SaveAs before
 * ReleaseComObject, because a released wrapper can no longer reach the object.
 */
using System;
using System.Reflection;
using Microsoft.Office.Interop.Outlook;

namespace DocumentumAddin
{
    public class OutlookItem
    {
        /// <summary>
        /// At most one of these seven fields is non-null, and all of them stay null when the
        /// constructor found no supported type.
        /// </summary>
        Microsoft.Office.Interop.Outlook.MailItem olMailItem = null;
        Microsoft.Office.Interop.Outlook.AppointmentItem olAppointmentItem = null;
        Microsoft.Office.Interop.Outlook.MeetingItem olMeetingItem = null;
        Microsoft.Office.Interop.Outlook.ReportItem olReportItem = null;
        Microsoft.Office.Interop.Outlook.RemoteItem olRemoteItem = null;
        Microsoft.Office.Interop.Outlook.TaskItem olTaskItem = null;
        Microsoft.Office.Interop.Outlook.TaskRequestItem olTaskRequestItem = null;

        /// <summary>
        /// The tests run in order and stop at the first match, so an object that passes several of
        /// these checks lands in the earliest one.
        /// </summary>
        public OutlookItem(Object newItem)
        {
            if (newItem is Microsoft.Office.Interop.Outlook.MailItem)
            {
                olMailItem = (Microsoft.Office.Interop.Outlook.MailItem)newItem;
            }
            else if (newItem is Microsoft.Office.Interop.Outlook.AppointmentItem)
            {
                olAppointmentItem = (Microsoft.Office.Interop.Outlook.AppointmentItem)newItem;
            }
            else if (newItem is Microsoft.Office.Interop.Outlook.MeetingItem)
            {
                olMeetingItem = (Microsoft.Office.Interop.Outlook.MeetingItem)newItem;
            }
            else if (newItem is Microsoft.Office.Interop.Outlook.ReportItem)
            {
                olReportItem = (Microsoft.Office.Interop.Outlook.ReportItem)newItem;
            }
            else if (newItem is Microsoft.Office.Interop.Outlook.RemoteItem)
            {
                olRemoteItem = (Microsoft.Office.Interop.Outlook.RemoteItem)newItem;
            }
            else if (newItem is Microsoft.Office.Interop.Outlook.TaskItem)
            {
                olTaskItem = (Microsoft.Office.Interop.Outlook.TaskItem)newItem;
            }
            else if (newItem is Microsoft.Office.Interop.Outlook.TaskRequestItem)
            {
                olTaskRequestItem = (Microsoft.Office.Interop.Outlook.TaskRequestItem)newItem;
            }
            else
            {
                Type objType = newItem.GetType();
                // No field matched, so the MessageClass property is read by late binding through
                // reflection to name the item in the message, and the wrapper stays empty. A null
                // argument throws at GetType before any message is shown.
                string strType = (string)objType.InvokeMember("MessageClass", BindingFlags.GetProperty, null, newItem, null);
                System.Windows.Forms.MessageBox.Show(strType + "is not supported. \n Please contact your administrator.");
            }

        }

        public string Subject
        {
            // Returns the stored item's subject, or "" when the wrapper is empty; in that case
            // ImportMsg falls back to its default file name.
            get
            {
                if (olMailItem != null)
                {
                    return olMailItem.Subject;
                }
                else if (olAppointmentItem != null)
                {
                    return olAppointmentItem.Subject;
                }
                else if (olMeetingItem != null)
                {
                    return olMeetingItem.Subject;
                }
                else if (olReportItem != null)
                {
                    return olReportItem.Subject;
                }
                else if (olRemoteItem != null)
                {
                    return olRemoteItem.Subject;
                }
                else if (olTaskItem != null)
                {
                    return olTaskItem.Subject;
                }
                else if (olTaskRequestItem != null)
                {
                    return olTaskRequestItem.Subject;
                }
                else return "";
            }

        }
        public Attachments Attachments
        {
            // Returns the stored item's live Attachments collection, or null when the wrapper is
            // empty. FillAttachmentList indexes this collection from 1 up to Count, because
            // Outlook collections are 1-based.
            get
            {
                if (olMailItem != null)
                {
                    return olMailItem.Attachments;
                }
                else if (olAppointmentItem != null)
                {
                    return olAppointmentItem.Attachments;
                }
                else if (olMeetingItem != null)
                {
                    return olMeetingItem.Attachments;
                }
                else if (olReportItem != null)
                {
                    return olReportItem.Attachments;
                }
                else if (olRemoteItem != null)
                {
                    return olRemoteItem.Attachments;
                }
                else if (olTaskItem != null)
                {
                    return olTaskItem.Attachments;
                }
                else if (olTaskRequestItem != null)
                {
                    return olTaskRequestItem.Attachments;
                }
                else return null;
            }

        }


        /// <summary>
        /// Releases the runtime callable wrapper of whichever field is set. The field itself is not
        /// cleared, so this instance must not be used after the call.
        /// </summary>
        public void ReleaseComObject()
        {
            if (olMailItem != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(olMailItem);
            }
            if (olAppointmentItem != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(olAppointmentItem);
            }
            if (olMeetingItem != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(olMeetingItem);
            }
            if (olReportItem != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(olReportItem);
            }
            if (olRemoteItem != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(olRemoteItem);
            }
            if (olTaskItem != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(olTaskItem);
            }
            if (olTaskRequestItem != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(olTaskRequestItem);
            }
        }
        /// <summary>
        /// Passes the path and format straight to the stored item's SaveAs. The checks are
        /// independent ifs, but at most one field is set, so at most one save runs. An empty
        /// wrapper saves nothing and raises no error. ImportMsg passes in a path from
        /// GetAvailableFileName together with olMSG.
        /// </summary>
        public void SaveAs(string strFileName, Microsoft.Office.Interop.Outlook.OlSaveAsType olType)
        {
            if (olMailItem != null)
            {
                olMailItem.SaveAs(strFileName, olType);
            }
            if (olAppointmentItem != null)
            {
                olAppointmentItem.SaveAs(strFileName, olType);
            }
            if (olMeetingItem != null)
            {
                olMeetingItem.SaveAs(strFileName, olType);
            }
            if (olReportItem != null)
            {
                olReportItem.SaveAs(strFileName, olType);
            }
            if (olRemoteItem != null)
            {
                olRemoteItem.SaveAs(strFileName, olType);
            }
            if (olTaskItem != null)
            {
                olTaskItem.SaveAs(strFileName, olType);
            }
            if (olTaskRequestItem != null)
            {
                olTaskRequestItem.SaveAs(strFileName, olType);
            }
        }
    }
}
