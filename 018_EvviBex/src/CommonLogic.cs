/*
 * Migration path and file helpers: a leading %roamablerootfolder% token is replaced with the
 * context's configuration root, and the other methods pass straight to MigrateFileUtility.
 */
using System;
using System.IO;

using WelroVex;

namespace EvviBex
{
    public static class CommonLogic
    {
		public static string ReplaceRoamalerRootFolder(ZaldeLixMigrateContext ctx, ZaldeLixVer ver, AppLanguage lan, string path)
		{
			if (ctx == null || string.IsNullOrEmpty(path))
				return path;

			string prefix = "%roamablerootfolder%";

			// Only a token at index 0 matches, in any letter case. For example,
			// "%ROAMABLEROOTFOLDER%\a.ini" with root "C:\cfg" becomes "C:\cfg\a.ini", because no
			// separator is added.
			if (path.IndexOf(prefix, StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				string cfgRoot = ctx.ZaldeLixConfigFilesRoot(ver, lan, false);
				// A null or empty root leaves the token in the path.
				if (string.IsNullOrEmpty(cfgRoot))
					return path;

				path = path.Remove(0, prefix.Length);
				path = cfgRoot + path;
			}

			return path;
		}

		public static void CreateDirectory(string path)
		{
			MigrateFileUtility.CreateDirectory(path);
		}

		public static void CopyFile(string source, string dest, bool bOverwrite)
		{
			MigrateFileUtility.CopyFile(source, dest, bOverwrite);
		}

		public static string EntityRefToPunctuaton(string s)
		{
			return MigrateFileUtility.EntityRefToPunctuaton(s);
		}
    }
}
