/*
 * Measures and shortens tab titles for the document switcher. CalculateFormattedTextWidth measures
 * a string in the system message font. Truncate calls it repeatedly, cutting characters from the
 * middle of a title until the rest plus an ellipsis fits a pixel width. The width constants set
 * the tab and combo box limits, and the lock-icon variants are derived from the plain ones.
 * DrawingTabUpdateData holds the per-drawing flags kept by DrawingTabUpdateHelper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

using EvnoTec.ZaldeLix.Internal;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.Windows;

namespace EvnoTec.ZaldeLix.ViewModel.DocumentSwitch
{
  public static class DocumentSwitchUtility
  {
    public static ThemeBinding Binding { get; set; }

    /// <summary>
    /// Filled lazily by ExtensionsToRemoveList. Every caller gets the same list instance, so an
    /// addition by one caller affects all later title stripping. If the list is ever emptied, the
    /// next call adds ".dwg" back.
    /// </summary>
    static List<string> extensionList = new List<string>();
    public static List<string> ExtensionsToRemoveList()
    {
      if (extensionList.Count == 0)
      {
        extensionList.Add(".dwg");
      }

      return extensionList;
    }

    public static int LockIconWidthPlusMargin { get; } = 13;
    public static int TabitemMaxWidthWithoutLock { get; } = 240;
    public static int TabitemMinWidthWithoutLock { get; } = 83;
    /// <summary>
    /// The lock variants leave room for the lock icon: 240 - 13 = 227 for the maximum and 83 - 13 =
    /// 70 for the minimum.
    /// </summary>
    public static int TabitemMaxWidthWithLock { get; } = TabitemMaxWidthWithoutLock - LockIconWidthPlusMargin;
    public static int TabitemMinWidthWithLock { get; } = TabitemMinWidthWithoutLock - LockIconWidthPlusMargin;
    public static int ComboboxItemMaxWidth { get; } = 270;

    /// <summary>
    /// Calculate the width of formatted text.
    /// </summary>
    public static double CalculateFormattedTextWidth(string text)
    {
      return CalculateFormattedTextWidth(text, FontWeights.Normal);
    }

    /// <summary>
    /// Uses the system message font family, style and size with the given weight, and the current
    /// culture's reading direction. ScaleFactor.System is passed as the pixels-per-DIP argument.
    /// Null or empty text measures 0, and the result is rounded up, so 57.2 becomes 58.
    /// </summary>
    internal static double CalculateFormattedTextWidth( string text,
                                                        FontWeight weight)
    {
      if (string.IsNullOrEmpty(text))
      {
        return 0f;
      }

      FormattedText formattedText =
      new FormattedText( text,
                         CultureInfo.CurrentCulture,
                         (CultureInfo.CurrentCulture.TextInfo.IsRightToLeft ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight),
                         new Typeface( SystemFonts.MessageFontFamily,
                         SystemFonts.MessageFontStyle,
                         weight,
                         FontStretches.Normal),
                         SystemFonts.MessageFontSize,
                         Brushes.White,
                         ScaleFactor.System);

      return Math.Ceiling(formattedText.Width);
    }

    /// <summary>
    ///  Truncates the input string while inserting "..." in the middle.
    /// </summary>
    public static string Truncate( string original,
                                   bool isModified,
                                   int maxWidth,
                                   bool isPartial)
    {
      return Truncate(original, isModified, maxWidth, isPartial, FontWeights.Normal);
    }

    internal static string Truncate( string original,
                                     bool isModified,
                                     int maxWidth,
                                     bool isPartial,
                                     FontWeight weight)
    {
      // What to return if this method is passed an unusable string.
      if (string.IsNullOrEmpty(original))
      {
        return "";
      }

      // A negative width turns truncation off and returns the text as given, without the "*" or
      // the padding.
      if (maxWidth < 0)
      {
        return original;
      }

      // Start with original text.
      string textToProcess = original;

      // Append "*" at the end of text.
      if (isModified)
      {
        textToProcess += "*";
      }

      // Size for " " for partially open tabs.
      string textPadding = "";
      if (isPartial)
      {
        textPadding = " ";
      }
      double partialWidth = CalculateFormattedTextWidth(textPadding, weight);
      double textWidth = CalculateFormattedTextWidth(textToProcess + textPadding, weight);

      // This string will replace the text we remove.
      string ellipsis = "...";
      // The target used while cutting is tighter than the no-truncation test: maxWidth minus the
      // ellipsis, the padding and 16 for the side margins. For example, with maxWidth 240, an
      // ellipsis 12 wide and no padding, the kept parts must be narrower than 240 - 28 = 212.
      double ellipsisWidth = CalculateFormattedTextWidth(ellipsis, weight);

      // maxWidth minus margin of x8 for left and x8 for right 
      int targetWidth = maxWidth - (int)(ellipsisWidth + partialWidth + 8 + 8);
      
      // Now check if truncate is needed.
      if (textWidth < maxWidth)
      {
        // No truncate is needed
        return textToProcess + textPadding;
      }
      
      // Start indexes in the middle of the string.
      int ileft = textToProcess.Length / 2;
      // Both cut points start at the middle index. For "ABCDEFGHIJ" they start at 5. The first
      // pass moves iright to 6, giving "ABCDE" + "GHIJ". The next pass moves ileft to 4, giving
      // "ABCD" + "GHIJ".
      int iright = ileft;
      bool useLeft = true;

      string leftString = textToProcess.Substring(0, ileft);
      string rightString = textToProcess.Substring(iright, textToProcess.Length - iright);

      // There are at most Length passes. ileft stops at 1 and iright at Length - 1, so the first
      // and last characters are always kept, including a trailing "*". If nothing fits, the
      // shortest reachable parts are returned.
      for ( int i = textToProcess.Length; i > 0; i--)
      {
        if (useLeft == true)
        {
          if (iright < textToProcess.Length - 1)
          {
            iright++;
          }
          useLeft = false;
        }
        else
        {
          if (ileft > 1)
          {
            ileft--;
          }
          useLeft = true;
        }

        leftString = textToProcess.Substring(0, ileft);
        rightString = textToProcess.Substring(iright, textToProcess.Length - iright);
        double totalWidth = CalculateFormattedTextWidth(leftString + rightString, weight);

        if (totalWidth < targetWidth)
        {
          break;
        }
      }
      
      // Join the strings, with the ellipsis in the middle.
      return leftString + ellipsis + rightString + textPadding;
    }

    public static string Truncate(string original, int maxWidth, FontWeight weight)
    {
      return Truncate(original, false, maxWidth, false, weight);
    }

  }

  /// <summary>
  /// One entry of DrawingTabUpdateHelper's table. It holds the last known modified state of a
  /// drawing and whether that state still has to be pushed to its tab on the next idle pass.
  /// </summary>
  internal class DrawingTabUpdateData
  {
    public bool IsModified { get; set; }
    public bool UpdateNeeded { get; set; }

    public DrawingTabUpdateData(bool updateNeeded, bool isModified)
    {
      UpdateNeeded = updateNeeded;
      IsModified = isModified;
    }
  }
}
