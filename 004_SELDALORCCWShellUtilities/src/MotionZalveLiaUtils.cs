namespace SELDALOR.CCWShellUtilities
{
   using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
   using SELDALOR.Micro800.Globalization;
   using ZalveLia.Acf.Core.Authoring;
   using ZalveLia.Acf.Control;
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Globalization;
   using System.Diagnostics;
   using System.Reflection;
   using SELDALOR.Logger;
   
   /// <summary>
   /// The Motion ZalveLia Utilities class
   /// </summary>
   public class MotionZalveLiaUtils : IMotionZalveLiaUtil
   {
      #region Private Members

      /// <summary>
      /// The axis datatype name.
      /// </summary>
      private const string AXIS_DATATYPE_NAME = "AXIS_REF";

      /// <summary>
      /// The Feedback axis datatype name
      /// </summary>
      private const string FEEDBACK_AXIS_DATATYPE_NAME = "FB_AXIS_REF";

      /// <summary>
      /// The axis logical id field.
      /// </summary>
      private const string AXIS_LOGICAL_ID_FIELD = "AxisNo";

      /// <summary>
      /// The motion engine diag datatype name.
      /// </summary>
      private const string MOTION_ENGINE_DIAG_DATATYPE_NAME = "MOTION_DIAG";

      /// <summary>
      /// The _ motion engine diag variable name.
      /// </summary>
      private const string MOTION_ENGINE_DIAG_VARIABLE_NAME = "_MOTION_DIAG";

      /// <summary>
      /// The readonly attribute code setting.
      /// </summary>
      private const int READONLY_ATTRIBUTE_CODE_SETTING = 32560;

      /// <summary>
      /// The Interface of CCW shell utilities
      /// </summary>
      private ICCWShellUtilities CCWShellUtilsInstance;

      /// <summary>
      /// The logger.
      /// </summary>
      private static CCWLogger logger = null;

      #endregion private Members

      /// <summary>
      /// Initializes a new instance of the <see cref="MotionZalveLiaUtils" /> class.
      /// </summary>
      /// <param name="ccwShellUtils">Instance of ICCWShellUtilities</param>
      public MotionZalveLiaUtils(ICCWShellUtilities ccwShellUtils)
      {
         // The field is always null inside the constructor, so the argument is always stored.
         if (CCWShellUtilsInstance == null)
         {
            CCWShellUtilsInstance = ccwShellUtils;
         }
      }

      /// <summary>
      /// Gets the logger.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      protected static CCWLogger Logger
      {
         get
         {
            if (logger == null)
            {
               logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
            }
            return logger;
         }
      }

      #region Private Methods

      /// <summary>
      /// Gets the motion engine diag var.
      /// </summary>
      /// <returns>The motion engine diag variable.</returns>
      private IAcfVariable GetMotionEngineDiagVar()
      {
         var varsProvider = CCWShellUtilsInstance.GetResource() as IAcfVariableCollectionProvider;
         if (varsProvider != null)
         {
            // The match is by data type only, with exact case. The first MOTION_DIAG variable is
            // returned whatever its name.
            IAcfVariable motionEngineDiagVar = varsProvider.Variables.FirstOrDefault(var =>
                    var.DataType.Name == MOTION_ENGINE_DIAG_DATATYPE_NAME);
            return motionEngineDiagVar;
         }
         return null;
      }

      /// <summary>
      /// Finds a variable of type AXIS_REF given its name.
      /// </summary>
      /// <param name="name">The name.</param>
      /// <returns>The AXIS_REF type variable with same name.</returns>
      private IAcfVariable FindAxisVariable(string name)
      {
         return FindVariable(AXIS_DATATYPE_NAME, name);
      }

      private IAcfVariable FindFeedbackAxisVariable(string name)
      {
         return FindVariable(FEEDBACK_AXIS_DATATYPE_NAME, name);
      }

      private IAcfVariable FindVariable(string dataType, string name)
      {
         var varsProvider = CCWShellUtilsInstance.GetResource() as IAcfVariableCollectionProvider;
         if (varsProvider != null)
         {
            // Both the type and the name match case-insensitively, so "axis1" finds "Axis1". This
            // is also how the create methods detect duplicates.
            return varsProvider.Variables.FirstOrDefault(var => string.Equals(var.DataType.Name, dataType, StringComparison.OrdinalIgnoreCase) && string.Equals(var.Name, name, StringComparison.OrdinalIgnoreCase));
         }
         return null;
      }

      /// <summary>
      /// Sets the logical ID of an Axis variable.
      /// </summary>
      /// <param name="dataType">Type of the data.</param>
      /// <param name="axisVar">The axis var.</param>
      /// <param name="logicalAxisId">The logical axis id.</param>
      private void SetAxisVariableLogicalId(IAcfDataType dataType, IAcfVariable axisVar, ushort logicalAxisId)
      {
         var fieldsProvider = dataType as IAcfFieldCollectionProvider;

         if (fieldsProvider == null)
         {
            return;
         }

         // The AxisNo field's Index selects the matching slot in the initial-value collection. If
         // that collection is missing or too short, the id is silently left unset.
         foreach (var acfField in fieldsProvider.Fields)
         {
            if (!string.Equals(acfField.Name, AXIS_LOGICAL_ID_FIELD, StringComparison.OrdinalIgnoreCase))
            {
               continue;
            }

            var valueCollection = axisVar.InitialValue as IAcfValueCollectionProvider;
            if (valueCollection == null || valueCollection.Values.Count <= acfField.Index)
            {
               continue;
            }

            var val = valueCollection.Values[acfField.Index] as IAcfElementaryValue;
            if (val != null)
            {
               // The id is written as invariant-culture text, for example 7 gives "7".
               val.StringValue = logicalAxisId.ToString(CultureInfo.InvariantCulture);
               break;
            }
         }
      }

      /// <summary>
      /// Sets the axis variable access right.
      /// </summary>
      /// <param name="axisVar">The axis var.</param>
      private void SetAxisVariableAccessRight(IAcfVariable axisVar)
      {
         // Axis variables are made read-only plain variables, the same settings used for the diag
         // variable.
         axisVar.AccessRights = AcfReadWriteAccess.ReadOnly;
         axisVar.Kind = AcfVariableKind.Variable;

         // Set the Read-only attribute.
         var acfAttributes = axisVar as IAcfAttributes;
         if (acfAttributes != null)
         {
            // The read-only attribute value is the constant with bit 0 also set.
            acfAttributes.Attributes = READONLY_ATTRIBUTE_CODE_SETTING | 1;
         }
      }

      /// <summary>
      /// Creates a new ZalveLia variable.
      /// </summary>
      /// <param name="datatypeName">Name of the datatype.</param>
      /// <param name="variableName">Name of the variable.</param>
      /// <param name="logicalId">The logical ID of the variable.</param>
      /// <returns>ZalveLia_RESULT</returns>
      private ZalveLia_RESULT CreateVariable(string datatypeName, string variableName, ushort logicalId)
      {
         IAcfDataType dataType = GetAcfDataType(datatypeName);
         if (dataType == null)
         {
            return ZalveLia_RESULT.OperationFailed;
         }

         var varsProvider = CCWShellUtilsInstance.GetResource() as IAcfVariableCollectionProvider;
         if (varsProvider == null)
         {
            return ZalveLia_RESULT.OperationFailed;
         }

         // Name and initial values are set before Add, so the variable enters the collection
         // already complete.
         IAcfVariable axisVar = varsProvider.CreateVariable();
         axisVar.DataType = dataType;
         axisVar.Name = variableName;

         SetAxisVariableLogicalId(dataType, axisVar, logicalId);
         SetAxisVariableAccessRight(axisVar);

         varsProvider.Variables.Add(axisVar);

         // NoError is returned even if the AxisNo field could not be set.
         return ZalveLia_RESULT.NoError;
      }

      /// <summary>
      /// Deletes the acf variable.
      /// </summary>
      /// <param name="varToDelete">The acf var.</param>
      /// <returns>ZalveLia_RESULT</returns>
      private ZalveLia_RESULT DeleteVariable(IAcfVariable varToDelete)
      {
         if (varToDelete == null)
         {
            // A null variable maps to NotFound, so deleting a missing name reports NotFound rather
            // than failure.
            return ZalveLia_RESULT.NotFound;
         }

         var varsProvider = CCWShellUtilsInstance.GetResource() as IAcfVariableCollectionProvider;
         if (varsProvider == null)
         {
            return ZalveLia_RESULT.NotFound;
         }

         // OperationFailed here means the variable was found but the collection refused to remove
         // it.
         if (varsProvider.Variables.Remove(varToDelete))
         {
            return ZalveLia_RESULT.NoError;
         }

         return ZalveLia_RESULT.OperationFailed;
      }

      /// <summary>
      /// Gets the type of the MOTION_ENGINE_DIAG data.
      /// </summary>
      /// <param name="typeName">Name of the type.</param>
      /// <returns>The acf datatype.</returns>
      private IAcfDataType GetAcfDataType(string typeName)
      {
         var project = CCWShellUtilsInstance.GetCamProject() as IAcfDataTypeCollectionProvider;
         if (project == null)
         {
            return null;
         }

         // The type name match is case-sensitive, unlike the variable lookup.
         IAcfDataType dataType = project.DataTypes.FirstOrDefault(dt => dt.Name == typeName);
         return dataType;
      }

      /// <summary>
      /// Gets the name of the axis by logical id.
      /// </summary>
      /// <param name="axisLogicalId">The axis logical id.</param>
      /// <param name="datatypeName">Name of the datatype.</param>
      /// <returns>The axis name.</returns>       
      private string GetAxisNameByLogicalId(int axisLogicalId, string datatypeName)
      {
         string name = null;
         try
         {
            var project = CCWShellUtilsInstance.GetCamProject() as IAcfDataTypeCollectionProvider;
            // This throws NullReferenceException if the project is not a data-type provider. It is
            // logged and rethrown.
            var axisRefDataType = project.DataTypes.FirstOrDefault(dt => dt.Name == datatypeName);

            var variables = CCWShellUtilsInstance.GetResource() as IAcfVariableCollectionProvider;
            if (variables != null)
            {
               // Returns null when no variable of the type carries the given AxisNo.
               name = GetAxisNameFromVariables(axisLogicalId, datatypeName, variables, axisRefDataType, name);
            }
         }
         catch (Exception ex)
         {
            Logger.Error("GetAxisName Exception: " + ex.Message);
            throw;
         }
         return name;
      }

      /// <summary>
      /// Gets the name of the axis from variables.
      /// </summary>
      /// <param name="axisLogicalId">The axis logical id.</param>
      /// <param name="datatypeName">Name of the datatype.</param>
      /// <param name="variables">The variables.</param>
      /// <param name="dataType">Type of the data.</param>
      /// <param name="name">The name.</param>
      /// <returns>
      /// The axis name
      /// </returns>
      private static string GetAxisNameFromVariables(int axisLogicalId, string datatypeName, IAcfVariableCollectionProvider variables, IAcfDataType dataType, string name)
      {
         // The first variable of the type whose AxisNo matches wins. If ids are duplicated,
         // collection order decides.
         foreach (IAcfVariable var in variables.Variables)
         {
            if (var.DataType.Name != datatypeName)
            {
               continue;
            }
            var fieldsProvider = dataType as IAcfFieldCollectionProvider;
            if (fieldsProvider != null)
            {
               name = GetAxisNameFromFields(axisLogicalId, fieldsProvider, var, name);
            }
            if (name != null)
            {
               break;
            }
         }
         return name;
      }

      /// <summary>
      /// Gets the name of the axis from fields.
      /// </summary>
      /// <param name="axisLogicalId">The axis logical id.</param>
      /// <param name="fields">The fields.</param>
      /// <param name="axisRefVar">The axis_REF var.</param>
      /// <param name="name">The name.</param>
      /// <returns>
      /// The axis name.
      /// </returns>
      private static string GetAxisNameFromFields(int axisLogicalId, IAcfFieldCollectionProvider fields, IAcfVariable axisRefVar, string name)
      {
         foreach (IAcfField field in fields.Fields)
         {
            //find AxisNo field
            if (field.Name != AXIS_LOGICAL_ID_FIELD)
            {
               continue;
            }
            // The out parameter resets name to null on a miss, so only the last AxisNo field
            // checked decides the result.
            if (GetAxisFromField(axisLogicalId, axisRefVar, out name, field))
            {
               break;
            }
         }
         return name;
      }

      /// <summary>
      /// Gets the name of the axis from.
      /// </summary>
      /// <param name="axisLogicalId">The axis logical id.</param>
      /// <param name="axisRefVar">The axis ref var.</param>
      /// <param name="name">The name.</param>
      /// <param name="field">The field.</param>
      /// <returns>
      /// True if found.
      /// </returns>
      private static bool GetAxisFromField(int axisLogicalId, IAcfVariable axisRefVar, out string name, IAcfField field)
      {
         var valueCollection = axisRefVar.InitialValue as IAcfValueCollectionProvider;
         //interpreter should check data types precisely,
         //so no need to check them here
         if (valueCollection != null && valueCollection.Values.Count > field.Index)
         {
            var val = valueCollection.Values[field.Index] as IAcfElementaryValue;
            // The initial value is compared as unsigned, so a negative id never matches.
            if (val != null && val.UIntValue == axisLogicalId)
            {
               name = axisRefVar.Name;
               return true;
            }
         }
         name = null;
         return false;
      }

      #endregion private methods

      #region Public Methods

      /// <summary>
      /// Creates the motion engine diag variable.
      /// </summary>
      /// <returns>ZalveLia_RESULT</returns>
      public ZalveLia_RESULT CreateMotionEngineDiagVariable()
      {
         try
         {
            IAcfVariable acfVariable = GetMotionEngineDiagVar();
            if (acfVariable != null)
            {
               return ZalveLia_RESULT.AlreadyExist;
            }

            var project = CCWShellUtilsInstance.GetCamProject() as IAcfDataTypeCollectionProvider;
            // This throws if GetCamProject is not a data-type provider. The catch below logs and
            // rethrows.
            IAcfDataType dataType = project.DataTypes.FirstOrDefault(dt => dt.Name == MOTION_ENGINE_DIAG_DATATYPE_NAME);
            if (dataType == null)
            {
               Logger.Error("CreateMotionEngineDiagVariable cannot create variable because MOTION_DIAG dataType is invalid!");
               return ZalveLia_RESULT.OperationFailed;
            }

            var varsProvider = CCWShellUtilsInstance.GetResource() as IAcfVariableCollectionProvider;
            if (varsProvider != null)
            {
               acfVariable = varsProvider.CreateVariable();
               acfVariable.DataType = dataType;
               // The name is fixed, so at most one diag variable is created. The earlier lookup by
               // type returns AlreadyExist.
               acfVariable.Name = MOTION_ENGINE_DIAG_VARIABLE_NAME;
               acfVariable.AccessRights = AcfReadWriteAccess.ReadOnly;
               acfVariable.Kind = AcfVariableKind.Variable;

               // Set the Read-only attribute.
               if (acfVariable is IAcfAttributes)
               {
                  int attrib = READONLY_ATTRIBUTE_CODE_SETTING;
                  attrib |= 1;
                  ((IAcfAttributes)acfVariable).Attributes = attrib;
               }

               varsProvider.Variables.Add(acfVariable);
               return ZalveLia_RESULT.NoError;
            }
            else
            {
               Logger.Error("CreateMotionEngineDiagVariable cannot get variable collection!");
               return ZalveLia_RESULT.OperationFailed;
            }
         }
         catch (Exception ex)
         {
            Logger.Error("CreateMotionEngineDiagVariable Exception: " + ex.Message);
            throw;
         }
      }

      /// <summary>
      /// Deletes the motion engine diag variable.
      /// </summary>
      /// <returns>ZalveLia_RESULT</returns>
      public ZalveLia_RESULT DeleteMotionEngineDiagVariable()
      {
         IAcfVariable acfVariable = GetMotionEngineDiagVar();
         ZalveLia_RESULT result = DeleteVariable(acfVariable);
         return result;
      }

      /// <summary>
      /// Changes the name of an axis variable.
      /// </summary>
      /// <param name="oldName">The oldname.</param>
      /// <param name="newName">The newname.</param>
      /// <returns>ZalveLia_RESULT</returns>
      public ZalveLia_RESULT ChangeAxisVariableName(string oldName, string newName)
      {
         try
         {
            IAcfVariable axisVar = FindAxisVariable(oldName);
            if (axisVar != null)
            {
               // The new name is not checked for collisions with other variables.
               axisVar.Name = newName;
            }
            else
            {
               return ZalveLia_RESULT.NotFound;
            }
         }
         catch (Exception ex)
         {
            Logger.Error("ChangeAxisVariableName Exception: " + ex.Message);
            throw;
         }

         return ZalveLia_RESULT.NoError;
      }

      /// <summary>
      /// Changes the name of an axis variable.
      /// </summary>
      /// <param name="oldName">The oldname.</param>
      /// <param name="newName">The newname.</param>
      /// <returns>ZalveLia_RESULT</returns>
      public ZalveLia_RESULT ChangeFBAxisVariableName(string oldName, string newName)
      {
         try
         {
            IAcfVariable fbAxisVar = FindFeedbackAxisVariable(oldName);
            if (fbAxisVar == null)
            {
               return ZalveLia_RESULT.NotFound;
            }

            fbAxisVar.Name = newName;
            return ZalveLia_RESULT.NoError;
         }
         catch(Exception)
         {
            throw;
         }
      }

      /// <summary>
      /// Gets the name of the axis given an axis id.
      /// </summary>
      /// <param name="axisLogicalID">The axis logical ID.</param>
      /// <returns>The name of the axis.</returns>
      public string GetAxisName(int axisLogicalID)
      {
         return GetAxisNameByLogicalId(axisLogicalID, AXIS_DATATYPE_NAME);
      }

      /// <summary>
      /// Gets the name of the axis given an axis id.
      /// </summary>
      /// <param name="axisLogicalID">The axis logical ID.</param>
      /// <returns>The name of the axis.</returns>
      public string GetFBAxisName(int axisLogicalID)
      {
         return GetAxisNameByLogicalId(axisLogicalID, FEEDBACK_AXIS_DATATYPE_NAME);
      }

      /// <summary>
      /// Creates the axis variable for movement FBs.
      /// </summary>
      /// <param name="name">The name for the variable.</param>
      /// <param name="logicalId">The logical id for the variable.</param>
      /// <returns>ZalveLia_RESULT</returns>
      public ZalveLia_RESULT CreateAxisVariable(string name, ushort logicalId)
      {
         // The duplicate check only looks within AXIS_REF, so a variable of another type with the
         // same name does not block creation.
         IAcfVariable acfVariable = FindAxisVariable(name);
         if (acfVariable != null)
         {
            return ZalveLia_RESULT.AlreadyExist;
         }
         return CreateVariable(AXIS_DATATYPE_NAME, name, logicalId);
      }

      /// <summary>
      /// Creates the feedback axis variable.
      /// </summary>
      /// <param name="name">The name.</param>
      /// <param name="logicalAxisId">The logical axis id.</param>
      /// <returns>
      /// ZalveLia_RESULT
      /// </returns>
      public ZalveLia_RESULT CreateFeedbackAxisVariable(string name, ushort logicalAxisId)
      {
         // The duplicate check only looks within FB_AXIS_REF.
         IAcfVariable acfVariable = FindFeedbackAxisVariable(name);
         if (acfVariable != null)
         {
            return ZalveLia_RESULT.AlreadyExist;
         }
         return CreateVariable(FEEDBACK_AXIS_DATATYPE_NAME, name, logicalAxisId);
      }

      /// <summary>
      /// Deletes the axis given its name.
      /// </summary>
      /// <param name="name">The name.</param>
      /// <returns>ZalveLia_RESULT</returns>
      public ZalveLia_RESULT DeleteAxisVariable(string name)
      {
         IAcfVariable acfVariable = FindAxisVariable(name);
         ZalveLia_RESULT result = DeleteVariable(acfVariable);
         return result;
      }

      /// <summary>
      /// Deletes the axis give its feedback axis.
      /// </summary>
      /// <param name="name">The name.</param>
      /// <returns>
      /// ZalveLia_RESULT
      /// </returns>
      public ZalveLia_RESULT DeleteFeedbackAxisVariable(string name)
      {
         IAcfVariable acfVariable = FindFeedbackAxisVariable(name);
         ZalveLia_RESULT result = DeleteVariable(acfVariable);
         return result;
      }

      #endregion public methods

      #region Public Properties

      /// <summary>
      /// Gets axis_ datatype_ name.
      /// </summary>
      public string Axis_DataType_Name
      {
         get { return AXIS_DATATYPE_NAME; }
      }

      /// <summary>
      /// Gets motion_ engine_ diag_ datatype_ name.
      /// </summary>
      public string Motion_Engine_Diag_DataType_Name
      {
         get { return MOTION_ENGINE_DIAG_DATATYPE_NAME; }
      }

      /// <summary>
      /// Gets MOTION_ENGINE_DIAG_ VARIABLE_ NAME
      /// </summary>
      public string Motion_Engine_Diag_Variable_Name
      {
         get { return MOTION_ENGINE_DIAG_VARIABLE_NAME; }
      }

      #endregion Public Properties
   }
}
