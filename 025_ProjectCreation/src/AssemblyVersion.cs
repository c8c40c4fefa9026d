internal class AssemblyVersion
{
	public const string kCopyright = "Copyright 1974 to current year.  MELNOVO Solutions Limited and its subsidiaries. All rights reserved.";

	public const string kProductName = "Melnovo.Pdms.ProjectCreation";

	public const string kDescription = "Project Creation Wizard .NET Interface";

	public const string kCompanyName = "MELNOVO Solutions Limited";

	public const string kFileVersion = "12.1.4.0";

	public const string kAssemblyVersion = "12.1.4.0";
}
