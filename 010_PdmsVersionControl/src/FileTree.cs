using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace PdmsVersionControl
{
    /// <summary>
    /// Shows a user's configuration folder as a tree of its folders and files, each node with a
    /// check box and its full path in Tag. Every node starts checked.
    /// </summary>
    public class FileTree
    {
        public TreeView m_fileTree;

        public void LoadFile(string folder)
        {
            m_fileTree.Nodes.Clear();
            m_fileTree.CheckBoxes = true;
            if (!Directory.Exists(folder))
            {
                return;
            }
            TreeNode root = m_fileTree.Nodes.Add(Path.GetFileName(folder));
            AddFolder(root, folder);
            m_fileTree.ExpandAll();
        }

        private void AddFolder(TreeNode node, string folder)
        {
            node.Tag = folder;
            node.Checked = true;
            foreach (string sub in Utils.GetAllFoldersInFolder(folder))
            {
                AddFolder(node.Nodes.Add(Path.GetFileName(sub)), sub);
            }
            foreach (string file in Utils.GetAllFilesInFolder(folder))
            {
                TreeNode leaf = node.Nodes.Add(Path.GetFileName(file));
                leaf.Tag = file;
                leaf.Checked = true;
            }
        }

        /// <summary>A folder's check goes to everything under it.</summary>
        public void NodeClick(TreeNode node)
        {
            foreach (TreeNode child in node.Nodes)
            {
                child.Checked = node.Checked;
                NodeClick(child);
            }
        }

        /// <summary>The full paths of the checked files under node.</summary>
        public List<string> GetAllSelectConfigFile(TreeNode node)
        {
            List<string> files = new List<string>();
            foreach (TreeNode child in node.Nodes)
            {
                if (child.Checked && File.Exists((string)child.Tag))
                {
                    files.Add((string)child.Tag);
                }
                files.AddRange(GetAllSelectConfigFile(child));
            }
            return files;
        }
    }
}
