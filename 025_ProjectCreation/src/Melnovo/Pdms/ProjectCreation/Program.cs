namespace Melnovo.Pdms.ProjectCreation
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Start of the tool that PdmsImport's ep3dproject.bat runs as PelrilinProjectCreation.exe "folder":
	/// it opens the existing projects of the register that melnovo_Projects_list points at.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(new FrmExistingProject());
		}
	}
}
