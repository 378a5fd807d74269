/*
 * In-memory tree of a package's folders and files, each knowing its parent, with children kept in
 * name-sorted lists. FullName walks the parents up to the root and joins the names with slashes,
 * leaving out the root's own name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Markup;
using ElnoVan;

namespace BRIROTO.DataModel.Package
{
    class PackageDir
    {
        public string Name { get; private set; }
        public PackageDir Parent { get; private set; }
        public SortedList<string, PackageDir> SubDirectories { get; private set; }
        public SortedList<string, PackageFile> Files { get; private set; }
        /// <summary>
        /// Parent must be non-null. Names are pushed while walking up and popped root-first: with
        /// root r holding a, which holds b, b's FullName is "/a/b".
        /// </summary>
        public string FullName
        {
            get
            {
                var stack = new Stack<string>();
                stack.Push(Name);
                var pr = Parent;
                while (pr.Parent.IsNotNull())
                {
                    stack.Push(pr.Name);
                    pr = pr.Parent;
                }

                var sb = new StringBuilder();
                while (stack.Count > 0)
                {
                    sb.Append("/");
                    sb.Append(stack.Pop());
                }
                return sb.ToString();
            }
        }

        internal PackageDir(string name, PackageDir parent)
        {
            this.Name = name;
            this.Parent = parent;
            this.SubDirectories = new SortedList<string, PackageDir>();
            this.Files = new SortedList<string, PackageFile>();
        }
    }

    class PackageFile
    {
        public string Name { get; private set; }
        public PackageDir Parent { get; private set; }

        internal PackageFile(string name, PackageDir parent)
        {
            this.Name = name;
            this.Parent = parent;
        }

        /// <summary>
        /// Relative URI from FullName, for example "/a/f.txt" for file f.txt in folder a under the
        /// root.
        /// </summary>
        public Uri Uri
        {
            get
            {
                return new Uri(FullName, UriKind.Relative);
            }
        }

        /// <summary>
        /// Same walk as PackageDir.FullName; a file directly under the root gives "/" plus its
        /// name.
        /// </summary>
        public string FullName
        {
            get
            {
                var stack = new Stack<string>();
                stack.Push(Name);
                var pr = Parent;
                while (pr.Parent.IsNotNull())
                {
                    stack.Push(pr.Name);
                    pr = pr.Parent;
                }
                var sb = new StringBuilder();
                while (stack.Count > 0)
                {
                    sb.Append("/");
                    sb.Append(stack.Pop());
                }
                return sb.ToString();
            }
        }
    }
}
