// Stand-in for the Visual Studio shell's automation debugger (DTE.Debugger): no program is debugged here, so it is
// always in design mode. The other debugger members, which nothing here calls, are not supported.
using System;
using EnvDTE;

namespace VsShellHost
{
    public class DteDebugger : Debugger
    {
        public dbgDebugMode CurrentMode { get { return dbgDebugMode.dbgDesignMode; } }
        public void Break(bool WaitForBreakMode) { throw new NotSupportedException(); }
        public void DetachAll() { throw new NotSupportedException(); }
        public void ExecuteStatement(string Statement, int Timeout, bool TreatAsExpression) { throw new NotSupportedException(); }
        public Expression GetExpression(string ExpressionText, bool UseAutoExpandRules, int Timeout) { throw new NotSupportedException(); }
        public void Go(bool WaitForBreakOrEnd) { throw new NotSupportedException(); }
        public void RunToCursor(bool WaitForBreakOrEnd) { throw new NotSupportedException(); }
        public void SetNextStatement() { throw new NotSupportedException(); }
        public void StepInto(bool WaitForBreakOrEnd) { throw new NotSupportedException(); }
        public void StepOut(bool WaitForBreakOrEnd) { throw new NotSupportedException(); }
        public void StepOver(bool WaitForBreakOrEnd) { throw new NotSupportedException(); }
        public void Stop(bool WaitForDesignMode) { throw new NotSupportedException(); }
        public void TerminateAll() { throw new NotSupportedException(); }
        public Breakpoints AllBreakpointsLastHit { get { throw new NotSupportedException(); } }
        public Breakpoint BreakpointLastHit { get { throw new NotSupportedException(); } }
        public Breakpoints Breakpoints { get { throw new NotSupportedException(); } }
        public EnvDTE.Process CurrentProcess { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public Program CurrentProgram { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public StackFrame CurrentStackFrame { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public EnvDTE.Thread CurrentThread { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public Processes DebuggedProcesses { get { throw new NotSupportedException(); } }
        /// <summary>
        /// The shell's debugger returns its DTE from DTE and Parent; here both throw.
        /// </summary>
        public DTE DTE { get { throw new NotSupportedException(); } }
        public bool HexDisplayMode { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public bool HexInputMode { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public Languages Languages { get { throw new NotSupportedException(); } }
        public dbgEventReason LastBreakReason { get { throw new NotSupportedException(); } }
        public Processes LocalProcesses { get { throw new NotSupportedException(); } }
        public DTE Parent { get { throw new NotSupportedException(); } }
    }
}
