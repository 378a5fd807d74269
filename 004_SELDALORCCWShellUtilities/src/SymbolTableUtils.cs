namespace SELDALOR.CCWShellUtilities
{
   using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
   using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
   using ZalveLia.Acf;
   using ZalveLia.Acf.Control;
   using ZalveLia.Acf.Control.Iec61131;
   using ZalveLia.Acf.Core.Authoring;
   using ZalveLia.ZalveLia5;
   using ZalveLia.ZalveLia5.Control;
   using ZalveLia.ZalveLia5.Control.Iec61131;
   using SELDALOR.Logger;
   using EnvDTE;
   using System;
   using System.Collections.Generic;
   using System.Diagnostics;
   using System.IO;
   using System.Linq;
   using System.Reflection;
   using System.Windows.Forms;

   /// <summary>
   /// The symbol tables util
   /// </summary>
   public class SymbolTableUtils : ISymbolTableUtils
   {
      /// <summary>
      /// The symbol table suffix.
      /// </summary>
      private const string SYMBOL_TABLE_SUFFIX = "_SymbolsDebug.xtc";

      /// <summary>
      /// The _ logger.
      /// </summary>
      private static CCWLogger logger = null;

      /// <summary>
      /// The va resolver
      /// </summary>
      private VAResolver vaResolver;

      /// <summary>
      /// Gets or sets the CCW shell utilities.
      /// </summary>
      /// <value>The CCW shell utilities.</value>
      private ICCWShellUtilities CCWShellUtilities { get; set; }

      /// <summary>
      /// Gets the _ logger.
      /// </summary>
      /// <value>The _ logger.</value>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private static CCWLogger Logger
      {
         get
         {
            if (logger == null)
            {
               // The logger is created lazily on first use. No lock guards it, so two threads that
               // arrive at the same moment may each create one, and the last write wins.
               logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
            }
            return logger;
         }
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="SymbolTableUtils" /> class.
      /// </summary>
      /// <param name="shellUtils">The shell utils.</param>
      public SymbolTableUtils(ICCWShellUtilities shellUtils)
      {
         this.CCWShellUtilities = shellUtils;
      }

      /// <summary>
      /// Gets the micro800 project path.
      /// </summary>
      /// <value>The micro800 project path.</value>
      private string Micro800ProjectPath
      {
         get
         {
            // Only the first project is used. With no project, or one whose CamProject is not an
            // IIsa5Library, the path is null.
            IAcfProject project = CCWShellUtilities.GetCCWProjects().FirstOrDefault();
            if (project != null)
            {
               var iec61131 = project.CamProject as IIsa5Library;
               if (iec61131 != null)
               {
                  // The project folder is the directory that holds the library moniker file.
                  FileInfo fileInfo = new FileInfo(iec61131.Moniker);
                  return fileInfo.DirectoryName;
               }
            }
            return null;
         }
      }

      /// <summary>
      /// Gets the symbol table full path.
      /// </summary>
      /// <param name="mapFilePath">The map file path.</param>
      /// <returns>The symbol table path.</returns>
      private string GetSymbolTableFullPath(string mapFilePath)
      {
         // The path stays empty when there is no resource or no map path. Callers treat empty as
         // "no symbol table".
         string symbolTableFilePath = string.Empty;
         IAcfResource acfResource = this.CCWShellUtilities.GetResource();
         if (acfResource == null)
         {
            Logger.Error("Unable to get resource!");

            return symbolTableFilePath;
         }
         if (!string.IsNullOrEmpty(mapFilePath))
         {
            string controllerName = null;

            IEnumerable<IAcfConfiguration> configurations = acfResource.GetThreadElements<IAcfConfiguration>();
            // First() throws if the resource has no configuration. The first configuration's name
            // becomes the controller folder.
            IAcfConfiguration configuration1 = configurations.First();
            controllerName = configuration1.Name;

            string controllerFolderPath = Path.Combine(mapFilePath, controllerName);
            controllerFolderPath = Path.Combine(controllerFolderPath, acfResource.Name);
            // Layout is mapFilePath\controller\resource\resource_SymbolsDebug.xtc. For example,
            // controller "C1" and resource "R1" give ...\C1\R1\R1_SymbolsDebug.xtc.
            symbolTableFilePath = Path.Combine(controllerFolderPath, acfResource.Name + SYMBOL_TABLE_SUFFIX);
         }
         return symbolTableFilePath;
      }

      /// <summary>
      /// Determines whether [is symbol table exist] [the specified details].
      /// </summary>
      /// <param name="projectPath">The project path.</param>
      /// <returns><c>true</c> if [is symbol table exist] [the specified details]; otherwise, <c>false</c>.</returns>
      public bool SymbolTableExist(string projectPath)
      {
         string symbolTableFullPath = GetSymbolTableFullPath(projectPath);
         return !string.IsNullOrEmpty(symbolTableFullPath) && File.Exists(symbolTableFullPath);
      }

      /// <summary>
      /// Starts the get va change with retry.
      /// </summary>
      /// <returns>The va resolver error.</returns>
      public VAResolverErrorFlag VAResolverBegin()
      {
         VAResolverErrorFlag va_resolver_init_error = VAResolverErrorFlag.NO_ERROR;
         string projectPathToUse = Micro800ProjectPath;
         // With no project path the file check is skipped, and the resolver is still built with a
         // null path.
         if (!string.IsNullOrEmpty(projectPathToUse))
         {
            if (!SymbolTableExist(projectPathToUse))
            {
               return VAResolverErrorFlag.SYMBOL_TABLE_NOT_FOUND;
            }
         }

         // An existing resolver is reused, so this returns NOERROR without checking again. Call
         // VAResolverEnd to force a fresh load.
         if (vaResolver == null)
         {
            IAcfResource resource = CCWShellUtilities.GetResource();
            if (resource != null)
            {
               vaResolver = new VAResolver(projectPathToUse,resource, out va_resolver_init_error);
               if (va_resolver_init_error != VAResolverErrorFlag.NO_ERROR)
               {
                  VAResolverEnd();
               }
            }
            else
            {
               return VAResolverErrorFlag.RESOURCE_NOT_FOUND;
            }
         }
         return va_resolver_init_error;
      }

      /// <summary>
      /// Gets the va.
      /// </summary>
      /// <param name="variableName">Name of the variable.</param>
      /// <param name="returnVa">The return va.</param>
      /// <returns>The va resolver error.</returns>
      public VAResolverErrorFlag VAResolverGetVA(string variableName, ref uint returnVa)
      {
         // VAResolverBegin must have succeeded first. Otherwise this reports failure and leaves
         // returnVa unchanged.
         if (vaResolver == null)
         {
            return VAResolverErrorFlag.CANNOT_GET_HANDLE;
         }
         return vaResolver.GetVA(variableName, ref returnVa);
      }

      /// <summary>
      /// Ends the change with retry.
      /// </summary>
      public void VAResolverEnd()
      {
         if (vaResolver != null)
         {
            // The resolver is disposed and cleared, so a later Begin builds a new one from the
            // current files.
            vaResolver.Dispose();
            vaResolver = null;
         }
      }

      /// <summary>The user address flag that shows a variable on the LCD display (as ValidateLCDVariables reads it).</summary>
      private const int LCDDisplayFlag = 2;

      public void Dispose()
      {
         VAResolverEnd();
      }

      public void RemoveAllLCDVariables()
      {
         foreach (var variable in (CCWShellUtilities.GetGlobalVariables() ?? Enumerable.Empty<IAcfVariable>()).OfType<IIsa5Variable>())
         {
            variable.SetUserAddressFlag(LCDDisplayFlag, false);
         }
      }

      public void RemoveCIPForNonLCDVariables(ref List<string> warnings, ref bool hasChanges)
      {
         foreach (var variable in (CCWShellUtilities.GetGlobalVariables() ?? Enumerable.Empty<IAcfVariable>()).OfType<IIsa5Variable>())
         {
            if (!variable.GetUserAddressFlag(LCDDisplayFlag) && variable.GetUserAddressFlag(UserAddressFlag.ShowInLCDCommsStatus))
            {
               variable.SetUserAddressFlag(UserAddressFlag.ShowInLCDCommsStatus, false);
               warnings.Add(variable.Name);
               hasChanges = true;
            }
         }
      }

      /// <summary>
      /// Validates the LCD variables.
      /// </summary>
      /// <param name="removedVariables">The removed variables.</param>
      /// <returns>The Valid LCD variables count.</returns>
      public int ValidateLCDVariables(out List<string> removedVariables)
      {
         // The removed list is always non-null, even when there are no global variables.
         removedVariables = new List<string>();
         int validLCDVariableCount = 0;

         IEnumerable<IAcfVariable> variablesInResource = CCWShellUtilities.GetGlobalVariables();
         if (variablesInResource == null)
         {
            return validLCDVariableCount;
         }

         foreach (var variableInResource in variablesInResource)
         {
            var variableInResourceIsa5 = variableInResource as IIsa5Variable;

            if (variableInResourceIsa5 != null)
            {
               bool userAddressFlag = false;
               try
               {
                  // Flag index 2 is the per-variable flag this method treats as "shown on the
                  // display". If reading it throws, the variable counts as not flagged.
                  userAddressFlag = variableInResourceIsa5.GetUserAddressFlag(2);
               }
               catch (Exception ex)
               {
                  Logger.Error(ex.Message);
               }

               if (userAddressFlag)
               {
                  // Complex-typed variables lose the flag, which changes the project, and are
                  // reported back instead of being counted.
                  if (variableInResourceIsa5.DataType.IsComplexType)
                  {
                     variableInResourceIsa5.SetUserAddressFlag(2, false);
                     removedVariables.Add(variableInResourceIsa5.Name);
                     continue;
                  }

                  validLCDVariableCount++;
               }
            }
         }

         return validLCDVariableCount;
      }

      /// <summary>
      /// Gets the symbol table variables.
      /// </summary>
      /// <param name="classes">The classes.</param>
      /// <returns>The symbol table variables.</returns>
      public IEnumerable<ZalveLia.Acf.Control.IAcfVariable> GetSymbolTableVariable(SymbolTableClasses classes)
      {
         // The classes argument does not filter anything. Every global proxy variable with a
         // non-blank user address is yielded. Evaluation is lazy, so the variables are read only
         // when the result is enumerated.
         IEnumerable<ZalveLia.Acf.Control.IAcfVariable> gVars = CCWShellUtilities.GetGlobalVariables();
         foreach (var gVar in gVars)
         {
            var vProxy = gVar as Isa5VariableProxy;
            if (vProxy != null && !string.IsNullOrWhiteSpace(vProxy.UserAddress))
            {
               yield return gVar;
            }
         }
      }
   }
}
