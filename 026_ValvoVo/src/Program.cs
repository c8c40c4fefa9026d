using System;
using System.Windows.Forms;

namespace ValvoVo
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            LORVATECSyncApp app = LORVATECSyncApp.Instance;
            if (app == null)
                return;
            
            // A false result ends the program before IntializeApp runs, so no Run entry is written
            // and no earlier instance is asked to exit.
            if (false == AnalyseParameter(args, app))
                return;
            try
            {
                if (false == app.IntializeApp())
                    return;
                app.Run();
            }
            catch (System.Exception)
            {
                // Exceptions from IntializeApp (missing parameters or a missing WelroVex.exe)
                // and from Run end the program with no message, and FinalizeApp still runs.
                ;
            }
            finally
            {
                app.FinalizeApp();
            }
        }

        /*--------------------------------------------------------------------------------------*/
        private static bool AnalyseParameter(string[] param, LORVATECSyncApp theApp)
        {
            // With no arguments the defaults stand, so IntializeApp then throws for the missing
            // language and path.
            if (null == param || param.Length <= 0)
                return true;

            string strParamString = param[0];
            if (string.IsNullOrEmpty(strParamString))
                return false;

            // Only args[0] is read, because the Run entry passes every option inside one pair of
            // quotes. It splits at each '/' that starts an option name, so "/language en /path D:\Sync"
            // gives "", "language en" and "path D:\Sync", and a value such as /srv or /tmp/x may hold '/'.
            string[] strParams = System.Text.RegularExpressions.Regex.Split(strParamString, @"(?:^|\s)/(?=(?:language|path|product|version) )",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            foreach (string strP in strParams)
            {
                if (string.IsNullOrEmpty(strP))
                    continue;

                int pos = strP.IndexOf(' ');
                // A segment with no space between name and value rejects the whole line.
                if (pos < 0)
                    return false;
                
                string varName = strP.Substring(0, pos);
                string varValue = strP.Substring(pos + 1);
                if (false == SetParamterValue(varName, varValue, theApp))
                    return false;
            }
            return true;
        }

        private static bool SetParamterValue(string paramterName, string value, LORVATECSyncApp app)
        {
            if (null == app)
                return false;

            // An empty name or value is skipped rather than rejected, and unknown names are
            // ignored.
            if (string.IsNullOrEmpty(paramterName) ||
                string.IsNullOrEmpty(value))
                return true;

            if (paramterName.StartsWith("/"))
                paramterName = paramterName.TrimStart('/');

            // must be named to the same as that defined in LORVATECSync.cs
            if (paramterName.Equals("language", StringComparison.CurrentCultureIgnoreCase))
            {
                if (!string.IsNullOrEmpty(value))
                    value = value.Trim(' ');
                app.LanguageDesc = value;
            }
            else if (paramterName.Equals("path", StringComparison.CurrentCultureIgnoreCase))
            {
                if (!string.IsNullOrEmpty(value))
                    value = value.Trim(' ').Trim('"');
                app.SyncLocalRootPath = value;
            }
            else if (paramterName.Equals("product", StringComparison.CurrentCultureIgnoreCase))
            {
                if (!string.IsNullOrEmpty(value))
                    value = value.Trim(' ');
                app.ProductName = value;
            }
            else if (paramterName.Equals("version", StringComparison.CurrentCultureIgnoreCase))
            {
                if (!string.IsNullOrEmpty(value))
                    value = value.Trim(' ');
                app.YearVersion = value;
            }

            return true;
        }
    }
}
