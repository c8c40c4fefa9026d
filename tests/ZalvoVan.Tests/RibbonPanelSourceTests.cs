/*
 * Checks how RibbonPanelSource splits its items at a panel break into main and slide-out parts and
 * expands row panels. It also checks what Clone copies and how a radio button group keeps one
 * toggle checked. The two panel parts are non-public and are read through reflection.
 */
using System;
using System.Reflection;
using EvnoTec.Windows;
using Xunit;

namespace ZalvoVan.Tests
{
  public class RibbonPanelSourceTests
  {
    /// <summary>
    /// Reads a non-public collection property by name; a wrong name gives a null property and a
    /// NullReferenceException.
    /// </summary>
    private static RibbonItemCollection Collection(RibbonPanelSource source, string name) =>
      (RibbonItemCollection)typeof(RibbonPanelSource).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(source);

    [Fact]
    public void ItemsAfterThePanelBreakGoToTheSlideOutPart()
    {
      var source = new RibbonPanelSource();
      var row = new RibbonRowPanel();
      row.Items.Add(new RibbonButton { Id = "B" });
      source.Items.Add(new RibbonButton { Id = "A" });
      source.Items.Add(row);
      source.Items.Add(new RibbonPanelBreak());
      source.Items.Add(new RibbonButton { Id = "D" });

      // The row panel becomes a start marker, its items and an end marker, so A, start, B and end
      // make four entries.
      var main = Collection(source, "MainPanelItems");
      Assert.Equal(4, main.Count);
      Assert.Equal("A", main[0].Id);
      Assert.Same(row, Assert.IsType<RibbonSubPanelStart>(main[1]).RowPanel);
      Assert.Equal("B", main[2].Id);
      Assert.IsType<RibbonSubPanelEnd>(main[3]);
      // Only D follows the break, so it is the only slide-out item.
      Assert.Equal("D", Assert.Single(Collection(source, "SlideOutPanelItems")).Id);
      Assert.True(source.HasSlideOutPanelRows);
    }

    [Fact]
    public void CloneCopiesTitleAndItemsButNotTheId()
    {
      var source = new RibbonPanelSource { Id = "panel", Title = "Draw" };
      var button = new RibbonButton { Id = "line", Text = "Line" };
      source.Items.Add(button);

      RibbonPanelSource clone = source.Clone();

      // The clone gets no Id, while the items inside it keep theirs.
      Assert.Null(clone.Id);
      Assert.Equal("Draw", clone.Title);
      RibbonItem copy = Assert.Single(clone.Items);
      Assert.NotSame(button, copy);
      Assert.Equal("line", copy.Id);
      Assert.Equal("Line", copy.Text);
    }
  }

  public class RibbonRadioButtonGroupTests
  {
    [Fact]
    public void CheckingOneButtonUnchecksTheOthersAndUncheckingFallsBack()
    {
      var group = new RibbonRadioButtonGroup();
      var a = new RibbonToggleButton { Id = "a" };
      var b = new RibbonToggleButton { Id = "b" };
      var c = new RibbonToggleButton { Id = "c" };
      group.Items.Add(a);
      group.Items.Add(b);
      group.Items.Add(c);

      b.IsChecked = true;
      Assert.Same(b, group.Current);
      Assert.False(a.IsChecked);
      // Checking c moves the group's current button to c and unchecks b.
      c.IsChecked = true;
      Assert.False(b.IsChecked);
      Assert.Same(c, group.Current);

      // Unchecking the current button re-checks the one that was current before it.
      c.IsChecked = false;
      Assert.True(b.IsChecked);
      Assert.Same(b, group.Current);
    }

    [Fact]
    public void OnlyToggleButtonsAndSeparatorsMayJoin()
    {
      var group = new RibbonRadioButtonGroup();
      group.Items.Add(new RibbonSeparator());
      // A plain RibbonButton is refused with InvalidOperationException.
      Assert.Throws<InvalidOperationException>(() => group.Items.Add(new RibbonButton()));
    }
  }
}
