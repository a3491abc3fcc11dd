using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using DalviFen;
using RalleVan.Common;
using RalleVan.Models;
using RalleVan.Views;
using TraceTool;

namespace RalleVan.Controls
{
    /// <summary>
    /// The folder tree of FolderPicker: this PC's drives for connection 0, otherwise the device's
    /// folders below the root it is given. Folders are listed one level at a time, when opened.
    /// </summary>
    public partial class FolderPickerControl : UserControl
    {
        public FolderPickerControl()
        {
            InitializeComponent();
        }

        /// <summary>Returned by SelectedPath while no folder is selected.</summary>
        public string InitialPath { private get; set; }

        /// <summary>The full path of the selected folder, as its connection names it.</summary>
        public string SelectedPath
        {
            get
            {
                var item = tree.SelectedItem as TreeItem;
                return item != null ? item.GetFullPath() : InitialPath;
            }
        }

        /// <summary>
        /// Shows the drives of this PC when connectionID is 0, else the one folder root on the
        /// device, with nothing below them listed yet.
        /// </summary>
        public void Init(FolderModel root, int connectionID)
        {
            var top = new TreeItem("", "", null, connectionID) { IsFullyLoaded = true };
            if (connectionID == 0)
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                    AddFolder(top, new DriveTreeItem(drive.Name, drive.DriveType, top));
            }
            else
            {
                AddFolder(top, new TreeItem(root.FolderName, root.FolderRoot, top, connectionID) { IsRoot = true });
            }
            tree.ItemsSource = top.Childs;
        }

        /// <summary>
        /// Asks for a name and makes that folder in the selected one. The engine makes no folders
        /// on a device, so this works on this PC only.
        /// </summary>
        public void CreateNewFolder()
        {
            var parent = tree.SelectedItem as TreeItem;
            if (parent == null)
                return;
            if (parent.ConnectionID != 0)
            {
                TTrace.Warning.Send("New folders can only be made on this PC");
                return;
            }
            var input = new InputDialog { Message = "Name of the new folder:", Owner = Window.GetWindow(this) };
            if (input.ShowDialog() != true || string.IsNullOrWhiteSpace(input.InputText))
                return;
            try
            {
                Directory.CreateDirectory(Path.Combine(parent.GetFullPath(), input.InputText));
                parent.IsFullyLoaded = false;
                Load(parent);
            }
            catch (Exception e)
            {
                TTrace.Error.Send("Failed to create folder {0}", e.Message);
            }
        }

        /// <summary>Adds a folder with a blank child, so it shows as openable until it is listed.</summary>
        private static void AddFolder(TreeItem parent, TreeItem item)
        {
            item.Childs.Add(new TreeItem("", "", item, item.ConnectionID));
            parent.Childs.Add(item);
        }

        private void OnExpanded(object sender, RoutedEventArgs e)
        {
            var item = ((FrameworkElement)e.OriginalSource).DataContext as TreeItem;
            if (item != null)
                Load(item);
        }

        /// <summary>
        /// Lists the folders in item once. Each keeps the full path its connection gave as its
        /// FolderRoot, with IsRoot set, so GetFullPath returns that path.
        /// </summary>
        private void Load(TreeItem item)
        {
            if (item.IsFullyLoaded)
                return;
            item.IsFullyLoaded = true;
            item.Childs.Clear();
            try
            {
                string path = item.GetFullPath();
                string[] folders;
                if (item.ConnectionID == 0)
                {
                    folders = Directory.GetDirectories(path, "*", new EnumerationOptions());
                }
                else
                {
                    string file = App.Singleton.Ultrasynclib.GetConnection(item.ConnectionID).List(path == "" ? "*" : path, ListFlags.DirectoriesOnly, 1);
                    folders = XDocument.Load(file).Root.Elements("LS").Elements("Directory").Select(d => d.Value).ToArray();
                }
                foreach (string folder in folders)
                    AddFolder(item, new TreeItem(PathHelper.GetFolderName(folder), folder, item, item.ConnectionID) { IsRoot = true });
            }
            catch (Exception e)
            {
                TTrace.Error.Send("Failed to list folders {0}", e.Message);
            }
        }
    }
}
