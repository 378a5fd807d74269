/*
 * Creates one instance of every concrete class that can be assigned to T, found in the .dll files
 * directly inside directoryPath; a missing directory gives an empty list, and assemblies or types
 * that fail to load or construct are skipped silently.
 */
namespace ElnoVan
{
	#region using Directives...

	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;

	#endregion

	public static class BasicFactory
	{
		public static List<T> GetAllObjects<T>(string directoryPath)
		{
			var plugins = new List<T>();
			if (Directory.Exists(directoryPath) == false)
			{
				return plugins;
			}

			string[] dlls = Directory.GetFiles(directoryPath, "*.dll", SearchOption.TopDirectoryOnly);

			foreach (string dllFile in dlls)
			{
				try
				{
					var assembly = Assembly.LoadFrom(dllFile);
					if (assembly == null)
					{
						continue;
					}

					Type[] types = assembly.GetTypes();
					if (types == null)
					{
						continue;
					}

					foreach (var type in types)
					{
						try
						{
							if ((type.IsAbstract == false) && (type.IsClass) && (typeof(T).IsAssignableFrom(type)))
							{
								// Passing true lets a non-public parameterless constructor be
								// used.
								T plugin = (T)Activator.CreateInstance(type, true);
								plugins.Add(plugin);
							}
						}
						catch
						{
						}
					}
				}
				catch
				{
				}
			}

			return plugins;
		}
	}
}
