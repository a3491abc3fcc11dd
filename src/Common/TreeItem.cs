/*
 * Models a node of a folder tree that raises a change notification for each bound property and
 * rebuilds paths from its chain of Parent links. Climbing upward, the nearest node flagged IsRoot,
 * or else the top node, supplies the base folder. GetFullPath appends the Names of the nodes below
 * that base, and GetFolderRoot returns the base alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Catel.MVVM;
using System.IO;
using System.Windows;
using System.Collections;

namespace RalleVan.Common
{
    public class TreeItem : NotifiableObject
    {
        private string name;
        /// <summary>
        /// Unlike the other properties, this raises no change notification, and the constructor
        /// starts it as false.
        /// </summary>
        public bool IsFullyLoaded { get; set; }
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyPropertyChanged(() => Name);
            }
        }

        private string root;
        public string FolderRoot
        {
            get { return root; }
            set
            {
                root = value; NotifyPropertyChanged(() => FolderRoot);
            }
        }

        private int connectionID;
        public int ConnectionID
        {
            get { return connectionID; }
            set { connectionID = value; NotifyPropertyChanged(() => ConnectionID); }
        }
        private TreeItem parent;
        public TreeItem Parent
        {
            get { return parent; }
            set
            {
                parent = value;
                NotifyPropertyChanged(() => Parent);
            }
        }
        /// <summary>
        /// Paths are built only from Parent links, so a node added here must also have been
        /// constructed with this node as its parent.
        /// </summary>
        private ObservableCollection<TreeItem> childs;
        public ObservableCollection<TreeItem> Childs
        {
            get { return childs; }
            set
            {
                childs = value;
                NotifyPropertyChanged(() => Childs);
            }
        }
        /// <summary>
        /// Marks a node whose FolderRoot starts a path, and both path methods stop climbing at the
        /// first such node.
        /// </summary>
        private bool isRoot;
        public bool IsRoot
        {
            get { return isRoot; }
            set
            {
                isRoot = value;
                NotifyPropertyChanged(() => IsRoot);
            }
        }
        /// <summary>
        /// Every node starts unflagged and not fully loaded, with an empty child list, so a caller
        /// that wants a root sets IsRoot afterwards.
        /// </summary>
        public TreeItem(string name, string root, TreeItem parent, int connectionID)
        {
            this.Name = name;
            this.FolderRoot = root;
            this.IsRoot = false;
            this.IsFullyLoaded = false;
            this.Parent = parent;
            this.ConnectionID = connectionID;
            this.Childs = new ObservableCollection<TreeItem>();
        }
        public string GetFullPath()
        {
            // Names are collected leaf-first, so popping the stack yields them root-first.
            Stack<string> stack = new Stack<string>();
            var iter = this;
            // The first node marked IsRoot contributes only its FolderRoot, never its Name; so
            // does the top node, unless it has no FolderRoot, as a top-level drive gives its Name.
            while (iter.Parent != null)
            {
                if (iter.IsRoot)
                    break;
                stack.Push(iter.Name);
                iter = iter.Parent;
            }
            stack.Push(iter.Parent == null && iter.FolderRoot == "" ? iter.Name : iter.FolderRoot);

            // For example, node b under a under a root node whose FolderRoot is C:\data builds
            // C:\data, then C:\data\a, then C:\data\a\b.
            string ret = stack.Pop();

            while (stack.Count > 0)
            {
                // No separator follows an empty base or one already ending in a slash, and a base
                // starting with / switches to forward slashes, so /home plus a gives /home/a.
                if (ret != "" && !ret.EndsWith("/") && !ret.EndsWith("\\"))
                {
                    if (ret.StartsWith("/"))
                        ret += '/';
                    else
                        ret += '\\';
                }

                ret += stack.Pop();
            }

            return ret;
        }

        /// <summary>
        /// Climbs the same way as GetFullPath but returns only the base, which is the empty string
        /// for a drive node at the top.
        /// </summary>
        public string GetFolderRoot()
        {
            var iter = this;
            while (iter.Parent != null)
            {
                if (iter.IsRoot)
                    return iter.FolderRoot;
                iter = iter.Parent;
            }
            return iter.FolderRoot;
        }
    }
    public class DriveTreeItem : TreeItem
    {

        public DriveType DriveType { get; set; }
        /// <summary>
        /// Drive nodes get an empty FolderRoot and ConnectionID 0, so at the top of a tree
        /// GetFullPath uses their Name as the base.
        /// </summary>
        public DriveTreeItem(string name, DriveType driveType, TreeItem parent)
            : base(name, "", parent, 0)
        {
            DriveType = driveType;
        }
    }
}
