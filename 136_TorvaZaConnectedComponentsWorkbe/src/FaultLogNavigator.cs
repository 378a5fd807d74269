/*
 * Turns a TIC offset taken from a fault log into an editor position inside a POU and opens the POU
 * there. NavigateTo first asks the parser for the line number that matches the offset.
 * GetFaultPostion then chooses a lookup by the POU's language. For Structured, the number becomes
 * the row directly. For function block and ladder, it is matched against elements of the first
 * language container, and that element's text buffer line and column are read.
 * Micro800Utility.NavigateToPou runs only when a position is found; every other path returns false
 * without moving the editor.
 */
using ZalveLia.Acf.Control;
using ZalveLia.ZalveLia5;
using System.Linq;
using SELDALOR.CCWShellUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Utility to navigate to a particular location within a POU
    /// </summary>
    public class FaultLogNavigator : IFaultLogNavigator
    {
        /// <summary>
        /// May hold null after construction; GetStfLineNumber replaces a null value with a new
        /// OtcFileParser on first use.
        /// </summary>
        private IOtcFileParser otcFileParser;

        /// <summary>
        /// A null parser is accepted here and handled later by GetStfLineNumber.
        /// </summary>
        public FaultLogNavigator(IOtcFileParser otcFileParser)
        {
            this.otcFileParser = otcFileParser;
        }

        /// <summary>
        /// Navigates to the specified fault location within the POU
        /// </summary>
        /// <param name="pouInstance">POU to navigate to</param>
        /// <param name="ticOffset">TIC located in the file</param>
        /// <returns>True if successful navigation; otherwise false</returns>
        public bool NavigateTo(ZalveLia.Acf.Control.IAcfPou pouInstance, uint ticOffset)
        {
            if (pouInstance == null)
            {
                return false;
            }

            // Null means the offset has no matching line number or the lookup failed, so there is
            // nothing to navigate to.
            uint? stfLineNumber = GetStfLineNumber(pouInstance, ticOffset);
            if (!stfLineNumber.HasValue)
            {
                return false;
            }

            uint charValue = 0;
            uint rowValue = 0;
            // Both out values start at zero, so a Structured POU ends up with its row set and
            // column 0.
            bool navigateOk = GetFaultPostion(pouInstance, stfLineNumber.Value, out rowValue, out charValue);
            if (navigateOk)
            {
                // Runs only after a full row and column have been resolved.
                Micro800Utility.NavigateToPou(pouInstance, rowValue, charValue);
            }

            return navigateOk;
        }

        /// <summary>
        /// Declared virtual, so a subclass can replace the language lookup that GetFaultPostion
        /// dispatches on.
        /// </summary>
        public virtual Isa5Language GetAcfPouLanguage(ZalveLia.Acf.Control.IAcfPou pouInstance)
        {
            return Micro800Utility.GetAcfPouLanguage(pouInstance);
        }
        /// <summary>
        /// Gets the text location in the pou for the specified ST line number
        /// </summary>
        /// <param name="pouInstance">POU</param>
        /// <param name="stfLineNumber">ST line number to find</param>
        /// <param name="rowValue">Determined text location row</param>
        /// <param name="columnValue">Determined text location column</param>
        /// <returns>True if found; otherwise false</returns>
        private bool GetFaultPostion(ZalveLia.Acf.Control.IAcfPou pouInstance, uint stfLineNumber, out uint rowValue, out uint columnValue)
        {
            Isa5Language language = GetAcfPouLanguage(pouInstance);
            // Any language other than these three returns false with position 0,0, so NavigateTo
            // never opens the editor for it.
            if (language != Isa5Language.Structured &&
                language != Isa5Language.FunctionBlock && language != Isa5Language.LadderLogic)
            {
                columnValue = 0;
                rowValue = 0;
                return false;
            }

            // Starts as true because the Structured case has no lookup that can fail.
            bool result = true;
            columnValue = 0;
            rowValue = 0;
            switch (language)
            {
                case Isa5Language.Structured:
                    // For Structured the line number is the row itself, for example 12 gives row
                    // 12, column 0.
                    rowValue = stfLineNumber;
                    break;
                case Isa5Language.FunctionBlock:
                    result = GetFaultPositionFBD(pouInstance, stfLineNumber, out rowValue, out columnValue);
                    break;
                case Isa5Language.LadderLogic:
                    result = GetFaultPositionLD(pouInstance, stfLineNumber, out rowValue, out columnValue);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Finds the ladder element whose point Y coordinate equals the line number and returns
        /// that element's text buffer line and column.
        /// </summary>
        private bool GetFaultPositionLD(ZalveLia.Acf.Control.IAcfPou pouInstance, uint stfLineNumber, out uint rowValue, out uint columnValue)
        {
            columnValue = 0;
            rowValue = 0;
            // Only the container check is guarded; if it throws
            // Isa5PasswordPromptCanceledByUserException, the method returns false.
            try
            {
                if (pouInstance.LangageContainers == null || !pouInstance.LangageContainers.Any())
                {
                    return false;
                }
            }
            catch (Isa5PasswordPromptCanceledByUserException)
            {
                return false;
            }

            // Only the first language container is searched.
            var acfLanguageContainer = pouInstance.LangageContainers[0];
            if (acfLanguageContainer == null)
            {
                return false;
            }

            // Null when the container is not an IAcfStatementLanguageContainer, which ends the
            // search with false.
            var acfExpressions = GetAcfLDStatements(acfLanguageContainer);
            if (acfExpressions == null || !acfExpressions.Any())
            {
                return false;
            }

            // The first element that matches wins; elements that do not provide a point are
            // skipped.
            foreach (var expression in acfExpressions)
            {
                var acfExpressionFBD = expression as ZalveLia.Acf.Core.Graphical.IAcfPointProvider;
                if (acfExpressionFBD != null)
                {
                    // The uint is widened to long through ulong, so values above int.MaxValue
                    // still compare as positive numbers.
                    if (acfExpressionFBD.Point.Pt.Y == (long)(ulong)stfLineNumber)
                    {
                        rowValue = (uint)expression.TextBufferLocation.TextBufferLine;
                        columnValue = (uint)expression.TextBufferLocation.TextBufferColumn;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same as GetAcfFBDStatements except for the interface the container is cast to.
        /// </summary>
        private ZalveLia.Acf.IAcfCollection<ZalveLia.Acf.Control.Imperative.IAcfExpression> GetAcfLDStatements(ZalveLia.Acf.Control.IAcfLanguageContainer acfLanguageContainer)
        {
            var provider = acfLanguageContainer as ZalveLia.Acf.Control.Imperative.IAcfStatementLanguageContainer;
            if (provider != null)
            {
                return provider.Statements;
            }
            return null;
        }

        private ZalveLia.Acf.IAcfCollection<ZalveLia.Acf.Control.Imperative.IAcfExpression> GetAcfFBDStatements(ZalveLia.Acf.Control.IAcfLanguageContainer acfLanguageContainer)
        {
            var provider = acfLanguageContainer as ZalveLia.Acf.Control.Imperative.IAcfExpressionCollectionProvider;
            if (provider != null)
            {
                return provider.Statements;
            }
            return null;
        }

        /// <summary>
        /// Function block counterpart of GetFaultPositionLD: it matches the element's box number
        /// instead of a Y coordinate.
        /// </summary>
        private bool GetFaultPositionFBD(ZalveLia.Acf.Control.IAcfPou pouInstance, uint stfLineNumber, out uint rowValue, out uint columnValue)
        {
            columnValue = 0;
            rowValue = 0;
            try
            {
                if (pouInstance.LangageContainers == null || !pouInstance.LangageContainers.Any())
                {
                    return false;
                }
            }
            catch (Isa5PasswordPromptCanceledByUserException)
            {
                return false;
            }

            var acfLanguageContainer = pouInstance.LangageContainers[0];
            if (acfLanguageContainer == null)
            {
                return false;
            }

            var acfExpressions = GetAcfFBDStatements(acfLanguageContainer);
            if (acfExpressions == null || !acfExpressions.Any())
            {
                return false;
            }

            foreach (var expression in acfExpressions)
            {
                // Elements that carry no box number are skipped.
                var acfExpressionFBD = expression as ZalveLia.ZalveLia5.IIsa5BoxNumber;
                if (acfExpressionFBD != null)
                {
                    if (acfExpressionFBD.BoxNumber == (long)(ulong)stfLineNumber)
                    {
                        rowValue = (uint)expression.TextBufferLocation.TextBufferLine;
                        columnValue = (uint)expression.TextBufferLocation.TextBufferColumn;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines the correct opcodes
        /// </summary>
        /// <param name="pouInstance">POU instance</param>
        /// <param name="ticOffset">TIC within the pou</param>
        /// <returns>Correct stf line number</returns>
        private uint? GetStfLineNumber(ZalveLia.Acf.Control.IAcfPou pouInstance, uint ticOffset)
        {
            // Falls back to a default parser when none was injected; the new instance is kept for
            // later calls.
            if (otcFileParser == null)
            {
                otcFileParser = new OtcFileParser();
            }
            return otcFileParser.GetStfLineNumber(pouInstance, ticOffset);
        }
    }
}
