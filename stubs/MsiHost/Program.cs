// Stand-in for Windows Installer as the host of custom actions:
//   MsiHost ASSEMBLY.dll ACTION [PROPERTY=value ...]
// loads the assembly, runs its public static [CustomAction] method ACTION with a session holding the properties,
// prints the session's log as it goes and the action's result; the exit code is 0 for Success. Like Windows Installer,
// which runs actions in its system folder, it runs them in a folder of its own (%TEMP%/MsiHost).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Deployment.WindowsInstaller;

namespace MsiHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: MsiHost ASSEMBLY ACTION [PROPERTY=value ...]");
                return 2;
            }
            MethodInfo action = FindAction(Assembly.LoadFrom(Path.GetFullPath(args[0])), args[1]);
            if (action == null)
            {
                Console.Error.WriteLine("no custom action {0} in {1}", args[1], args[0]);
                return 2;
            }
            var properties = new Dictionary<string, string>();
            foreach (string a in args.Skip(2))
            {
                int eq = a.IndexOf('=');
                if (eq > 0) properties[a.Substring(0, eq)] = a.Substring(eq + 1);
            }
            // Windows Installer runs actions in its system folder; the stand-in in a folder of its own in %TEMP%.
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "MsiHost")).FullName);
            var session = new Session(properties);
            session.Logged += line => Console.WriteLine("MSI (s): " + line);
            ActionResult result = Run(action, session);
            Console.WriteLine("Action ended: {0}. Return value {1}.", args[1], result);
            return result == ActionResult.Success ? 0 : 1;
        }

        /// <summary>The public static method of that name (or [CustomAction] name) that takes a Session and returns an ActionResult.</summary>
        public static MethodInfo FindAction(Assembly assembly, string name)
        {
            return assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.ReturnType == typeof(ActionResult) && m.GetParameters().Length == 1
                    && m.GetParameters()[0].ParameterType == typeof(Session)
                    && m.GetCustomAttribute<CustomActionAttribute>() is CustomActionAttribute ca
                    && (ca.Name ?? m.Name) == name);
        }

        /// <summary>An exception that leaves the action fails it, as in Windows Installer.</summary>
        public static ActionResult Run(MethodInfo action, Session session)
        {
            try
            {
                return (ActionResult)action.Invoke(null, new object[] { session });
            }
            catch (TargetInvocationException e)
            {
                session.Log("Exception thrown by custom action: " + e.InnerException);
                return ActionResult.Failure;
            }
        }
    }
}
