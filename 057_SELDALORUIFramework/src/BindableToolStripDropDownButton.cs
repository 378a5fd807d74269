/*
 * Extends a tool strip drop-down button so it can take part in Windows Forms data binding. A
 * binding context and a bindings collection are each created on first read, and a binding
 * specification string is kept as given, without being parsed here. The constructors only forward
 * to the matching base overloads.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing;

namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// The designer offers this item only on a ToolStrip, and the toolbox shows the base drop-down
    /// button's bitmap for it.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    [ToolboxBitmapAttribute(typeof(ToolStripDropDownButton))]
    public class BindableToolStripDropDownButton : ToolStripDropDownButton, IDelayedBindableComponent
    {
        #region Constructors

        public BindableToolStripDropDownButton()
        {
        }

        public BindableToolStripDropDownButton(string text) : base(text)
        {
        }

        public BindableToolStripDropDownButton(string text, Image image) : base(text, image)
        {
        }

        public BindableToolStripDropDownButton(string text, Image image, EventHandler clickHandler) : base(text, image, clickHandler)
        {
        }

        public BindableToolStripDropDownButton(string text, Image image, EventHandler clickHandler, string name) : base(text, image, clickHandler, name)
        {
        }

        public BindableToolStripDropDownButton(Image image) : base(image)
        {
        }

        #endregion Constructors

        #region Data Binding

        private BindingContext bindingContext;
        [Browsable(false)]
        public BindingContext BindingContext
        {
            get
            {
                // Created lazily, so the getter never returns null; assigning null makes the next
                // read build a fresh, empty context.
                if (bindingContext == null)
                    bindingContext = new BindingContext();
                return bindingContext;
            }
            set
            {
                bindingContext = value;
            }
        }
        private ControlBindingsCollection dataBindings;
        [Category("Data"),
         ParenthesizePropertyName(true),
         Description("The data bindings for the item.")]
        public ControlBindingsCollection DataBindings
        {
            get
            {
                // Built on first read with this item as the owning component, so bindings added
                // here bind to this item's properties.
                if (dataBindings == null)
                    dataBindings = new ControlBindingsCollection(this);
                return dataBindings;
            }
        }
        private string bindingSpec;
        [Category("Behavior"),
         Description("Specifies desired bindings between this object and a model object.")]
        public string BindingSpec
        {
            get
            {
                return bindingSpec;
            }
            set
            {
                // Stored as is; nothing here validates or applies it.
                bindingSpec = value;
            }
        }

        #endregion Data Binding
    }
}
