/*
 * Static helpers for the speech components. They give the connection string of the local
 * user-cache database and show an open-file dialog. They also append wave or recognition-result
 * extensions to names and look up semantic attribute values by name.
 */
using System;
using SpeechMagic.Interop.SmIa;
using Velneto.RISr2.r2Common.Reporting;

namespace Velneto.RISr2.r2SmControl
{
	public class Helper
	{
		/// <summary>
		/// Built once when the class is first used, so a later change to ReportingSMUserCachePath
		/// does not change this string.
		/// </summary>
		public static String SMUserCacheConnectionString = "Provider=Microsoft.SQLSERVER.CE.OLEDB.3.5;Data Source=" + ReportingSettings.ReportingSMUserCachePath + "\\IA_PERSISTENT_OBJECTS.sdf;";
 
		public static string FetchFileToOpen(string filemask)
		{		
            return FetchFileToOpen("Interactive Documents", filemask);
		}

        public static string FetchFileToOpen(string fileTypes, string filemask)
        {
            using (System.Windows.Forms.OpenFileDialog openDlg = new System.Windows.Forms.OpenFileDialog())
            {
                // Example: "Interactive Documents" with mask "*.xml" gives "Interactive Documents
                // (*.xml)|*.xml|All files (*.*)|*.*".
                openDlg.Filter = String.Format("{0} ({1})|{1}|All files (*.*)|*.*", fileTypes, filemask);
                openDlg.FilterIndex = 0;
                openDlg.RestoreDirectory = true;
                openDlg.FileName = filemask;

                // Cancelling returns an empty string rather than null.
                if (openDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return "";

                return openDlg.FileName;
            }
        }
	  
		public static string GetWaveFilename(string filename)
		{
			filename += ".wav";
			return filename;
		}
		public static string GetSrrName(string filename)
		{
			filename += ".srr";
			return filename;
		}
		/// <summary>
		/// Returns the value of the first attribute whose name matches ignoring case, or null when
		/// none matches.
		/// </summary>
		public static object GetAttributeValue(string name, SSemanticAttribute[] semanticAttributes)
		{
			foreach(SSemanticAttribute attr in semanticAttributes)
			{
				if (String.Compare(attr.name, name, true) == 0)
					return attr.value;
			}
			return null;
		}
	}
}
