/*
 * Gives a ToolStripButton the members that WinForms data binding needs, because a ToolStripItem is
 * not a Control. It adds a BindingContext and a ControlBindingsCollection, each created on first
 * read, plus a BindingSpec string that is stored as given and never parsed here. The constructors
 * only forward to the matching ToolStripButton constructors. The attributes give the item the
 * ToolStripButton toolbox icon and offer it in the designer only on a ToolStrip.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SELDALOR.UI.Framework
{
    [ToolboxBitmap(typeof(ToolStripButton))]
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    public class BindableToolStripButton : ToolStripButton, IDelayedBindableComponent
    {
        private BindingContext bindingContext;
        private ControlBindingsCollection dataBindings;
        private string bindingSpec;

        public BindableToolStripButton() : base()
        {
        }

        public BindableToolStripButton(string text) : base(text)
        {
        }

        public BindableToolStripButton(string text, Image image) : base(text, image)
        {
        }

        public BindableToolStripButton(string text, Image image, EventHandler clickHandler)
            : base(text, image, clickHandler)
        {
        }

        public BindableToolStripButton(string text, Image image, EventHandler clickHandler, string name)
            : base(text, image, clickHandler, name)
        {
        }

        public BindableToolStripButton(Image image) : base(image)
        {
        }

        [Browsable(false)]
        public BindingContext BindingContext
        {
            get
            {
                // A context is created on first read, so every caller sees the same one. Assigning
                // null makes the next read create a fresh one.
                if (bindingContext == null)
                    bindingContext = new BindingContext();

                return bindingContext;
            }
            set
            {
                bindingContext = value;
            }
        }

        [Description("The data bindings for the item.")]
        [Category("Data")]
        [ParenthesizePropertyName(true)]
        public ControlBindingsCollection DataBindings
        {
            get
            {
                // The collection is owned by this item and created once, so every binding added
                // later lands in the same collection.
                if (dataBindings == null)
                    dataBindings = new ControlBindingsCollection(this);

                return dataBindings;
            }
        }

        [Category("Behavior")]
        [Description("Specifies desired bindings between this object and a model object.")]
        public string BindingSpec
        {
            get { return bindingSpec; }
            set { bindingSpec = value; }
        }
    }
}
