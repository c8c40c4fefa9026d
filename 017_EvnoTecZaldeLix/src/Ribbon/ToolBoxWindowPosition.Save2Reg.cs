/*
 * Keeps the toolbox window's snap side, orientation, screen position and snap proportion in one
 * registry string under the current user, as "Key:Value" sections joined by ";". The constructor
 * loads this string as soon as the object is created. LoadToolBoxPositionConfig parses each
 * section into the shared fields, and SaveToolBoxPositionConfig formats the same fields back. Both
 * methods find their key through GetToolBoxRegistryRootKey, and both open that key writable or
 * create it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EvnoTec.ZaldeLix.ApplicationServices.Core;
using Microsoft.Win32;
using EvnoTec.ZaldeLix.Windows.Data;

namespace EvnoTec.ZaldeLix.Ribbon
{
    partial class ToolBoxWindowPosition
    {
        public ToolBoxWindowPosition()
        {
            //设置窗口状态默认值
            LoadToolBoxPositionConfig();
        }

        /// <summary>
        /// load
        /// </summary>
        public void LoadToolBoxPositionConfig()
        {
          // Without a current-user hive there is nowhere to read from, so the fields keep their
          // initial values.
          if (Microsoft.Win32.Registry.CurrentUser == null)
          {
            return;
          }
          string path = GetToolBoxRegistryRootKey();
          // The key is opened writable because a missing value is filled in with the default
          // string below.
          RegistryKey root = Microsoft.Win32.Registry.CurrentUser?.OpenSubKey (path, true);
          if (root == null) 
          {
            // On first use the key does not exist yet, so it is created here.
            root = Microsoft.Win32.Registry.CurrentUser?.CreateSubKey (path);
          }
          try
          {
            //读注册表
            object toolBoxPosValue = root.GetValue(ToolBoxPositionKey);
            if (toolBoxPosValue == null)
            {
                // The default is written back for later sessions, but the value read stays null,
                // so parsing goes on with the default through the fallback below.
                root.SetValue (ToolBoxPositionKey, ToolBoxDefaultPosition);
            }
            // A value of some other registry type, such as a number, is also replaced by the
            // default here, though that value is not rewritten.
            string value = toolBoxPosValue as string;
            if (value == null)
            {
              value = ToolBoxDefaultPosition;
            }
            string[] sections = value.Split(new string[] { Separator }, StringSplitOptions.None);
            if (sections.Length == 0)
            {
              root.Close();
              return;
            }
            foreach (string item in sections)
            {
              if (string.IsNullOrEmpty(item))
              {
                continue;
              }
              // Sections are matched with Contains rather than by exact key, so a leading space
              // before a key, as in the default string, still matches. A value with a second ":"
              // splits into three parts and is skipped.
              if (item.Contains(WindowSnapPosKey))
              {
                string[] vals = item.Split(new string[] { SubSeparator }, StringSplitOptions.None);
                if (vals.Length == 2)
                {
                  int intVal = 0;
                  // If the number fails to parse, the field keeps its current value. A parsed
                  // integer is cast straight to the enum.
                  if (int.TryParse(vals[1], out intVal))
                  {
                    _windowSnapPos = (WindowSnapPos)intVal;
                  }
                }
              }
              else if (item.Contains (OrientationKey))
              {
                string[] vals = item.Split(new string[] { SubSeparator }, StringSplitOptions.None);
                if (vals.Length == 2)
                {
                  int intVal = 0;
                  if (int.TryParse(vals[1], out intVal))
                  {
                    _toolBoxWindowOrientation = (Orientation)intVal;
                  }
                }
              }
              else if (item.Contains(ScreenPositionKey))
              { 
                // For example, "ScreenPosition:120,300" splits into "ScreenPosition" and
                // "120,300", and Point.Parse turns the second part into (120, 300).
                string[] vals = item.Split(new string[] { SubSeparator }, StringSplitOptions.None);
                if (vals.Length == 2)
                {
                  //points = 0, 0
                  _screenPosition = Point.Parse(vals[1]);
                }
              }
              else if (item.Contains(SnapProportionKey))
              {
                string[] vals = item.Split(new string[] { SubSeparator }, StringSplitOptions.None);
                if (vals.Length == 2)
                {
                  double doubleVal = 0.0;
                  // Invariant culture is used so that "0.5" parses under any locale, matching the
                  // invariant formatting used when saving.
                  if (double.TryParse(vals[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out doubleVal))
                  {
                    _snapProportion = doubleVal;
                  }
                }
              }
            }
          }
          catch (Exception ex)
          {
            // A malformed point makes Point.Parse throw, and the exception is handed to the
            // toolbox services. Any fields parsed before the failure keep their new values.
            ZwToolBoxServices.NetExceptionProcess(ex);
          }
          root.Close();
        }

        /// <summary>
        /// save
        /// </summary>
        public void SaveToolBoxPositionConfig()
        {
          if (Microsoft.Win32.Registry.CurrentUser == null)
          {
            return;
          }
          string path = GetToolBoxRegistryRootKey();
          RegistryKey root = Microsoft.Win32.Registry.CurrentUser?.OpenSubKey (path, true);
          if (root == null) 
          {
            root = Microsoft.Win32.Registry.CurrentUser?.CreateSubKey (path);
          }
          string windowPos = WindowSnapPosKey + SubSeparator + ((int)_windowSnapPos).ToString();
          string orientation = OrientationKey + SubSeparator + ((int)_toolBoxWindowOrientation).ToString();

          // Coordinates are rounded to whole numbers, so the "," between X and Y is never mixed up
          // with a decimal separator. For example, (120.6, 300.2) is saved as
          // "ScreenPosition:121,300".
          string screenXVal = Math.Round(_screenPosition.X).ToString();
          string screenYVal = Math.Round(_screenPosition.Y).ToString();
          string screenPos = ScreenPositionKey + SubSeparator + screenXVal + "," + screenYVal;
          string snapProportion = SnapProportionKey + SubSeparator + _snapProportion.ToString(System.Globalization.CultureInfo.InvariantCulture);
          // The sections are written without spaces and in a different order from the default
          // string. This is harmless because loading does not depend on order.
          string regValue = windowPos + Separator + screenPos + Separator + snapProportion + Separator + orientation;
          root.SetValue (ToolBoxPositionKey, regValue);
          root.Close();
        }

        public string GetToolBoxRegistryRootKey()
        {
          // When a current profile path is available, the toolbox key sits under it as the
          // "ToolBox" subkey. When it is empty, a fixed default-profile path under the
          // application's registry root is used instead.
          string cyvovelProfilesPath = EvnoTec.ZaldeLix.Windows.Data.RibbonUpdataEngine.Instance().GetCyvovelRegistryCurrentProfileRootPath();

          if (string.IsNullOrEmpty(cyvovelProfilesPath))
          {
            return EvnoTec.ZaldeLix.ApplicationServices.Utilities.getRegistryRootKey() + ToolBoxPositionPath;
          }
          else
          {
            return cyvovelProfilesPath + "\\" + ToolBoxKey;
          }
        }
    }
}
