/*
 * Marks a class as a MEF export of IFileLoader whose Category, Name and Version become export
 * metadata.
 */
using System;
using System.ComponentModel.Composition;

namespace SELDALOR.VersionControlFramework
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class FileLoaderExportAttribute : ExportAttribute
    {
        public string Category { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// The export contract is always the IFileLoader type.
        /// </summary>
        public FileLoaderExportAttribute()
            : base(typeof(IFileLoader))
        {
        }
    }
}
