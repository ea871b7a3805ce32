using System.Windows.Forms;
using System.IO;
using System.Net.Security;
using Microsoft.Win32;

namespace PSTConverterWizard
{
	/// <summary>
	/// MainWindow class used for migration.
	/// </summary>
	public partial class MainWindow : System.Windows.Forms.Form
	{
		#region Logs

		/// <summary> 
		/// This method will records logs according to action performed.
		/// </summary>
		private void WriteLogs(string strTextToLog)
		{
			// Any failure here, such as a missing installation path or a locked log file, is
			// swallowed, so logging never stops the action being recorded.
			try
			{
				StreamWriter objSW;
				FileStream objFileStream = null;

				FileInfo objFileInfo = new FileInfo(strInstallationPath + @"\PSTMigratorlog.txt");

				if (objFileInfo.Exists == false)
				{
					objFileStream = objFileInfo.Create();
				}
				else
				{
					// Append mode keeps earlier entries and adds this line at the end of the file.
					objFileStream = new FileStream(strInstallationPath + @"\PSTMigratorlog.txt", FileMode.Append);
				}

				objSW = new StreamWriter(objFileStream);
				objSW.WriteLine(strTextToLog);

				// Closing the writer flushes the line and releases the file for the next call.
				objSW.Close();
			}
			catch
			{
			}
		}
		#endregion
	}
}
