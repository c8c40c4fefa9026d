/*
 * Writes a menu state with XmlFiler and reads it back, finding nodes by name and, for repeated
 * nodes, by the cookie given when they were created.
 */
using EvnoTec.Private.Windows;
using Xunit;

namespace ZalvoVan.Tests
{
  public class XmlFilerTests
  {
    // The shape ApplicationMenu.SaveState writes and LoadState reads back.
    [Fact]
    public void SavedMenuStateReadsBackByNameAndCookie()
    {
      var writer = new XmlFiler();
      writer.CreateNode("ApplicationMenu", null);
      writer.WriteString("DocumentGroupBy", "Ordered");
      writer.CreateNode("RecentDocuments", null);
      // Push and pop restore RecentDocuments as the current node, so the second RecentDocument is
      // created beside the first and not inside it.
      writer.PushCurrentNode();
      writer.CreateNode("RecentDocument", "/d/a.dwg");
      writer.WriteBoolean("IsPinned", true);
      writer.PopCurrentNode();
      writer.PushCurrentNode();
      writer.CreateNode("RecentDocument", "/d/b.dwg");
      writer.WriteBoolean("IsPinned", false);
      writer.PopCurrentNode();
      string xml = writer.Save();

      var reader = new XmlFiler();
      reader.Load(xml);
      Assert.True(reader.MoveToNode("ApplicationMenu"));
      string groupBy = null;
      Assert.True(reader.ReadString("DocumentGroupBy", ref groupBy));
      Assert.Equal("Ordered", groupBy);
      Assert.True(reader.MoveToNode("RecentDocuments"));
      reader.PushCurrentNode();
      Assert.True(reader.MoveToNode("RecentDocument", "/d/b.dwg"));
      // Starts as true, so reading false proves that the value came from the file.
      bool pinned = true;
      Assert.True(reader.ReadBoolean("IsPinned", ref pinned));
      Assert.False(pinned);
      reader.PopCurrentNode();
      // An unknown cookie, or a name that was never written, makes MoveToNode return false.
      Assert.False(reader.MoveToNode("RecentDocument", "/d/c.dwg"));
      Assert.False(reader.MoveToNode("MenuItems"));
    }
  }
}
