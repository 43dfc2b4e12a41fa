using Microsoft.Office.Core;
using Microsoft.Win32;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DocumentumAddin
{
    /// <summary>
    /// Resource lookups for the configured language, on whichever thread the lookup is made.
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

                    // This setting happens only on the first access and only on that thread;
                    // GetString passes the configured culture itself, so every thread gets it.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = culture;

                    _RSM = new System.Resources.ResourceManager("DocumentumAddin.Res.Resource1",
                        System.Reflection.Assembly.GetExecutingAssembly());
                }

                return _RSM;
            }
        }

        public static string GetString(string code)
        {
            return RSM.GetString(code, System.Globalization.CultureInfo.GetCultureInfo(Utils.LangCode));
        }
    }
}
