/*
 * Base for package storage. It maps a subfolder and part name to a rooted path ending in .xml,
 * keeps the Root tree of PackageDir and PackageFile nodes in step with part paths, and supplies
 * shared XML reader and writer settings. Subclasses provide the lock, the tree and the actual part
 * access. The helpers here call those abstract members while holding Lock.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using ElnoVan;

namespace BRIROTO.DataModel.Package
{
	#region Non-Public Classes

	internal abstract class StorePackage
	{
		internal abstract object Lock { get; }

		internal abstract PackageDir Root { get; }

		internal abstract string FileName { get; }

		internal abstract bool CanWrite { get; }

		/// <summary>
		/// Walks Root one '/'-separated segment at a time and returns null at the first missing
		/// subdirectory; an empty or all-slash folder returns Root itself.
		/// </summary>
		internal PackageDir GetDirectory(string folder)
		{
			PackageDir parent = Root;
			string[] pathParts = folder.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

			lock(Lock)
			{
				for(int ii = 0; ii < pathParts.Length; ++ii)
				{
					string name = pathParts[ii];

					if(!parent.SubDirectories.TryGetValue(name, out parent))
					{
						return null;
					}
				}
			}

			return parent;
		}

		internal bool PartExists(string subFolder, string fileName)
		{
			return PartExists(GetStorePath(subFolder, fileName));
		}

		internal abstract bool PartExists(string path);

		internal void WritePart(string subFolder, StoreFileV2 dataStore)
		{
			Write(GetStorePath(subFolder, dataStore), dataStore);
		}

		internal bool WritePart(string subFolder, StoreFile dataStore, bool configData)
		{
			Write(GetStorePath(subFolder, dataStore), dataStore);

			return true;
		}

		protected abstract void Write(string path, StoreFileV2 dataStore);

		protected abstract void Write(string path, StoreFile dataStore);

		internal StoreFile ReadPart(string subFolder, string fileName, bool readData, Func<StoreFile> getTypedFile)
		{
			return ReadPart(GetStorePath(subFolder, fileName), readData, getTypedFile);
		}

		internal abstract StoreFile ReadPart(string path, bool readData, Func<StoreFile> getTypedFile);

		/// <summary>
		/// Writes only when the stored part is absent, unreadable, or has a lower SavedVersion. For
		/// example, a saved version of 3 against a store version of 3 returns false without
		/// writing. The header-only read (readData false) and the write happen under one lock.
		/// </summary>
		private bool WritePartIfNewer(string subFolder, StoreFile store)
		{
			string path = GetStorePath(subFolder, store);

			lock(Lock)
			{
				if(PartExists(path))
				{
					StoreFile savedStore;

					try
					{
						savedStore = ReadPart(path, false, null);
					}
					catch(Exception x)
					{
						StoreSection.logger.Error("Error reading part", x);
						savedStore = null;
					}

					if(savedStore.IsNotNull() && savedStore.SavedVersion >= store.SavedVersion)
					{
						return false;
					}
				}

				Write(path, store);

				return true;
			}
		}

		internal static string GetStorePath(string subFolder, StoreFileV2 dataStore)
		{
			return GetStorePath(subFolder, dataStore.PartName);
		}

		internal static string GetStorePath(string subFolder, StoreFile dataStore)
		{
			return GetStorePath(subFolder, dataStore.PartName);
		}

		/// <summary>
		/// Always adds a leading slash and an .xml suffix: ("a/b", "x") gives "/a/b/x.xml", ("/a",
		/// "x") gives "/a/x.xml", and a null or empty subFolder gives "/x.xml".
		/// </summary>
		internal static string GetStorePath(string subFolder, string fileName)
		{
			StringBuilder sb = new StringBuilder();

			if(!string.IsNullOrEmpty(subFolder))
			{
				if(subFolder[0] != '/')
				{
					sb.Append("/");
				}

				sb.Append(subFolder);
			}

			sb.Append("/");
			sb.Append(fileName);
			sb.Append(".xml");

			return sb.ToString();
		}

		/// <summary>
		/// Creates directory nodes on demand for every segment but the last, which becomes a file
		/// node; repeating a path adds nothing. The path needs at least one non-empty segment,
		/// because pathParts[jj] is read after the loop.
		/// </summary>
		internal void RecordPath(string path)
		{
			string[] pathParts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

			lock(Lock)
			{
				PackageDir parent = Root;

				int jj = 0;
				for(; jj < pathParts.Length - 1; ++jj)
				{
					string name = pathParts[jj];

					PackageDir child;
					if(!parent.SubDirectories.TryGetValue(name, out child))
					{
						child = new PackageDir(name, parent);
						parent.SubDirectories[name] = child;
					}

					parent = child;
				}

				string fileName = pathParts[jj];

				if(!parent.Files.ContainsKey(fileName))
				{
					parent.Files[fileName] = new PackageFile(fileName, parent);
				}
			}
		}

		/// <summary>
		/// Removes the file node; if a directory or the file is not in the tree, it returns without
		/// changes.
		/// </summary>
		internal void DeletePath(string path)
		{
			string[] pathParts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

			lock(Lock)
			{
				PackageDir parent = Root;
				PackageDir child;

				int ii = 0;
				for(; ii < pathParts.Length - 1; ++ii)
				{
					string name = pathParts[ii];
					if(!parent.SubDirectories.TryGetValue(name, out child))
					{
						return;
					}
					parent = child;
				}

				string fileName = pathParts[ii];

				if(!parent.Files.Remove(fileName))
				{
					return;
				}

				//-----------------------------------------------------------------
				// Cleanup empty directories

				child = parent;
				// Walks upward, removing each directory left with no files and no subdirectories;
				// Root, whose Parent is null, is never removed.
				parent = parent.Parent;
				while(parent.IsNotNull() && child.Files.Count == 0 && child.SubDirectories.Count == 0)
				{
					parent.SubDirectories.Remove(child.Name);

					child = parent;
					parent = parent.Parent;
				}
			}
		}

		internal abstract void ClearAllFiles();

		/// <summary>
		/// Writes UTF-8 with no indentation or line breaks and with an XML declaration; CloseOutput
		/// false leaves the stream open for the caller.
		/// </summary>
		internal static XmlWriter GetStandardWriter(Stream writeStream)
		{
			return XmlWriter.Create(writeStream, new XmlWriterSettings()
			{
				CloseOutput = false,
				Encoding = Encoding.UTF8,
				NewLineChars = string.Empty,
				IndentChars = string.Empty,
				Indent = false,
				NewLineOnAttributes = false,
				OmitXmlDeclaration = false,
				CheckCharacters = false,
			});
		}

		/// <summary>
		/// Matches the standard writer but omits the declaration and uses ConformanceLevel.Auto, so
		/// a fragment can be written inside a larger document.
		/// </summary>
		internal static XmlWriter GetSubPartWriter(Stream writeStream)
		{
			return XmlWriter.Create(writeStream, new XmlWriterSettings()
			{
				CloseOutput = false,
				Encoding = Encoding.UTF8,
				NewLineChars = string.Empty,
				IndentChars = string.Empty,
				Indent = false,
				NewLineOnAttributes = false,
				ConformanceLevel = ConformanceLevel.Auto,
				OmitXmlDeclaration = true,
				CheckCharacters = false,
			});
		}

		/// <summary>
		/// Leaves the stream open and skips whitespace-only nodes; character checking is off, as in
		/// both writers.
		/// </summary>
		internal static XmlReader GetStandardReader(Stream readStream)
		{
			return XmlReader.Create(readStream, new XmlReaderSettings()
			{
				CloseInput = false,
				IgnoreWhitespace = true,
				CheckCharacters = false
			});
		}

		internal abstract void WriteStream(string path, Stream toWrite);

		internal abstract Stream ReadStream(string path);

		internal abstract bool ReadPart(string subFolder, string fileName, bool readData, StoreFileV2 store);

		internal abstract bool ReadPart(string subFolder, string fileName, bool readData, StoreFile store);

	}

	#endregion

}
