using System;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DocumentumAddin
{
    /// <summary>
    /// Holds one wrapped item for list display, showing its subject.
    /// </summary>
    public class myMessage
    {
        /// <summary>
        /// Outlook item which is embedded in the myMessage class
        /// </summary>
        private OutlookItem objMessage = null;

        public myMessage(OutlookItem myMessage)
        {
            this.objMessage = myMessage;
        }
        public OutlookItem getMessage()
        {
            return objMessage;
        }
        /// <summary>
        /// Overloads the ToString method of the myMessage class.
        /// We set it to display the message subject instead of type name.
        /// </summary>
        /// <returns>String representing the message subject.</returns>
        public override string ToString()
        {
            // Returns the subject without invalid file-name characters. Any failure, a null
            // subject included, gives "", so displaying the item never throws.
            try
            {
                return Utils.RemoveInvalidFileNameChars(objMessage.Subject);

            }
            catch
            {
                return "";
            }
        }


    }
}
