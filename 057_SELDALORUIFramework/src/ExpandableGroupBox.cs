/*
 * A collapsible group box: collapsed, it shows a caption row (expandPnl) with an expand button, a
 * label and a drawn rule; expanded, it shows the real group box, its content panel and a collapse
 * button. Every state change, whether from IsExpanded, a button click, focus, mouse movement or a
 * click outside, goes through SetIsExpanded, which swaps the two panels' visibility.
 * UpdateExpansionState applies the Expands and Collapses modes. OnLoad applies the stored state
 * and hooks outside clicks. The nested designer makes the content panel editable on the design
 * surface.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SELDALOR.UI.Framework
{
	[Designer(typeof(ExpandableGroupBoxDesigner))]
	public partial class ExpandableGroupBox : UserControl
	{
		/// <summary>
		/// Prepended to every caption so the text starts after the 17-pixel button that overlaps
		/// the start of the caption.
		/// </summary>
		const string textOffset = "     ";

		/// <summary>
		/// ExplicitChange reacts only to the buttons and IsExpanded; the other two let
		/// UpdateExpansionState and outside clicks change the state automatically.
		/// </summary>
		public enum ExpandChangesOn
		{
			ExplicitChange,
			FocusChange,
			MouseoverChange
		}

		string text;
		string textWhenCollapsed;

		bool isExpanded;
		ExpandChangesOn expands;
		ExpandChangesOn collapses;


		[Category("Appearance")]
		[Description("The text caption for the control.")]
		[Browsable(true)]
		public override string Text
		{
			get { return text; }
			set
			{
				if (value == this.text)
				{
					return;
				}

				//	Store text backing field and set control text.
				base.Text = this.text = value;
				groupBox.Text = textOffset + this.text;

				// While no collapsed caption is set, the collapsed label mirrors Text.
				if (TextWhenCollapsed == null)
				{
					captionLbl.Text = textOffset + this.text;
				}
			}
		}


		[Category("Appearance")]
		[Description("The caption to display when the control is collapsed.")]
		public string TextWhenCollapsed
		{
			get { return textWhenCollapsed; }
			set
			{
				if (value == this.textWhenCollapsed)
				{
					return;
				}

				this.textWhenCollapsed = value;
				// Null falls back to Text. For example, clearing it while Text is "Options" shows
				// "     Options".
				captionLbl.Text = textOffset + (this.textWhenCollapsed ?? this.text);
			}
		}


		[Category("Appearance")]
		[Description("Indicates whether the group box is expanded or collapsed.")]
		[DefaultValue(false)]
		public bool IsExpanded
		{
			get { return isExpanded; }
			set
			{
				if (value == this.isExpanded)
				{
					return;
				}

				// The early return above means an unchanged value never reapplies panel
				// visibility.
				SetIsExpanded(value);
			}
		}


		[Category("Behavior")]
		[Description("Indicates if and when the group box is automatically expanded.")]
		[DefaultValue(ExpandChangesOn.ExplicitChange)]
		public ExpandChangesOn Expands
		{
			get { return expands; }
			set
			{
				if (value == this.expands)
				{
					return;
				}

				this.expands = value;
				// Re-evaluates at once. For example, switching to MouseoverChange while the
				// pointer is already over the control expands it immediately.
				UpdateExpansionState();
			}
		}


		[Category("Behavior")]
		[Description("Indicates if and when the group box is automatically collapsed.")]
		[DefaultValue(ExpandChangesOn.ExplicitChange)]
		public ExpandChangesOn Collapses
		{
			get { return collapses; }
			set
			{
				if (value == this.collapses)
				{
					return;
				}

				this.collapses = value;
				UpdateExpansionState();
			}
		}


		[Category("Appearance")]
		[Description("The content panel in the ExpandableGroupBox.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Panel Content
		{
			// Child controls placed here sit inside the group box and are hidden with it.
			get { return contentPnl; }
		}


		bool IsMouseOver { get; set; }


		#region Overridden Properties

		[DefaultValue(true)]
		public override bool AutoSize
		{
			get
			{
				return base.AutoSize;
			}
			set
			{
				base.AutoSize = value;
			}
		}


		[Category("Layout")]
		[Description("Specifies the mode by which the control will resize itself.")]
		[DefaultValue(AutoSizeMode.GrowAndShrink)]
		public new AutoSizeMode AutoSizeMode
		{
			get
			{
				return base.AutoSizeMode;
			}
			set
			{
				base.AutoSizeMode = value;
			}
		}
		#endregion Overridden Properties


		#region Constructor
		public ExpandableGroupBox()
		{
			InitializeComponent();
		}
		#endregion Constructor


		#region Overridden Methods
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Called directly rather than through IsExpanded, whose setter would skip the default
			// false value and leave both designer panels visible.
			SetIsExpanded(this.isExpanded);
			Invalidate();

			if (!DesignMode &&
				Parent != null)
			{
				// Only the parent and the siblings present at load get the handler, so clicks on
				// controls added later do not collapse the box.
				Parent.Click += externalCtrl_Click;
				foreach (Control control in Parent.Controls)
				{
					if (control != this)
					{
						control.Click += externalCtrl_Click;
					}
				}
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);

			if (!DesignMode)
			{
				UpdateExpansionState();
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);

			if (!DesignMode)
			{
				UpdateExpansionState();
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			if (!DesignMode)
			{
				base.OnMouseEnter(e);
				IsMouseOver = true;
				UpdateExpansionState();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (!DesignMode)
			{
				base.OnMouseLeave(e);
				IsMouseOver = false;
				UpdateExpansionState();
			}
		}
		#endregion Overridden Methods


		#region UI Event Handlers
		void expandBtn_Click(object sender, EventArgs e)
		{
			SetIsExpanded(true);
		}

		void collapseBtn_Click(object sender, EventArgs e)
		{
			SetIsExpanded(false);
		}

		void expandPnl_Paint(object sender, PaintEventArgs e)
		{
			// Draws the rule from 4 px right of the caption to 4 px before the panel's edge, at
			// mid-height. For example, width 113, height 20 and label right 80 give (84,10) to
			// (109,10).
			Point startPoint = new Point(captionLbl.Right + 4, expandPnl.Height / 2);
			Point endPoint = new Point(expandPnl.Width - 4, startPoint.Y);
			e.Graphics.DrawLine(Pens.LightGray, startPoint, endPoint);
		}

		void externalCtrl_Click(object sender, EventArgs e)
		{
			// Any automatic collapse mode, including MouseoverChange, collapses on a click
			// elsewhere.
			if (IsExpanded && Collapses != ExpandChangesOn.ExplicitChange)
			{
				SetIsExpanded(false);
			}
		}
		#endregion UI Event Handlers


		#region Implementation
		/// <summary>
		/// Layout is suspended so both visibility changes land in one pass. Focusing on expand lets
		/// FocusChange later collapse when focus leaves.
		/// </summary>
		void SetIsExpanded(bool isExpanded)
		{
			SuspendLayout();
			groupBoxPnl.Visible = isExpanded;
			expandPnl.Visible = !isExpanded;
			this.isExpanded = isExpanded;
			ResumeLayout(true);

			if (this.isExpanded)
			{
				Focus();
			}
		}

		/// <summary>
		/// FocusChange collapses only when neither the control nor a child holds focus, but expands
		/// only when the control itself is focused. MouseoverChange stays expanded while focused
		/// even after the mouse leaves.
		/// </summary>
		void UpdateExpansionState()
		{
			if (IsExpanded)
			{
				switch (Collapses)
				{
					case ExpandChangesOn.ExplicitChange:
						break;

					case ExpandChangesOn.FocusChange:
						if (!ContainsFocus)
						{
							SetIsExpanded(false);
						}
						break;

					case ExpandChangesOn.MouseoverChange:
						if (!IsMouseOver && !Focused)
						{
							SetIsExpanded(false);
						}
						break;
				}
			}
			else
			{
				switch (Expands)
				{
					case ExpandChangesOn.ExplicitChange:
						break;

					case ExpandChangesOn.FocusChange:
						if (Focused)
						{
							SetIsExpanded(true);
						}
						break;

					case ExpandChangesOn.MouseoverChange:
						if (IsMouseOver || Focused)
						{
							SetIsExpanded(true);
						}
						break;
				}
			}
		}
		#endregion Implementation
	}


	internal class ExpandableGroupBoxDesigner : ControlDesigner
	{
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			var ctrl = component as ExpandableGroupBox;
			if (ctrl != null)
			{
				// Makes the content panel a design surface under the name "Content", so controls
				// can be dropped into it.
				EnableDesignMode(ctrl.Content, "Content");
			}
		}
	}

}
