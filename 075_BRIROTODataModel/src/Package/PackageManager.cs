/*
 * Manages ZIP-based System.IO.Packaging packages in memory. A file is copied into a working stream
 * and the Package is opened over that stream, so changes reach disk only when Save copies the
 * stream back. Packages opened by path are shared through a static registry keyed by path: several
 * PackageManager instances can wrap one PackageData, and each one counts in its RefCount. Dispose
 * closes the package and drops the registry entry only when the last of those instances is
 * released. Reads and writes lock the shared PackageData.Lock, and the Root tree mirrors part
 * names as parts are loaded or created.
 */
namespace BRIROTO.DataModel.Package
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.IO.Packaging;
	using System.Threading;
	using ElnoVan;

	#region Non-Public Classes

	internal class PackageManager : StorePackage, IDisposable
	{
		private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(PackageManager));

		/// <summary>
		/// Registry of packages opened by path; it is also the lock that serializes opening,
		/// snapshotting and releasing them.
		/// </summary>
		private static Dictionary<string, PackageData> s_openPackages = new Dictionary<string, PackageData>();
		private object s_PackagesLock = new object();

		private object m_DisposeLock = new object();
		private PackageData m_packageData;
		private bool m_isDisposed = false;

		internal override object Lock
		{
			get
			{
				return m_packageData.Lock;
			}
		}

		internal override PackageDir Root
		{
			get
			{
				return m_packageData.Root;
			}
		}

		internal override string FileName
		{
			get
			{
				return Path.GetFileName(m_packageData.Path);
			}
		}

		/// <summary>
		/// Returns the package bytes without registering anything. For a registered path, the live
		/// package is flushed and closed so the working stream holds a complete archive. The bytes
		/// are copied into a new MemoryStream, and the package is reopened over the same working
		/// stream so other holders keep working. Otherwise the file is read into a fresh working
		/// stream, with up to four attempts 500 ms apart. Null comes back when the file is missing
		/// or every attempt fails.
		/// </summary>
		internal static Stream GetPackageStream(string filePath)
		{
			PackageData packageData;
			bool tryCreate;
			bool opened;

			lock(s_openPackages)
			{
				if(s_openPackages.TryGetValue(filePath, out packageData))
				{
					lock(packageData.Lock)
					{
						packageData.Package.Flush();
						packageData.Package.Close();

						MemoryStream rv = new MemoryStream();

						packageData.WorkingStream.Position = 0;
						StreamHelper.CopyTo(packageData.WorkingStream, rv);
						packageData.WorkingStream.Position = 0;

						packageData.Package = Package.Open(packageData.WorkingStream, FileMode.Open, FileAccess.ReadWrite);

						return rv;
					}
				}
			}

			tryCreate = false;

			packageData = new PackageData()
			{
				Path = filePath,
			};

			for(int ii = 0; ii < 4; ++ii)
			{
				if(opened = TryOpenFile(packageData, out tryCreate))
				{
					packageData.WorkingStream.Position = 0;
					return packageData.WorkingStream;
				}
				else
				{
					if(tryCreate)
					{
						break;
					}

					Thread.Sleep(500);
				}
			}

			return null;
		}

		/// <summary>
		/// Returns a new wrapper over the shared data when the path is registered; otherwise it
		/// loads the file and registers it. Opening is retried four times with 500 ms pauses unless
		/// the file is absent. If no package results, an empty one is created on the working stream
		/// when createIfMissing is true. Null is returned when createIfMissing is false or when
		/// creation throws.
		/// </summary>
		internal static PackageManager GetPackage(string filePath, bool createIfMissing)
		{
			lock(s_openPackages)
			{
				PackageData packageData;
				if(s_openPackages.TryGetValue(filePath, out packageData))
				{
					PackageManager rv = new PackageManager(packageData);

					return rv;
				}
				else
				{
					packageData = new PackageData()
					{
						CanSave = true,
						Path = filePath,
					};

					bool tryCreate = false;

					for(int ii = 0; ii < 4; ++ii)
					{
						bool opened = TryOpenFile(packageData, out tryCreate);
						if(opened)
						{
							packageData.WorkingStream.Position = 0;
							packageData.Package = Package.Open(packageData.WorkingStream, FileMode.OpenOrCreate, FileAccess.ReadWrite);
							break;
						}
						else
						{
							if(tryCreate)
							{
								break;
							}

							Thread.Sleep(500);
						}
					}

					// Also covers a file that exists but could not be read in any attempt, so it
					// is handled like a missing file.
					tryCreate |= packageData.Package.IsNull();

					PackageManager rv;
					if(tryCreate)
					{
						if(!createIfMissing)
						{
							return null;
						}

						try
						{
							packageData.Package = Package.Open(packageData.WorkingStream, FileMode.Create);
							rv = new PackageManager(packageData);
						}
						catch(Exception x)
						{
							logger.Error("Could not open file: " + filePath, x);
							return null;
						}
					}
					else
					{
						rv = new PackageManager(packageData);
					}

					// The tree is built from the loaded parts before registration; loading is not
					// a change, so DataNeedsSaved is reset.
					rv.InitRoot();
					packageData.DataNeedsSaved = false;

					s_openPackages.Add(filePath, packageData);

					return rv;
				}
			}
		}

		private void InitRoot()
		{
			foreach(PackagePart part in m_packageData.Package.GetParts())
			{
				RecordPath(part.Uri.OriginalString);
			}
		}

		/// <summary>
		/// Copies the whole file into data.WorkingStream, opened with FileShare.Read. tryCreate is
		/// set only when the file does not exist, which tells callers that retrying is pointless.
		/// On a read error, the partly filled stream is truncated so the next attempt starts empty.
		/// </summary>
		private static bool TryOpenFile(PackageData data, out bool tryCreate)
		{
			tryCreate = false;

			FileInfo fileInfo = new FileInfo(data.Path);

			if(!fileInfo.Exists)
			{
				tryCreate = true;
				return false;
			}

			try
			{
				using(FileStream readStream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					StreamHelper.CopyTo(readStream, data.WorkingStream);
					data.FromFile = true;
				}
			}
			catch(Exception x)
			{
				logger.Error("Error opening file", x);
				data.WorkingStream.SetLength(0);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Wraps a caller's stream, or an internal MemoryStream when inputStream is null. Saving to
		/// a file needs allowSaveToFile, non-read-only access and a non-empty savePath. The result
		/// is never registered, so Dispose closes it directly rather than through the reference
		/// count.
		/// </summary>
		internal static PackageManager GetPackage(Stream inputStream, FileMode fileMode, FileAccess packageAccess, string savePath, bool allowSaveToFile)
		{
			PackageData data = new PackageData()
			{
				CanSave = (allowSaveToFile && packageAccess != FileAccess.Read && !string.IsNullOrEmpty(savePath)),
			};

			if(inputStream.IsNull())
			{
				inputStream = data.WorkingStream;
			}
			else
			{
				// The caller's stream replaces the internal one and is flagged so that releasing
				// the package leaves it open.
				data.WorkingStream.Dispose();
				data.DisposeWorkingStream = false;
				data.WorkingStream = inputStream;
			}

			if(fileMode == FileMode.Create || fileMode == FileMode.CreateNew)
			{
				data.Package = Package.Open(data.WorkingStream, fileMode);
			}
			else
			{
				data.Package = Package.Open(data.WorkingStream, fileMode, packageAccess);
			}

			data.Path = savePath;

			PackageManager rv = new PackageManager(data);
			rv.InitRoot();
			return rv;
		}

		private PackageManager(PackageData packageData)
		{
			// Every instance adds one reference, and Dispose removes it.
			Interlocked.Increment(ref packageData.RefCount);
			m_packageData = packageData;
		}

		internal bool IsInMemory { get { return !m_packageData.FromFile; } }

		private Stream GetReadStream(Uri partUri)
		{
			lock(m_packageData.Lock)
			{
				Package package = m_packageData.Package;
				PackagePart part = package.GetPart(partUri);
				Stream rv = part.GetStream(FileMode.Open, FileAccess.Read);

				return rv;
			}
		}

		/// <summary>
		/// Copies the part into a new MemoryStream so the result stays usable after the lock is
		/// released; returns null for a missing part.
		/// </summary>
		internal override Stream ReadStream(string path)
		{
			lock(m_packageData.Lock)
			{
				Uri partUri = new Uri(path, UriKind.Relative);

				if(!m_packageData.Package.PartExists(partUri))
				{
					return null;
				}

				using(Stream readStream = GetReadStream(partUri))
				{
					MemoryStream rv = new MemoryStream();
					StreamHelper.CopyTo(readStream, rv);
					rv.Position = 0;
					return rv;
				}
			}
		}

		/// <summary>
		/// Part URIs are gathered first and deleted only after the enumeration ends. Root is
		/// cleared as well, while DataNeedsSaved is left as it was.
		/// </summary>
		internal override void ClearAllFiles()
		{
			lock(m_packageData.Lock)
			{
				List<Uri> parts = new List<Uri>();

				foreach(PackagePart part in m_packageData.Package.GetParts())
				{
					parts.Add(part.Uri);
				}

				foreach(Uri uri in parts)
				{
					m_packageData.Package.DeletePart(uri);
				}

				this.Root.Files.Clear();
				this.Root.SubDirectories.Clear();
			}
		}

		internal void Save()
		{
			Save(m_packageData.Path);
		}

		/// <summary>
		/// Writes only when data was written since loading and saving is allowed. A package with
		/// zero or one part is also skipped, because counting stops at two; for example, a package
		/// holding a single part returns without touching the disk. The package is closed first so
		/// the stream holds a finished archive, and the finally block reopens it even when the file
		/// write fails.
		/// </summary>
		internal void Save(string path)
		{
			lock(m_packageData.Lock)
			{
				if(!m_packageData.DataNeedsSaved)
				{
					return;
				}

				if(!m_packageData.CanSave || string.IsNullOrEmpty(path))
				{
					return;
				}

				int count = 0;

				foreach(PackagePart _ in m_packageData.Package.GetParts())
				{
					++count;

					if(count > 1)
					{
						break;
					}
				}

				if(count <= 1)
				{
					return;
				}

				m_packageData.Package.Flush();

				var fileInfo = new FileInfo(path);

				m_packageData.Package.Close();

				try
				{
					// An existing read-only file is left untouched and no error is raised; the
					// package is still reopened.
					if(!fileInfo.Exists || (fileInfo.Attributes & FileAttributes.ReadOnly) == 0)
					{
						fileInfo.Directory.Create();
						using(FileStream fileStream = fileInfo.Open(FileMode.Create, FileAccess.Write, FileShare.None))
						{
							m_packageData.WorkingStream.Position = 0;
							StreamHelper.CopyTo(m_packageData.WorkingStream, fileStream);
							m_packageData.FromFile = true;
						}
					}
				}
				catch(Exception x)
				{
					logger.Error("Error saving whole Package", x);
				}
				finally
				{
					m_packageData.WorkingStream.Position = 0;
					m_packageData.Package = Package.Open(m_packageData.WorkingStream, FileMode.Open, FileAccess.ReadWrite);
				}
			}
		}



		/// <summary>
		/// Creates the part and records it in Root when missing; otherwise it reuses the part.
		/// Opening the part stream with FileMode.Create replaces its old content. The source is
		/// rewound to 0, so it must be seekable, and all of it is copied. Marks the shared data as
		/// needing a save.
		/// </summary>
		private void WriteStream(Uri partUri, Stream stream, string contentType, CompressionOption compressionOption)
		{
			lock(m_packageData.Lock)
			{
				if(!CanWrite)
				{
					throw new InvalidOperationException("Cannot write to a read-only package.");
				}

				//-------------------------------------------------------------
				// Create the part if it doesn't exist

				Package package = m_packageData.Package;
				PackagePart part;

				if(!package.PartExists(partUri))
				{
					part = package.CreatePart(partUri, contentType, compressionOption);
					RecordPath(partUri.OriginalString);
				}
				else
				{
					part = package.GetPart(partUri);
				}

				//-------------------------------------------------------------
				// Copy the data to the part

				using(Stream dest = part.GetStream(FileMode.Create, FileAccess.Write))
				{
					stream.Position = 0;

					StreamHelper.CopyTo(stream, dest);

					dest.Flush();
					dest.Close();
				}

				m_packageData.DataNeedsSaved = true;
			}
		}

		#region IDisposable implementation

		~PackageManager() { Dispose(false); }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Marks this instance disposed once under m_DisposeLock and does nothing further during
		/// runtime shutdown. For a registered package, only the release that drops RefCount to zero
		/// does the cleanup: it flushes when saving is allowed, closes the package, disposes an
		/// owned working stream and removes the registry entry. Unregistered packages are flushed
		/// and closed directly, and only from Dispose, not from the finalizer.
		/// </summary>
		private void Dispose(bool disposing)
		{
			lock(m_DisposeLock)
			{
				if(m_isDisposed)
					return;

				m_isDisposed = true;
			}

			if(Environment.HasShutdownStarted)
				return;

			lock(s_openPackages)
			{
				PackageData packageData;
				// Path is null for a stream package given no savePath. The identity check ensures
				// this instance's data is the one registered under that path.
				if(m_packageData.Path != null && s_openPackages.TryGetValue(m_packageData.Path, out packageData) && packageData == m_packageData)
				{
					if(Interlocked.Decrement(ref packageData.RefCount) == 0)
					{
						lock(m_packageData.Lock)
						{
							if(m_packageData.CanSave)
							{
								m_packageData.Package.Flush();
							}

							m_packageData.Package.Close();

							if(m_packageData.DisposeWorkingStream)
							{
								m_packageData.WorkingStream.Dispose();
							}

							s_openPackages.Remove(m_packageData.Path);
						}
					}
				}
				else if(disposing)
				{
					if(m_packageData.CanSave)
					{
						m_packageData.Package.Flush();
					}

					m_packageData.Package.Close();
				}
			}
		}
		#endregion

		#region StorePackage overrides

		/// <summary>
		/// Follows the access the package was opened with; FileAccess.Read makes every write method
		/// throw.
		/// </summary>
		internal override bool CanWrite
		{
			get
			{
				lock(m_packageData.Lock)
				{
					bool rv = m_packageData.Package.FileOpenAccess != FileAccess.Read;

					return rv;
				}
			}
		}

		internal override bool PartExists(string path)
		{
			lock(Lock)
			{
				var uri = new Uri(path, UriKind.Relative);

				bool rv = m_packageData.Package.PartExists(uri);

				return rv;
			}
		}

		protected override void Write(string path, StoreFileV2 dataStore)
		{
			if(!CanWrite)
			{
				throw new Exception("Unable to write to read-only package");
			}

			using(Stream stream = dataStore.SaveToStream())
			{
				lock(Lock)
				{
					WriteStream(new Uri(path, UriKind.Relative), stream, "text/xml", CompressionOption.Maximum);
				}
			}
		}

		protected override void Write(string path, StoreFile dataStore)
		{
			if(!CanWrite)
			{
				throw new Exception("Unable to write to read-only package");
			}

			using(Stream stream = dataStore.SaveToStream())
			{
				lock(Lock)
				{
					WriteStream(new Uri(path, UriKind.Relative), stream, "text/xml", CompressionOption.Maximum);
				}
			}
		}

		internal override void WriteStream(string path, Stream toWrite)
		{
			if(!CanWrite)
			{
				throw new Exception("Unable to write to read-only package");
			}

			lock(Lock)
			{
				WriteStream(new Uri(path, UriKind.Relative), toWrite, "application/zip", CompressionOption.NotCompressed);
			}
		}

		internal override bool ReadPart(string subFolder, string fileName, bool readData, StoreFileV2 store)
		{
			lock(Lock)
			{
				string path = GetStorePath(subFolder, fileName);

				Uri partUri = new Uri(path, UriKind.Relative);

				if(!m_packageData.Package.PartExists(partUri))
				{
					return false;
				}

				using(Stream readStream = GetReadStream(partUri))
				{
					store.LoadFromStream(readStream, readData);
					return true;
				}
			}
		}

		internal override bool ReadPart(string subFolder, string fileName, bool readData, StoreFile store)
		{
			lock(Lock)
			{
				string path = GetStorePath(subFolder, fileName);

				Uri partUri = new Uri(path, UriKind.Relative);

				if(!m_packageData.Package.PartExists(partUri))
				{
					return false;
				}

				using(Stream readStream = GetReadStream(partUri))
				{
					store.LoadFromStream(readStream, readData);
					return true;
				}
			}
		}

		/// <summary>
		/// Uses getTypedFile when given, falling back to BasicStoreFile when the delegate is absent
		/// or returns null; returns null for a missing part.
		/// </summary>
		internal override StoreFile ReadPart(string path, bool readData, Func<StoreFile> getTypedFile)
		{
			lock(Lock)
			{
				Uri partUri = new Uri(path, UriKind.Relative);

				if(!m_packageData.Package.PartExists(partUri))
				{
					return null;
				}

				using(Stream readStream = GetReadStream(partUri))
				{
					StoreFile store = null;

					if(getTypedFile.IsNotNull())
					{
						store = getTypedFile();
					}

					if(store.IsNull())
					{
						store = new BasicStoreFile();
					}

					store.LoadFromStream(readStream, readData);
					return store;
				}
			}
		}

		#endregion

		/// <summary>
		/// State shared by every PackageManager over one package. FromFile records whether the
		/// bytes came from, or were last saved to, disk. DisposeWorkingStream is false when the
		/// stream belongs to the caller.
		/// </summary>
		private class PackageData
		{
			public object Lock = new object();
			public bool DisposeWorkingStream = true;
			public Stream WorkingStream = new MemoryStream();
			public Package Package = null;
			public int RefCount = 0;
			public string Path = string.Empty;
			public bool DataNeedsSaved = false;
			public PackageDir Root = new PackageDir(string.Empty, null);
			public bool FromFile = false;
			public bool CanSave = false;
		}
	}

	#endregion

}
