using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DetailClass;

/// <summary>
/// Starts Form1 on INI files in a temporary folder and drives it through its menus and handlers;
/// modal boxes (input boxes, messages) are answered and closed by a timer.
/// </summary>
sealed class Ui : IDisposable
{
    public static readonly Encoding Gbk = Encoding.GetEncoding("GBK");
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "dc" + Guid.NewGuid().ToString("N"));
    public readonly List<string> Messages = new List<string>();
    public readonly Queue<string> Answers = new Queue<string>();
    public Form1 Form;
    readonly Timer timer = new Timer { Interval = 50 };

    [DllImport("__Internal")]
    static extern int mono_runtime_set_main_args(int argc, string[] argv);

    /// <summary>Starts the program as "DetailClass.exe DIR" with the INI files (those not null) in DIR/sys.</summary>
    public Ui(string classIni, string attriIni, string templateIni = "")
    {
        Directory.CreateDirectory(Path.Combine(Dir, "sys"));
        timer.Tick += Answer;
        timer.Start();
        Write("detailclass.ini", classIni);
        Write("classattri.ini", attriIni);
        Write("detailtemplate.ini", templateIni);
        mono_runtime_set_main_args(2, new[] { Path.Combine(Dir, "DetailClass.exe"), Dir });
        Form = new Form1();
        Form.Show();
        Application.DoEvents();
    }

    public void Write(string name, string text)
    {
        if (text != null) File.WriteAllText(Path.Combine(Dir, "sys", name), text.Replace("\n", "\r\n"), Gbk);
    }

    public string Read(string name) => File.ReadAllText(Path.Combine(Dir, "sys", name), Gbk).Replace("\r\n", "\n");

    void Answer(object sender, EventArgs e)
    {
        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
        {
            TextBox box = f.Controls.OfType<TextBox>().FirstOrDefault();
            FolderBrowserDialog folder = f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f) as FolderBrowserDialog;
            if (folder != null)
                folder.SelectedPath = Answers.Dequeue();
            else if (box != null)
                box.Text = Answers.Count > 0 ? Answers.Dequeue() : "";
            else
                Messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f));
            f.Close();
        }
    }

    public T Get<T>(string field) => (T)typeof(Form1).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);

    /// <summary>Clicks item i of one of the form's context menus.</summary>
    public void Menu(string menu, int i, params string[] answers)
    {
        foreach (string a in answers) Answers.Enqueue(a);
        Get<ContextMenu>(menu).MenuItems[i].PerformClick();
        Application.DoEvents();
    }

    /// <summary>Runs a handler that the form hooks to a control's event.</summary>
    public void Raise(string handler, params string[] answers)
    {
        foreach (string a in answers) Answers.Enqueue(a);
        typeof(Form1).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, new object[] { null, null });
        Application.DoEvents();
    }

    public void Key(Keys keys, params string[] answers)
    {
        foreach (string a in answers) Answers.Enqueue(a);
        typeof(Form1).GetMethod("Form1_KeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, new object[] { Form, new KeyEventArgs(keys) });
        Application.DoEvents();
    }

    public TreeView Tree => Get<TreeView>("treeView1");
    public ListView List(int n) => Get<ListView>("listView" + n);

    public void Select(string cls)
    {
        Tree.SelectedNode = Tree.Nodes.Cast<TreeNode>().SelectMany(Flat).First(n => n.Text == cls);
        Application.DoEvents();
    }

    static IEnumerable<TreeNode> Flat(TreeNode n) => new[] { n }.Concat(n.Nodes.Cast<TreeNode>().SelectMany(Flat));

    public string TreeText => string.Join(",", Tree.Nodes.Cast<TreeNode>().SelectMany(Flat).Select(n => (n.Parent == null ? "" : n.Parent.Text + "/") + n.Text));

    public static string Items(ListView lv) => string.Join(",", lv.Items.Cast<ListViewItem>().Select(i => i.Text));

    public void Dispose()
    {
        timer.Stop();
        Form.Dispose();
        Directory.Delete(Dir, true);
    }
}
