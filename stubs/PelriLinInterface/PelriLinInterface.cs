// Stand-in for the plant-design host's interface (PELRILIN) that the BraneVio launcher calls.
// It keeps the projects that the launcher adds, creates, uploads and downloads in memory, and
// creates project folders on disk. It holds no user or MySQL accounts, so user and password
// checks fail and no modules or design libraries are offered; it decrypts no password. Its
// licence gate CanUsePelrilin always refuses, so the 3D plant module and the database manager
// are never started.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;

public static class PelriLinInterface
{
    private class Project
    {
        public string Number;
        public string Name;
        public string Path;
    }

    private static readonly List<Project> localProjects = new List<Project>();
    private static readonly Dictionary<string, List<Project>> serverProjects = new Dictionary<string, List<Project>>();

    /// <summary>
    /// The PELRILIN environment folder (it holds sys\CurrentProject.ini and sys\mysqlIpPort.ini):
    /// PELRILIN_ENV when set, else the launcher's folder.
    /// </summary>
    public static string getPelrilinEnv()
    {
        string env = Environment.GetEnvironmentVariable("PELRILIN_ENV");
        return string.IsNullOrEmpty(env) ? AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar) : env;
    }

    /// <summary>
    /// The host's password decryption is not here: nothing is decrypted and the result is empty.
    /// </summary>
    public static string DecryptPelrilinPassword(string encrypted)
    {
        return string.Empty;
    }

    /// <summary>
    /// The local projects' numbers and folders.
    /// </summary>
    public static (List<string>, List<string>) GetPelrilinProjects()
    {
        return (localProjects.Select(p => p.Number).ToList(), localProjects.Select(p => p.Path).ToList());
    }

    public static List<string> GetPelrilinProjectUsers(string projectName)
    {
        return new List<string>();
    }

    public static bool ValidateUserPassword(string userName, string password)
    {
        return false;
    }

    public static List<string> GetPelrilinAvailableModules(string projectName, string userName, string password)
    {
        return new List<string>();
    }

    public static List<string> GetPelrilinAvailableDesignLibs(string projectName, string userName, string moduleName)
    {
        return new List<string>();
    }

    /// <summary>
    /// The host's licence gate: refused here, always.
    /// </summary>
    public static bool CanUsePelrilin()
    {
        return false;
    }

    public static void StartZWCADEP3DPlant(string projectName, string userName, string password, string moduleName, string designLibrary)
    {
        throw new InvalidOperationException("PelriLinInterface stand-in: the 3D plant module is not here.");
    }

    public static void StartPelrilinDbManager(string projectName, string userName, string password, string moduleName, string designLibrary)
    {
        throw new InvalidOperationException("PelriLinInterface stand-in: the database manager is not here.");
    }

    public static void AddPelrilinLocalProject(string projectNumber, string projectName, string projectPath)
    {
        AddLocal(projectNumber, projectName, projectPath);
    }

    public static void CreatePelrilinLocalProject(string projectNumber, string projectName, string projectPath)
    {
        Directory.CreateDirectory(System.IO.Path.Combine(projectPath, projectNumber));
        AddLocal(projectNumber, projectName, System.IO.Path.Combine(projectPath, projectNumber));
    }

    public static List<string> GetPelrilinMysqlProjects(string ip, string port)
    {
        return Server(ip, port).Select(p => p.Number).ToList();
    }

    /// <summary>
    /// Registers the server project serverProject locally under a new number and name, cached in
    /// projectPath.
    /// </summary>
    public static void AddPelrilinMysqlProject(string serverProject, string projectNumber, string projectName, string projectPath, string ip, string port)
    {
        if (Server(ip, port).Any(p => p.Number == serverProject))
        {
            AddLocal(projectNumber, projectName, projectPath);
        }
    }

    /// <summary>
    /// True when a MySQL server answers on ip:port.
    /// </summary>
    public static bool ValidateMysqlIpPort(string ip, string port)
    {
        try
        {
            using (TcpClient client = new TcpClient())
            {
                return client.ConnectAsync(ip, int.Parse(port)).Wait(3000) && client.Connected;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// The stand-in holds no MySQL accounts, so no password is accepted.
    /// </summary>
    public static bool ValidateMysqlUserPassword(string ip, string port, string password)
    {
        return false;
    }

    public static bool CanCreatePelrilinMysqlProject(string projectNumber, string projectName, string projectPath, string ip, string port, string password)
    {
        return !Server(ip, port).Any(p => p.Number == projectNumber);
    }

    public static void CreatePelrilinMysqlProject(string projectNumber, string projectName, string projectPath, string ip, string port, string password)
    {
        Server(ip, port).Add(new Project { Number = projectNumber, Name = projectName, Path = projectPath });
        CreatePelrilinLocalProject(projectNumber, projectName, projectPath);
    }

    public static bool UploadPelrilinMysqlProject(string projectNumber, string projectName, string projectPath, string ip, string port, string password)
    {
        if (!CanCreatePelrilinMysqlProject(projectNumber, projectName, projectPath, ip, port, password))
        {
            return false;
        }
        Server(ip, port).Add(new Project { Number = projectNumber, Name = projectName, Path = projectPath });
        return true;
    }

    public static void DownloadPelrilinMysqlProject(string serverProject, string downloadPath, string ip, string port, string password)
    {
        Project project = Server(ip, port).FirstOrDefault(p => p.Number == serverProject);
        if (project != null)
        {
            CreatePelrilinLocalProject(project.Number, project.Name, downloadPath);
        }
    }

    /// <summary>
    /// The template lives in the host's MySQL server, which is not here: nothing is changed.
    /// </summary>
    public static void UpdatePelrilinMysqlTemplate(string ip, string port, string password)
    {
        Console.WriteLine("PelriLinInterface stand-in: no MySQL template to update on " + ip + ":" + port);
    }

    private static void AddLocal(string projectNumber, string projectName, string projectPath)
    {
        localProjects.RemoveAll(p => p.Number == projectNumber);
        localProjects.Add(new Project { Number = projectNumber, Name = projectName, Path = projectPath });
    }

    private static List<Project> Server(string ip, string port)
    {
        string key = ip + ":" + port;
        if (!serverProjects.TryGetValue(key, out List<Project> projects))
        {
            projects = new List<Project>();
            serverProjects[key] = projects;
        }
        return projects;
    }
}
