/*
 * Records tag edits for undo. Each UndoableAction holds the affected tag, a description and
 * optionally one property name and value, and UndoableActions groups several of them under one
 * ActionType.
 */
namespace JALROTIX.PVcTagEditorPackage.VM
{
    using System.Collections.Generic;

    public enum ActionType
    {
        ItemAdd,
        ItemRemove,
        ItemChange
    }

    public class UndoableAction
    {
        private VMTagBase _tag;
        private string _desc;
        private string _propertyName;
        private object _propertyValue;

        public UndoableAction(VMTagBase tag, string desc)
        {
            _tag = tag;
            _desc = desc;
        }

        /// <summary>
        /// Without this overload PropertyName and PropertyValue stay null.
        /// </summary>
        public UndoableAction(VMTagBase tag, string desc, string propName, object propValue) : this (tag, desc)
        {
            _propertyName = propName;
            _propertyValue = propValue;
        }

        public string PropertyName { get { return _propertyName; } }

        public object PropertyValue { get { return _propertyValue; } }

        public VMTagBase Content { get { return _tag; } }

        public string Desc { get { return _desc; } }
    }

    public class UndoableActions : List<UndoableAction>
    {
        private ActionType _actionType;

        /// <summary>
        /// The type is fixed at construction, while the list itself can grow freely, so one group
        /// may cover several tags.
        /// </summary>
        public UndoableActions( ActionType actionType)
        {
            _actionType = actionType;
        }

        public ActionType Type
        {
            get { return _actionType; }
        }
    }
}
