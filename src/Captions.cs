using Microsoft.Office.Core;
using Microsoft.Win32;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using NotesDocument = Microsoft.Office.Interop.Outlook;

namespace DocumentumAddin
{
    /// <summary>
    /// Resource lookups for the configured language. Every text lookup uses the thread's UI culture
    /// at the moment of the call.
    /// </summary>
    public class Captions
    {
        private static System.Resources.ResourceManager _RSM;

        private static System.Resources.ResourceManager RSM
        {
            get
            {
                if (_RSM == null)
                {
                    //Localization.
                    System.Globalization.CultureInfo culture =
                        new System.Globalization.CultureInfo(Utils.LangCode);

                    // GetString without a culture argument uses the thread's CurrentUICulture.
                    // This setting happens only on the first access and only on that thread, so
                    // lookups made later from another thread may use a different culture.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = culture;

                    _RSM = new System.Resources.ResourceManager("DocumentumAddin.Res.Resource1",
                        System.Reflection.Assembly.GetExecutingAssembly());
                }

                return _RSM;
            }
        }

        public static string GetString(string code)
        {
            return RSM.GetString(code);
        }
    }
}
