/*
 * Starts the setup tool either as a Windows Forms window or as a command-line runner, and always
 * ends the process with an exit code. Main picks the mode by whether any arguments were given.
 * With none it opens BriteZaForm. Otherwise it logs the arguments, rewrites them for the
 * InstallPatches case and hands them to ParseParameters. ParseParameters builds a
 * System.CommandLine tree whose subcommands pass their parsed values to OperateTool, CleanTool,
 * InstallTool or UninstallTool, and the result of the chosen action becomes the exit code. Main's
 * finally block logs that code and calls Environment.Exit.
 */
using System;
using System.CommandLine;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BriteZa.Bases;
using BriteZa.Forms;
using BriteZa.Tools;

namespace BriteZa
{
    /// <summary>
    /// Holds only static entry logic; Main and ParseParameters share no state beyond the argument
    /// array passed from one to the other.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Stays 0 for the GUI path; otherwise the result of ParseParameters or the catch block
            // replaces it.
            int exitCode = 0;

            // Both calls must come before any window is created, which is why they run ahead of
            // the administrator check that can show a MessageBox.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The check only warns and execution continues without elevation, so later registry
            // changes can fail as the message says.
            if (!IsRunningAsAdministrator())
            {
                LogBase.Log.Warn("Please start with administrator rights! Normal permissions cannot modify registry keys.");
                // The dialog appears only in GUI mode (no arguments), so scripted runs are never
                // halted by a modal box and get the warning in the log alone.
                if (args.Length == 0) MessageBox.Show("Please start with administrator rights! Normal permissions cannot modify registry keys.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            try
            {
                // Any argument at all switches to command-line mode, and the form is then never
                // shown.
                if (args.Length == 0)
                {
                    Application.Run(new BriteZaForm());
                }
                else
                {
                    LogBase.Log.Info("The program running parameters are: " + string.Join(",", args));
                    // Only the first argument selects special handling; every other command
                    // reaches the parser unchanged.
                    switch (args[0])
                    {
                        //静默安装补丁
                        case "InstallPatches":
                            // Rebuilds the array so that installer-style switches become the
                            // parser's option names. The loop also copies args[0], so
                            // "InstallPatches" stays as the subcommand token. Example:
                            // InstallPatches /Quiet /SkipAppData becomes InstallPatches --quiet
                            // --skipAppData.
                            List<string> ls = new List<string>();
                            foreach(string a in args)
                            {
                                // Matching is case-insensitive through ToLower; /q is discarded
                                // rather than mapped, so only /quiet turns the quiet option on.
                                if (a.ToLower() == "/q") continue;

                                if (a.ToLower() == "/quiet")
                                {
                                    ls.Add("--quiet");
                                    continue;
                                }

                                if (a.ToLower() == "/skipappdata")
                                {
                                    ls.Add("--skipAppData");
                                    continue;
                                }
                                // Unrecognised tokens pass through as they are, leaving the parser
                                // to accept or reject them.
                                ls.Add(a);
                            }
                            args = ls.ToArray();
                            break;

                        default:break;
                    }
                    // The parser's result becomes the process exit code; for InstallPatches and
                    // ClearUserData it is the value their actions return.
                    exitCode = ParseParameters(args);
                }
            }
            catch(Exception e)
            {
                LogBase.Log.Error("An exception occurs: " + e.Message, "Error");
                // Exceptions that reach Main are reported with the fixed code 9999 instead of a
                // command's own result.
                exitCode = 9999;
            }
            finally
            {
                LogBase.Log.Info(string.Format("The program exits with code: {0}", exitCode));
                // Runs on every path, including after the form closes, so the process ends here
                // with the logged code instead of returning from Main.
                Environment.Exit(exitCode);
            }
        }

        /// <summary>
        /// Checks whether the current Windows token belongs to the built-in Administrators role;
        /// under UAC, a non-elevated session of an administrator account returns false.
        /// </summary>
        static bool IsRunningAsAdministrator()
        {
            var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            var principal = new System.Security.Principal.WindowsPrincipal(identity);
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Builds the whole command tree, then parses and runs once. Argument and option objects
        /// are declared once and shared by several subcommands, so changing one (its name,
        /// description or default) affects every command that adds it. Positional arguments bind in
        /// the order they are added to each command.
        /// </summary>
        static int ParseParameters(string[] args)
        {
            var rootCommand = new RootCommand("ZALDELIX App Setup.");

            //公共参数
            var procNameArgument = new Argument<string>("procName") { Description = "进程名称" };

            var msgArgument = new Argument<string>("msg") { Description = "提示信息" };

            // Arguments with a DefaultValueFactory can be left off and read back as the default:
            // ableNullmsg and language give an empty string, and productName gives null.
            var ableNullMsgArgument = new Argument<string>("ableNullmsg") { Description = "提示信息", DefaultValueFactory = result => "" };

            var languageArgument = new Argument<string>("language") { Description = "语言类型", DefaultValueFactory = result => ""};

            var operateTypeArgument = new Argument<string>("operateType") { Description = "操作类型" };
            var mainVersionArgument = new Argument<string>("mainVersion") { Description = "年度版本" };
            var productArgument = new Argument<string>("product") { Description = "产品名称" };
            var manufacturerArgument = new Argument<string>("manufacturer") { Description = "厂商名称" };
            var productIDArgument = new Argument<string>("productID") { Description = "产品核心包ID" };
            var productNameArgument = new Argument<string>("productName") { Description = "产品显示名称", DefaultValueFactory = result => null };
            var upgradeCodeArgument = new Argument<string>("upgradeCode") { Description = "产品upgradeCode" };
            var installPathArgument = new Argument<string>("installPath") { Description = "安装路径" };
            var documentPathArgument = new Argument<string>("documentPath") { Description = "机械公共文档目录" };
            // A separate object that shares the help name "product" with productArgument; its
            // description marks it as several products separated by commas.
            var productsArgument = new Argument<string>("product") { Description = "产品名称集(多个产品,分隔)" };
            var versionArgument = new Argument<string>("version") { Description = "版本号" };
            var versionTypeArgument = new Argument<string>("versionType") { Description = "版本类型" };

            // Boolean options are flags: present means true and absent means false, so each action
            // receives false when a switch is omitted.
            var quietOption = new Option<bool>("--quiet") { Description = "是否静默安装" };
            var cleanAppDataOption = new Option<bool>("--cleanAppData") { Description = "是否保留用户配置" };
            var skipAppDataOption = new Option<bool>("--skipAppData") { Description = "是否跳过更新用户配置" };
            var pluginOption = new Option<bool>("--plugin") { Description = "是否插件" };
            var useTimingOption = new Option<bool>("--useTiming") { Description = "是否启用计时" };
            var restartSystemOption = new Option<bool>("--restartSystem") { Description = "是否重启系统" };

            // Each subcommand follows the same pattern. It adds its arguments and options,
            // registers under the root, then attaches an action that reads every value back
            // through the same objects and passes them to a tool method.
            var checkProcCommand = new Command("CheckProc", "检查进程并提示用户是否终止对应进程");
            checkProcCommand.Arguments.Add(procNameArgument);
            checkProcCommand.Arguments.Add(msgArgument);
            checkProcCommand.Arguments.Add(languageArgument);
            checkProcCommand.Options.Add(quietOption);
            rootCommand.Subcommands.Add(checkProcCommand);

            // A void action like this one supplies no exit code of its own, so a completed run is
            // reported by Invoke as 0.
            checkProcCommand.SetAction(parseResult =>
            {
                OperateTool.CheckProc(parseResult.GetValue(procNameArgument), parseResult.GetValue(msgArgument), parseResult.GetValue(languageArgument), parseResult.GetValue(quietOption));
            });

            var aecKernalOperateCommand = new Command("AecKernalOperate", "水暖电AecKernal文件操作");
            aecKernalOperateCommand.Arguments.Add(operateTypeArgument);
            aecKernalOperateCommand.Arguments.Add(mainVersionArgument);
            aecKernalOperateCommand.Arguments.Add(upgradeCodeArgument);
            rootCommand.Subcommands.Add(aecKernalOperateCommand);

            aecKernalOperateCommand.SetAction(parseResult =>
            {
                OperateTool.AecKernalOperate(parseResult.GetValue(operateTypeArgument), parseResult.GetValue(mainVersionArgument), parseResult.GetValue(upgradeCodeArgument));
            });


            var zwcadmOperateCommand = new Command("ZwcadmOperate", "机械安装包文件操作");
            zwcadmOperateCommand.Arguments.Add(installPathArgument);
            zwcadmOperateCommand.Arguments.Add(documentPathArgument);
            // The order of these calls fixes the positional order: installPath, documentPath,
            // language, operateType.
            zwcadmOperateCommand.Arguments.Add(languageArgument);
            zwcadmOperateCommand.Arguments.Add(operateTypeArgument);
            zwcadmOperateCommand.Options.Add(pluginOption);
            rootCommand.Subcommands.Add(zwcadmOperateCommand);

            zwcadmOperateCommand.SetAction(parseResult =>
            {
                OperateTool.ZwcadmOperate(parseResult.GetValue(installPathArgument), parseResult.GetValue(documentPathArgument), parseResult.GetValue(languageArgument), parseResult.GetValue(operateTypeArgument), parseResult.GetValue(pluginOption));
            });



            var clearUserDataCommand = new Command("ClearUserData", "清理用户数据");
            clearUserDataCommand.Arguments.Add(productsArgument);
            clearUserDataCommand.Arguments.Add(languageArgument);
            clearUserDataCommand.Arguments.Add(mainVersionArgument);
            clearUserDataCommand.Options.Add(cleanAppDataOption);
            clearUserDataCommand.Options.Add(quietOption);
            rootCommand.Subcommands.Add(clearUserDataCommand);

            // Unlike most actions, this one returns the tool's result, which Invoke passes back as
            // the exit code.
            clearUserDataCommand.SetAction(parseResult =>
            {
                return CleanTool.ClearUserData(parseResult.GetValue(productsArgument), parseResult.GetValue(languageArgument), parseResult.GetValue(mainVersionArgument), parseResult.GetValue(cleanAppDataOption), parseResult.GetValue(quietOption));
            });

            var cleanAppCommand = new Command("CleanApp", "清理应用");
            cleanAppCommand.Arguments.Add(productArgument);
            cleanAppCommand.Arguments.Add(languageArgument);
            cleanAppCommand.Arguments.Add(mainVersionArgument);
            rootCommand.Subcommands.Add(cleanAppCommand);

            cleanAppCommand.SetAction(parseResult =>
            {
                CleanTool.CleanApp(parseResult.GetValue(productArgument), parseResult.GetValue(languageArgument), parseResult.GetValue(mainVersionArgument));
            });

            // productName is optional here and arrives as null when omitted.
            var installUninstallerCommand = new Command("InstallUninstaller", "安装卸载程序");
            installUninstallerCommand.Arguments.Add(productIDArgument);
            installUninstallerCommand.Arguments.Add(productNameArgument);
            rootCommand.Subcommands.Add(installUninstallerCommand);

            installUninstallerCommand.SetAction(parseResult =>
            {
                InstallTool.InstallUninstaller(parseResult.GetValue(productIDArgument), parseResult.GetValue(productNameArgument));
            });


            var uninstallUninstallerCommand = new Command("UninstallUninstaller", "卸载卸载程序");
            uninstallUninstallerCommand.Arguments.Add(productIDArgument);
            rootCommand.Subcommands.Add(uninstallUninstallerCommand);

            uninstallUninstallerCommand.SetAction(parseResult =>
            {
                UninstallTool.UninstallUninstaller(parseResult.GetValue(productIDArgument));
            });

            var uninstallCommand = new Command("Uninstall", "卸载产品");
            uninstallCommand.Arguments.Add(productIDArgument);
            uninstallCommand.Arguments.Add(versionArgument);
            uninstallCommand.Options.Add(quietOption);
            rootCommand.Subcommands.Add(uninstallCommand);

            uninstallCommand.SetAction(parseResult =>
            {
                UninstallTool.Uninstall(parseResult.GetValue(productIDArgument), parseResult.GetValue(versionArgument), parseResult.GetValue(quietOption));
            });


            var uninstallLanguageCommand = new Command("UninstallLanguage", "卸载产品语言包");
            uninstallLanguageCommand.Arguments.Add(productIDArgument);
            uninstallLanguageCommand.Arguments.Add(languageArgument);
            uninstallLanguageCommand.Arguments.Add(versionArgument);
            rootCommand.Subcommands.Add(uninstallLanguageCommand);

            uninstallLanguageCommand.SetAction(parseResult =>
            {
                UninstallTool.UninstallLanguage(parseResult.GetValue(productIDArgument), parseResult.GetValue(languageArgument), parseResult.GetValue(versionArgument));
            });


            // Takes no positional arguments; only the --quiet and --skipAppData flags produced by
            // Main's rewrite apply to it.
            var installPatchesCommand = new Command("InstallPatches", "安装补丁包");
            installPatchesCommand.Options.Add(quietOption);
            installPatchesCommand.Options.Add(skipAppDataOption);
            rootCommand.Subcommands.Add(installPatchesCommand);

            // Returns the InstallTool result, so the outcome of the patch installation becomes the
            // exit code.
            installPatchesCommand.SetAction(parseResult =>
            {
                return InstallTool.InstallPatches(parseResult.GetValue(quietOption), parseResult.GetValue(skipAppDataOption));
            });


            // Arguments bind in the order manufacturer, product, mainVersion, installPath.
            var romoveLeftoverDataCommand = new Command("RomoveLeftoverData", "删除卸载残留数据");
            romoveLeftoverDataCommand.Arguments.Add(manufacturerArgument);
            romoveLeftoverDataCommand.Arguments.Add(productArgument);
            romoveLeftoverDataCommand.Arguments.Add(mainVersionArgument);
            romoveLeftoverDataCommand.Arguments.Add(installPathArgument);
            rootCommand.Subcommands.Add(romoveLeftoverDataCommand);

            romoveLeftoverDataCommand.SetAction(parseResult =>
            {
                OperateTool.RomoveLeftoverData(parseResult.GetValue(manufacturerArgument), parseResult.GetValue(productArgument), parseResult.GetValue(mainVersionArgument), parseResult.GetValue(installPathArgument));
            });

            // Every positional argument here has a default, so RestartSystem can run with none and
            // then gets an empty language and an empty message.
            var restartSystemCommand = new Command("RestartSystem", "重启系统");
            restartSystemCommand.Arguments.Add(languageArgument);
            restartSystemCommand.Arguments.Add(ableNullMsgArgument);
            restartSystemCommand.Options.Add(quietOption);
            restartSystemCommand.Options.Add(useTimingOption);
            restartSystemCommand.Options.Add(restartSystemOption);
            rootCommand.Subcommands.Add(restartSystemCommand);

            restartSystemCommand.SetAction(parseResult =>
            {
                OperateTool.RestartSystem(parseResult.GetValue(languageArgument), parseResult.GetValue(ableNullMsgArgument), parseResult.GetValue(quietOption), parseResult.GetValue(useTimingOption), parseResult.GetValue(restartSystemOption));
            });

            // The positional order is product, mainVersion, language, versionType, which differs
            // from CleanApp's order of product, language, mainVersion.
            var forceCleanCommand = new Command("ForceClean", "强制清理");
            forceCleanCommand.Arguments.Add(productArgument);
            forceCleanCommand.Arguments.Add(mainVersionArgument);
            forceCleanCommand.Arguments.Add(languageArgument);
            forceCleanCommand.Arguments.Add(versionTypeArgument);
            rootCommand.Subcommands.Add(forceCleanCommand);

            forceCleanCommand.SetAction(parseResult =>
            {
                OperateTool.ForceClean(parseResult.GetValue(productArgument), parseResult.GetValue(mainVersionArgument), parseResult.GetValue(languageArgument), parseResult.GetValue(versionTypeArgument));
            });

            // An unknown command or a missing required argument gives a parse error; Invoke then
            // reports it and returns a nonzero code without running any action.
            var parseResult = rootCommand.Parse(args);
            return parseResult.Invoke();
        }
    }
}
