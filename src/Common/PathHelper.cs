/*
 * Converts paths between the Windows form with backslashes and a forward-slash long form with a
 * //?/ prefix, which GetProperPath produces when toLocal is false. GetRemainder uses GetProperPath
 * to strip a root from a path. Combine and GetFolderName pick the separator by whether the path
 * starts with a slash. The class also reads Explorer's hidden-file settings from the current
 * user's registry, and maps error codes and folder types to localized text.
 */
using System;
using System.IO;
using RalleVan.Models;
using RalleVan.Localization;
using System.Windows;


namespace RalleVan.Common
{
	public static class PathHelper
	{
		/// <summary>
		/// Example: C:\Docs becomes //?/C:/Docs/. An existing prefix is not added twice, and the
		/// trailing slash is added only when missing.
		/// </summary>
		public static string ToLongFolderPath(string windowsPath)
		{
			windowsPath = windowsPath.Replace(@"\", @"/");

			if (!windowsPath.StartsWith("//?/", StringComparison.Ordinal))
			{
				windowsPath = @"//?/" + windowsPath;
			}
			if (!windowsPath.EndsWith("/"))
				windowsPath = windowsPath + '/';

			return windowsPath;
		}

		/// <summary>
		/// Works like ToLongFolderPath but adds no trailing slash, so C:\a.txt becomes
		/// //?/C:/a.txt.
		/// </summary>
		public static string ToLongFilePath(string windowsPath)
		{
			windowsPath = windowsPath.Replace(@"\", @"/");

			if (!windowsPath.StartsWith("//?/", StringComparison.Ordinal))
			{
				windowsPath = @"//?/" + windowsPath;
			}

			return windowsPath;
		}
		/// <summary>
		/// Reverses the long form: //?/C:/Docs/ becomes C:\Docs\, keeping any trailing separator. A
		/// path without the prefix only has its slashes turned into backslashes.
		/// </summary>
		public static string FromLongPath(string longPath)
		{
			if (longPath.StartsWith("//?/", StringComparison.Ordinal))
			{
				longPath = longPath.Substring(4);
			}
			longPath = longPath.Replace("/", @"\");
			return longPath;
		}

		/// <summary>
		/// Returns the last segment: C:\a\b\ gives b, and //?/C:/x/y gives y. The first character
		/// picks the separator searched for. If none is found, LastIndexOf gives -1 and the whole
		/// string comes back. An empty path or a lone slash returns /.
		/// </summary>
		public static string GetFolderName(string path)
		{
			if (path == "" || path == "/")
				return "/";

			if (path.EndsWith("/") || path.EndsWith("\\"))
				path = path.Substring(0, path.Length - 1);

			var lastIdx = path[0] == '/' ? path.LastIndexOf('/') : path.LastIndexOf('\\');

			return path.Substring(lastIdx + 1);
		}


		/// <summary>
		/// Strips the normalized root from the normalized path and ends the result with the target
		/// side's separator. Example with toLocal true: root C:\Data and path C:\Data\Sub give
		/// C:\Data\Sub\ minus seven characters, which is \Sub\. bSkipNullCheck keeps an empty root
		/// empty instead of turning it into /.
		/// </summary>
		public static string GetRemainder(string root, string path, bool toLocal)
		{
			string r = GetProperPath(root, toLocal, true);
			string p = GetProperPath(path, toLocal);
			// If the root text is not found in the path, nothing is stripped and the whole
			// normalized path is returned.
			if (!p.Contains(r))
				r = ""; //p is root

			if (toLocal)
			{
				if (!p.EndsWith(@"\"))
					p = p + @"\";
			}
			else
			{
				if (!p.EndsWith(@"/"))
					p = p + @"/";
			}
			// Removes r.Length characters from the start, so the root text is expected to begin
			// the path.
			return p.Substring(r.Length);
		}

		/// <summary>
		/// Normalizes toward the local form when toLocal is true (backslashes, no prefix),
		/// otherwise toward the //?/ slash form. An empty path becomes /, unless bSkipNullCheck is
		/// set, in which case it stays empty.
		/// </summary>
		public static string GetProperPath(string path, bool toLocal, bool bSkipNullCheck = false)
		{

			if (path == "")
			{
				if (!bSkipNullCheck)
					return "/";
				else
					return "";
			}

			if (path[0] == '/')
			{
				// A lone / is the root: it stays / for the slash form and becomes empty for the
				// local form.
				if (path.Length == 1)
					if (!toLocal)
						return "/";
					else
						return "";

				// A path with a single leading slash, such as /Music, is returned unchanged in
				// either direction.
				if (path[1] != '/')
				{
					return path;
				}

				// Example: //?/C:/x with toLocal gives C:\x. The length test requires something
				// after the prefix.
				if (toLocal && path.Length > 4 && path.Substring(0, 4) == "//?/")
				{
					string ret = path.Substring(4);
					ret = ret.Replace("/", "\\");
					return ret;
				}
				else if (!toLocal)
				{
					return path;
				}

			}
			else
			{
				// Toward the slash form, C:\a becomes //?/C:/a.
				if (!toLocal)
				{
					var apath = path.Replace("\\", "/");

					if (apath.Length < 5 || apath.Substring(0, 4) != "//?/")
					{
						apath = "//?/" + apath;
					}

					return apath;
				}
				return path;
			}
			// Reached only for a double-slash path going local that lacks the //?/ prefix or has
			// nothing after it. The case is traced and an empty string is returned.
			TraceTool.TTrace.Error.Send(string.Format("Unexpected Path to GetProperPath: {0}, toLocal: {1}", path, toLocal));
			return "";
		}

		/// <summary>
		/// Joins two parts with the separator chosen by f1's first character: C:\a and b give
		/// C:\a\b. No separator is added if either side already has one, and none is removed if
		/// both do. f1 must be non-empty because its first character is read.
		/// </summary>
		public static string Combine(string f1, string f2)
		{
			string retPath = f1;
			if (f1[0] == '/')
			{
				if (!f1.EndsWith("/") && !f2.StartsWith("/"))
					retPath = retPath + "/";
			}
			else
			{
				if (!f1.EndsWith(@"\") && !f2.StartsWith(@"\"))
					retPath = retPath + @"\";
			}
			retPath = retPath + f2;
			return retPath;
		}



		/// <summary>
		/// Reads Explorer's Hidden value under the current user's Advanced key. Only text equal to
		/// 1 reports hidden files as shown (false). A missing key or value, or any traced
		/// exception, leaves the default true.
		/// </summary>
		public static bool AreHiddenFilesHidden()
		{
			bool hiddenFilesAreHidden = true;
			try
			{
				Microsoft.Win32.RegistryKey myKey = Microsoft.Win32.Registry.CurrentUser;
				Microsoft.Win32.RegistryKey RegKey = myKey.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Advanced", false);

				if (RegKey != null)
				{
					object hidden = RegKey.GetValue("Hidden");
					if (hidden != null)
					{
						string hiddenValue = hidden.ToString();
						if (hiddenValue != null)
						{
							if (hiddenValue == "1")
							{
								hiddenFilesAreHidden = false;
							}
						}
					}
					RegKey.Close();
				}
			}
			catch (Exception ex)
			{
				TraceTool.TTrace.Error.Send(String.Format("Unexpected Error in AreSystemFilesHidden: {0}", ex.Message));
			}
			return hiddenFilesAreHidden;
		}

		/// <summary>
		/// Same pattern as AreHiddenFilesHidden, but reads ShowSuperHidden.
		/// </summary>
		public static bool AreSystemFilesHidden()
		{
			bool systemFilesAreHidden = true;
			try
			{
				Microsoft.Win32.RegistryKey myKey = Microsoft.Win32.Registry.CurrentUser;
				Microsoft.Win32.RegistryKey RegKey = myKey.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Advanced", false);

				if (RegKey != null)
				{
					object hidden = RegKey.GetValue("ShowSuperHidden");
					if (hidden != null)
					{
						string hiddenValue = hidden.ToString();
						if (hiddenValue != null)
						{
							if (hiddenValue == "1")
							{
								systemFilesAreHidden = false;
							}
						}
					}
					RegKey.Close();
				}
			}
			catch (Exception ex)
			{
				TraceTool.TTrace.Error.Send(String.Format("Unexpected Error in AreSystemFilesHidden: {0}", ex.Message));
			}
			return systemFilesAreHidden;
		}

		/// <summary>
		/// Maps an error code to the Text of a numbered language-dictionary entry. A code without a
		/// case gets a generic translated message with the number appended.
		/// </summary>
		public static string ErrorToText(int error)
		{
			string msg;
			switch (error)
			{
			case 18:            //splconst.SPLERR_NO_MORE_FILES
				msg = LanguageDictionary.Current.Translate<string>("158", "Text");
				break;
			case -1:            //splconst.SPLERR_EXCEPTION_RETURNED
				msg = LanguageDictionary.Current.Translate<string>("177", "Text");
				break;
			case -2:            //splconst.SPLERR_LOST_CONNECTION
				msg = LanguageDictionary.Current.Translate<string>("176", "Text");
				break;
			case -3:            //splconst.SPLERR_SERVER_NOT_READY
				msg = LanguageDictionary.Current.Translate<string>("175", "Text");
				break;
			case -4:            //splconst.SPLERR_SERVER_BUSY
				msg = LanguageDictionary.Current.Translate<string>("174", "Text");
				break;
			case -5:            //splconst.SPLERR_CANCELED
				msg = LanguageDictionary.Current.Translate<string>("173", "Text");
				break;
			case -2146893045:	//splconst.SPLERR_KEYSET_NOT_FOUND
				msg = LanguageDictionary.Current.Translate<string>("172", "Text");
				break;
			case 5:				//splconst.SPLERR_ACCESS_DENIED
				msg = LanguageDictionary.Current.Translate<string>("156", "Text");
				break;
			case 2:           //splconst.SPLERR_FILE_EXISTS
				msg = LanguageDictionary.Current.Translate<string>("154", "Text");
				break;
			case 3:          //splconst.SPLERR_FILE_ = explicitly deleted;
				msg = LanguageDictionary.Current.Translate<string>("155", "Text");
				break;
			case 80:        //splconst.SPLERR_ALREADY_EXISTS
				msg = LanguageDictionary.Current.Translate<string>("162", "Text");
				break;
			case 87:       //splconst.SPLERR_INVALID_MODE
				msg = LanguageDictionary.Current.Translate<string>("163", "Text");
				break;
			case 170:       //splconst.SPLERR_DIR_NOT_EMPTY
				msg = LanguageDictionary.Current.Translate<string>("166", "Text");
				break;
			case 183:       //splconst.SPLERR_ALREADY_EXISTS
				msg = LanguageDictionary.Current.Translate<string>("167", "Text");
				break;
			case 21:        //splconst.SPLERR_DEVICE_NOT_READY
				msg = LanguageDictionary.Current.Translate<string>("159", "Text");
				break;
			case 31:            //splconst.SPLERR_HARD_ERROR
				msg = LanguageDictionary.Current.Translate<string>("160", "Text");
				break;
			case 32:           //splconst.SPLERR_SHARING_VIOLATION
				msg = LanguageDictionary.Current.Translate<string>("161", "Text");
				break;
			case 112:           //splconst.SPLERR_DISK_FULL
				msg = LanguageDictionary.Current.Translate<string>("164", "Text");
				break;
			case 8:           //splconst.SPLERR_NOT_DOS_DISK
				msg = LanguageDictionary.Current.Translate<string>("157", "Text");
				break;
			case 1223:   //splconst.SPLERR_OPERATION_CANCELED
				msg = LanguageDictionary.Current.Translate<string>("169", "Text");
				break;
			case 997:  //splconst.SPLERR_IO_PENDING
				msg = LanguageDictionary.Current.Translate<string>("168", "Text");
				break;
			case 121:         //splconst.SPLERR_TIMED_OUT
				msg = LanguageDictionary.Current.Translate<string>("165", "Text");
				break;
			case 1244:  //splconst.SPLERR_NOT_LOGGED_ON
				msg = LanguageDictionary.Current.Translate<string>("170", "Text");
				break;
			case 10057:  //splconst.SPLERR_NOT_CONNECTED
				msg = LanguageDictionary.Current.Translate<string>("171", "Text");
				break;
			default:
				msg = LanguageDictionary.Current.Translate<string>("178", "Text") + error.ToString();
				break;
			}
			return msg;
		}

		/// <summary>
		/// Types without a case fall back to the initial entry, the same one Other uses.
		/// </summary>
		public static string getFolderTypeName(FolderModel.FolderTypes ftype)
		{
			string strFolderType = LanguageDictionary.Current.Translate<string>("14", "Text"); //"File";

			switch (ftype)
			{
			case FolderModel.FolderTypes.Documents:
				strFolderType = LanguageDictionary.Current.Translate<string>("13", "Text");
				break;
			case FolderModel.FolderTypes.Music:
				strFolderType = LanguageDictionary.Current.Translate<string>("11", "Text");
				break;
			case FolderModel.FolderTypes.Other:
				strFolderType = LanguageDictionary.Current.Translate<string>("14", "Text");
				break;
			case FolderModel.FolderTypes.Pictures:
				strFolderType = LanguageDictionary.Current.Translate<string>("10", "Text");
				break;
			case FolderModel.FolderTypes.Video:
				strFolderType = LanguageDictionary.Current.Translate<string>("12", "Text");
				break;
			}
			return strFolderType;
		}

		/// <summary>
		/// Video and Videos share one entry, and / maps like Other. Names without a case are
		/// returned untranslated, unlike getFolderTypeName's fallback.
		/// </summary>
		public static string getTranslatedFolderType(string ftype)
		{
			string strFolderType = LanguageDictionary.Current.Translate<string>("14", "Text"); //"File";

			switch (ftype)
			{
			case "Documents":
				strFolderType = LanguageDictionary.Current.Translate<string>("13", "Text");
				break;
			case "Music":
				strFolderType = LanguageDictionary.Current.Translate<string>("11", "Text");
				break;
			case "Other":
				strFolderType = LanguageDictionary.Current.Translate<string>("14", "Text");
				break;
			case "/":
				strFolderType = LanguageDictionary.Current.Translate<string>("14", "Text");
				break;
			case "Pictures":
				strFolderType = LanguageDictionary.Current.Translate<string>("10", "Text");
				break;
			case "Video":
				strFolderType = LanguageDictionary.Current.Translate<string>("12", "Text");
				break;
			case "Videos":
				strFolderType = LanguageDictionary.Current.Translate<string>("12", "Text");
				break;
			default:
				return ftype;
			}
			return strFolderType;
		}
	}
}
