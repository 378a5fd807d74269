/*
 * Builds the editor view model from a class name by reflection, passing the view as the only
 * constructor argument. NoInlining keeps the call from being inlined.
 */
using System.Runtime.CompilerServices;
using TORLELIX.SLE.Interfaces;
using TORLELIX.Utility;

namespace TORLELIX.SLE.ViewModel
{
    public static class SafetyEditorVmCreator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ISafetyEditorVM CreateSafetyEditorViewModel(string viewModelClassName, ISafetyEditorView editorView)
        {
            return ReflectionHelper.CreateInstance<ISafetyEditorVM>(
                viewModelClassName, new object[] {editorView});
        }
    }
}
