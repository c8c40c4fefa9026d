/*
 * Runs one UI test of FrmExistingProject against a temporary project register. The test writes
 * ProjectInfo.xml under root/PDMS with five projects, one of which (OLD) has no folder, and points
 * the melnovo_Projects_list variable at root before the form is built. It then checks the grid's
 * order, filtering by text, and deletion of the selected rows through the context menu. A timer
 * clicks every "Yes" button on the open forms to answer the delete confirmations, and the private
 * controls are reached through reflection by field name.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using Melnovo.Pdms.ProjectCreation;
using Xunit;

public class ExistingProjectTests
{
    static T Field<T>(Form form, string name)
    {
        // Reads a private instance field of the form by name; if the field is renamed, GetField
        // returns null and this line throws.
        return (T)typeof(FrmExistingProject).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    [Fact]
    public void ListsTheRegisterFiltersAndDeletesTheChosenProjects()
    {
        string root = Path.Combine(Path.GetTempPath(), "projects-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "PDMS"));
        var register = new XmlProjectList();
        foreach (var name in new[] { "XYZ", "ABC", "ABD", "OLD", "QRS" })
        {
            string folder = Path.Combine(root, name);
            // OLD is registered but has no folder, so the list is expected to leave it out.
            if (name != "OLD") Directory.CreateDirectory(folder);
            register.AddItem(new XmlProject(name, name + "1", folder, "001", name, "", "", false));
        }
        string file = Path.Combine(root, "PDMS", "ProjectInfo.xml");
        using (var w = new StreamWriter(file)) new XmlSerializer(typeof(XmlProjectList)).Serialize(w, register);
        // The variable is process-wide and set before FrmExistingProject is constructed, so the
        // form finds the register written above.
        Environment.SetEnvironmentVariable("melnovo_Projects_list", root);

        using (var form = new FrmExistingProject())
        {
            form.Show();
            var grid = Field<DataGridView>(form, "dgExistingProjects");
            // Reads the Project column of the grid's DataTable in display order, so it reflects
            // both sorting and filtering.
            Func<string[]> shown = () => ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Select(r => (string)r["Project"]).ToArray();
            // Newest first, without the project whose folder is gone
            Assert.Equal(new[] { "QRS", "ABD", "ABC", "XYZ" }, shown());

            Field<TextBox>(form, "txtFilter").Text = "AB";
            Assert.Equal(new[] { "ABD", "ABC" }, shown());

            // Answers Yes to each "Delete this Proj?"
            var yes = new Timer { Interval = 100 };
            yes.Tick += (s, e) =>
            {
                foreach (var button in Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<Button>()).Where(b => b.Text == "Yes").ToList())
                    button.PerformClick();
            };
            yes.Start();
            grid.ClearSelection();
            grid.Rows[0].Selected = true;
            grid.Rows[1].Selected = true;
            // The first context-menu item acts on the two selected rows, which are ABD and ABC
            // under the "AB" filter.
            Field<ContextMenu>(form, "cm").MenuItems[0].PerformClick();
            yes.Stop();

            // The grid is empty because the "AB" filter is still applied and both matching
            // projects are gone.
            Assert.Empty(shown());
            Assert.False(Directory.Exists(Path.Combine(root, "ABC")));
            Assert.False(Directory.Exists(Path.Combine(root, "ABD")));
            Assert.True(Directory.Exists(Path.Combine(root, "XYZ")));
            Assert.True(Directory.Exists(Path.Combine(root, "QRS")));
            // The register keeps OLD and the original insertion order, and drops only the two
            // deleted entries.
            using (var r = new StreamReader(file))
                Assert.Equal(new[] { "XYZ", "OLD", "QRS" }, ((XmlProjectList)new XmlSerializer(typeof(XmlProjectList)).Deserialize(r)).Project.Select(p => p.Project));
            Field<TextBox>(form, "txtFilter").Text = "";
            Assert.Equal(new[] { "QRS", "XYZ" }, shown());
        }
        // The temporary tree is removed only if every assertion above passed.
        Directory.Delete(root, true);
    }
}
