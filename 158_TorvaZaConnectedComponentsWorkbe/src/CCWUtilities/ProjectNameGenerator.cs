using System;
using System.Linq;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
  public class ProjectNameGenerator
  {
    private const String SEPARATOR = "_";

    /// <summary>
    /// Returns the next available project name. For e.g. if the source directory
    /// contains A then we return A_1, if it contains A_1 then we return A_2 and so on.
    /// If we are given a source directory with A_9 then we return A_10 as expected.
    /// Leading zeroes in the suffix keep the suffix width.
    /// i.e. If name is A_000009 then we return A_000010.
    /// </summary>
    /// <param name="projectName"></param>
    /// <param name="sourcePath"></param>
    /// <returns></returns>
    public static String NextAvailableProjectName(String projectName, String sourcePath)
    {
        return NextAvailableProjectName(projectName, SELDALOR.ShellInterop.AppRegUtils.DefaultNewProjectFolder, sourcePath);
    }

        /// <summary>
        /// Returns the next available project name. For e.g. if the source directory
        /// contains A then we return A_1, if it contains A_1 then we return A_2 and so on.
        /// If we are given a source directory with A_9 then we return A_10 as expected.
        /// Leading zeroes in the suffix keep the suffix width.
        /// i.e. If name is A_000009 then we return A_000010.
        /// </summary>
        /// <param name="projectName"></param>
        /// <param name="destinationPath"></param>
        /// <param name="sourcePath"></param>
        /// <returns></returns>
        public static String NextAvailableProjectName(String projectName, String destinationPath, String sourcePath)
    {
      bool isSuffix = false;
      int intern_suffix = 0;
      // We need this for specifications where we want to retain the initial zeros
      // i.e. 00005 instead of 5
      String number_format = "{0}";

      // Any extension is dropped first, so "A_3.ccwsln" is handled as "A_3".
      if(System.IO.Path.HasExtension(projectName) == true)
          projectName = System.IO.Path.GetFileNameWithoutExtension(projectName); 

      // A separator at position 0 or at the end does not mark a suffix, so "_5" and "A_" are kept
      // whole as base names.
      if (projectName.LastIndexOf(SEPARATOR) > 0 && projectName.LastIndexOf(SEPARATOR) != (projectName.Length-1))
      {
        String suffix = projectName.Substring((projectName.LastIndexOf(SEPARATOR) + 1)); //Extract the suffix
        int temp_suffix;
        // Int32.TryParse also accepts signs and surrounding whitespace, and suffixes too large for
        // an int stay part of the name.
        if (Int32.TryParse(suffix, out temp_suffix)) //Check for suffixing which is all digits
        {
          isSuffix = true;
          projectName = projectName.Substring(0, projectName.LastIndexOf(SEPARATOR)); //Remove the suffix from the original
          intern_suffix = temp_suffix;
          // Leading zeros set a fixed width: "A_0009" gives the format {0:D4}, so the next name is
          // A_0010. A suffix that outgrows the width just gets longer.
          int initial_zeros = suffix.Length - temp_suffix.ToString().Length;

          if (initial_zeros > 0)
          {
            number_format = "{0:D" + suffix.Length + "}";
          }
        }
      }

      // Only names under destinationPath are checked; sourcePath is not used here.
      return GetNextProjectName(System.IO.Path.Combine(destinationPath, projectName), SEPARATOR + number_format, isSuffix, intern_suffix);
    }


    /// <summary>
    /// This method is the actual workhorse method and does the job for both Cloned and Default Projects.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="suffix"></param>
    /// <param name="isSuffix"></param>
    /// <param name="currentSuffix"></param>
    /// <returns></returns>
    private static string GetNextProjectName(string path, string suffix, bool isSuffix, int currentSuffix) 
    {
        string compositeFormat = path.Replace("{", "{{").Replace("}", "}}") + suffix;
        // Without a numeric suffix the search starts at 1; with one it starts one past it, so A_3
        // is followed by A_4 even if A_1 is free.
        int index = (isSuffix) ? currentSuffix + 1 : 1;

        // The search is only checked against existing directories, so a name can be taken between
        // this check and its use.
        while (System.IO.Directory.Exists(String.Format(compositeFormat, index)))
        {
            index = index + 1;
        }

        // Only the final folder name is returned, without the destination path.
        return new System.IO.DirectoryInfo(String.Format(compositeFormat, index)).Name;
    }
  }
}
