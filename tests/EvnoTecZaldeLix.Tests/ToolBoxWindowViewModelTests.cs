using System;
using System.Reflection;
using System.Windows.Input;
using Xunit;
using Application = EvnoTec.ZaldeLix.ApplicationServices.Core.Application;

namespace EvnoTecZaldeLix.Tests
{
  // ToolBoxWindowViewModel is internal, and the assembly's ThemeInfo attribute (PresentationFramework) keeps Mono from
  // granting friend access, so the view model is reached through reflection.
  public class ToolBoxWindowViewModelTests
  {
    private static readonly Type ViewModelType =
      Assembly.Load("EvnoTecZaldeLix").GetType("EvnoTec.ZaldeLix.Ribbon.ToolBoxWindowViewModel", true);

    private readonly object mMenu = Activator.CreateInstance(ViewModelType, true);

    private object this[string property]
    {
      get => ViewModelType.GetProperty(property).GetValue(mMenu);
      set => ViewModelType.GetProperty(property).SetValue(mMenu, value);
    }

    private void Run(string command) => ((ICommand)this[command]).Execute(null);

    private static int LockUI => Convert.ToInt32(Application.GetSystemVariable("LOCKUI"));

    // The toolbox menu's lock check boxes read and write single bits of LOCKUI.
    [Fact]
    public void LockItemsFollowAndSetTheirLockUIBits()
    {
      Application.SetSystemVariable("LOCKUI", (short)5);

      Assert.Equal(true, this["IsLockFixedToolbar"]);
      Assert.Equal(true, this["IsLockFloatedToolbar"]);
      Assert.Equal(false, this["IsLockFixedWindow"]);
      Assert.Equal(false, this["IsLockFloatedWindow"]);
      Assert.Equal(true, this["IsLockAllEnabled"]);

      this["IsLockFixedWindow"] = true;
      Assert.Equal(7, LockUI);

      this["IsLockFloatedToolbar"] = false;
      Assert.Equal(3, LockUI);

      Run("LockAllCommand");
      Assert.Equal(15, LockUI);
      Run("UnLockAllCommand");
      Assert.Equal(0, LockUI);
    }

    [Fact]
    public void MenuCommandsRunTheActionsTheWindowGave()
    {
      string ran = "";
      this["ShowToolBoxSetting"] = (Action)(() => ran += "setting;");
      this["CloseToolBoxWindow"] = (Action)(() => ran += "close;");
      Run("ToolBoxSettingCommand");
      Run("CloseToolBoxCommand");
      Run("ToolBoxOpacityCommand");
      Assert.Equal("setting;close;", ran);
    }
  }
}
