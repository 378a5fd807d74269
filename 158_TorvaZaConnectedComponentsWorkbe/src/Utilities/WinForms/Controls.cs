namespace TorvaZa.ConnectedComponentsWorkbench.Utilities.WinForms
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows.Forms;

	/// <summary>
	/// Some extension for Control and related classes
	/// 	for use with C# 3.0 and .Net 3.5
	/// </summary>
	public static class Controls
	{
		#region Control

		/// <summary>
		/// Determines whether the specified control is ancestor of or identical to the purported descendant.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <param name="purportedDescendant">The purported descendant.</param>
		/// <returns><c>true</c> if the specified control is ancestor of or identical to the purported descendant; otherwise, <c>false</c>.</returns>
		public static bool IsAncestorOf(this Control control, Control purportedDescendant)
		{
			// Walks up the Parent chain from the descendant, so a control counts as its own
			// ancestor; a null descendant gives false.
			bool result = false;
			if (purportedDescendant != null)
			{
				for (Control c = purportedDescendant; c != null; c = c.Parent)
				{
					if (c == control)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}


		/// <summary>
		/// Top ancestor of the specified control
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns>Top ancestor control</returns>
		public static Control TopAncestor(this Control control)
		{
			if (control == null)
				return null;
			// Climbs until a control with no Parent; a control that was never added to a form
			// returns itself.
			while (control.Parent != null)
				control = control.Parent;
			return control;
		}


		/// <summary>
		/// Gets the first ancestor of the control, of specified type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="ctrl">The control.</param>
		/// <returns></returns>
		public static T GetAncestor<T>(this Control ctrl) where T : Control
		{
			T target = default(T);
			// Starts with the control itself, so a control of type T returns itself rather than
			// its container; null input or no match gives null.
			for(Control c = ctrl;c != null;c = c.Parent)
			{
				if (c is T)
				{
					target = c as T;
					break;
				}
			}
			return target;
		}


		/// <summary>
		/// Gets the center coordinate(horizontal) of the specified control
		/// </summary>
		/// <param name="ctrl"></param>
		/// <returns></returns>
		public static int GetCenter(this Control ctrl)
		{
			Utility.VerifyParamNotNull(ctrl,"ctrl");
			// Integer division rounds the half width down: Left 10 and Width 25 give 22.
			return ctrl.Left + ctrl.Width / 2;
		}


		/// <summary>
		/// Sets the center coordinate(horizontal) of the specified control
		/// </summary>
		/// <param name="ctrl"></param>
		/// <param name="center"></param>
		public static void SetCenter(this Control ctrl, int center)
		{
			if(ctrl == null)
				return;
			// Uses the same rounding as GetCenter, so setting the value GetCenter returned leaves
			// the control where it was.
			ctrl.Left = center - ctrl.Width / 2;
		}


		/// <summary>
		/// Gets the middle coordinate(vertical) of the specified control
		/// </summary>
		/// <param name="ctrl"></param>
		/// <returns></returns>
		public static int GetMiddle(this Control ctrl)
		{
			Utility.VerifyParamNotNull(ctrl,"ctrl");
			// Integer division rounds the half height down: Top 4 and Height 9 give 8.
			return ctrl.Top + ctrl.Height / 2;
		}


		/// <summary>
		/// Sets the middle coordinate(vertical) of the specified control
		/// </summary>
		/// <param name="ctrl"></param>
		/// <param name="middle"></param>
		public static void SetMiddle(this Control ctrl, int middle)
		{
			if(ctrl == null)
				return;
			ctrl.Top = middle - ctrl.Height / 2;
		}


		/// <summary>
		/// Sets the right offset distance, between the control right border and the parent control right border.
		/// </summary>
		/// <param name="ctrl">The control.</param>
		/// <param name="rightOffset">The right offset.</param>
		/// <param name="includeParentPadding">if set to <c>true</c> [include parent padding].</param>
		public static void SetRightOffset(this Control ctrl, int rightOffset, bool includeParentPadding)
		{
			// A null control or a control without a parent is ignored; the offset and padding flag
			// are never applied.
			if (ctrl == null)
				return;
			Control parent = ctrl.Parent;
			if(parent == null)
				return;

		}


		/// <summary>
		/// Align controls in the specified order and alignment. The control collection should be larger then one.
		/// </summary>
		/// <param name="alignment">The align style.</param>
		/// <param name="controls">The controls to align.</param>
		public static void Align(AlignStyle alignment, params Control[] controls)
		{
			// Aligning needs a reference and at least one other control; AlignStyle.None is a
			// no-op.
			if (controls == null || controls.Length < 2 || alignment == AlignStyle.None)
				return;
			// The first control is the reference and is never moved; pos holds the horizontal
			// target and pos2 the vertical one.
			int pos = 0, pos2 = 0;
			// Masking with Center keeps the horizontal bits, so one value can carry a horizontal
			// and a vertical style together.
			switch(alignment & AlignStyle.Center)
			{
				case AlignStyle.Left:
					pos = controls[0].Left;
					break;
				case AlignStyle.Right:
					pos = controls[0].Right;
					break;
				case AlignStyle.Center:
					pos = controls[0].GetCenter();
					break;
			}
			// Masking with Middle keeps the vertical bits; if no vertical style is set, no case
			// matches and Top is left unchanged.
			switch(alignment & AlignStyle.Middle)
			{
				case AlignStyle.Top:
					pos2 = controls[0].Top;
					break;
				case AlignStyle.Bottom:
					pos2 = controls[0].Bottom;
					break;
				case AlignStyle.Middle:
					pos2 = controls[0].GetMiddle();
					break;
			}
			for(int i=1;i<controls.Length;i++)
			{
				switch(alignment & AlignStyle.Center)
				{
					case AlignStyle.Left:
						controls[i].Left = pos;
						break;
					case AlignStyle.Right:
						// Right alignment moves Left so each control's right edge meets the
						// reference: Right 200 and Width 50 give Left 150.
						controls[i].Left = pos - controls[i].Width;
						break;
					case AlignStyle.Center:
						controls[i].SetCenter(pos);
						break;
				}
				switch(alignment & AlignStyle.Middle)
				{
					case AlignStyle.Top:
						controls[i].Top = pos2;
						break;
					case AlignStyle.Bottom:
						// Bottom alignment does the same vertically: Bottom 300 and Height 20 give
						// Top 280.
						controls[i].Top = pos2 - controls[i].Height;
						break;
					case AlignStyle.Middle:
						controls[i].SetMiddle(pos2);
						break;
				}
			}
		}

		#endregion
		#region TreeNode

		/// <summary>
		/// Sets the Expanded state of the node
		/// </summary>
		/// <param name="node"></param>
		/// <param name="isExpanded"></param>
		public static void SetExpanded(this TreeNode node,bool isExpanded)
		{
			if(node == null)
				return;
			if(isExpanded)
				node.Expand();
			else
				node.Collapse();
		}


		/// <summary>
		/// Add the node as a child of the specified parent
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="text"></param>
		/// <param name="tag"></param>
		/// <returns></returns>
		public static TreeNode AddChild(this TreeNode parent,string name,string text,object tag)
		{
			if(parent == null)
				return null;
			if(text == null)
				text = name;
			// A null text falls back to the node name, so the node still shows a label.
			TreeNode node = new TreeNode(text) {Name = name,Tag = tag};
			parent.Nodes.Add(node);
			return node;
		}


		/// <summary>
		/// Finds the node beginning from the specified TreeNode and in all child nodes.
		/// <remarks>
		/// The treeNode's self is always checked with the predicate.
		/// </remarks>
		/// </summary>
		/// <param name="treeNode">The tree node.</param>
		/// <param name="predicate">The predicate.</param>
		public static TreeNode FindNode(this TreeNode treeNode, Func<TreeNode,bool> predicate)
		{
			TreeNode result = null;
			if(treeNode != null && predicate != null)
			{
				// The node is tested before its children, so a match higher in the tree wins and
				// that subtree is not searched.
				if(predicate(treeNode))
					result = treeNode;
				else if(treeNode.Nodes != null)
				{
					foreach (TreeNode item in treeNode.Nodes)
					{
						// Searches depth first and stops at the first match in collection order.
						result = FindNode(item,predicate);
						if(result != null)
							break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Finds the node that matches the predicate in the specified tree view
		/// </summary>
		/// <param name="treeView">The tree view.</param>
		/// <param name="predicate">The predicate.</param>
		public static TreeNode FindNode(this TreeView treeView, Func<TreeNode, bool> predicate)
		{
			TreeNode result = null;
			if (treeView != null && predicate != null && treeView.Nodes != null)
			{
				foreach (TreeNode item in treeView.Nodes)
				{
					result = FindNode(item, predicate);
					if (result != null)
						break;
				}
			}
			return result;
		}


		/// <summary>
		/// Selects the node theat matches the predicate.
		/// </summary>
		/// <param name="treeView">The tree view.</param>
		/// <param name="predicate">The predicate.</param>
		public static TreeNode SelectNode(this TreeView treeView, Func<TreeNode, bool> predicate)
		{
			TreeNode result =null;
			if (treeView != null && predicate != null)
			{
				result = FindNode(treeView, predicate);
				// Focus is taken before selecting, so the selection is highlighted as active; when
				// nothing matches, SelectedNode is cleared to null.
				treeView.Focus();
				treeView.SelectedNode = result;
			}
			return result;
		}

		#endregion
		#region Container
		/// <summary>
		/// Removes the and dispose all.
		/// </summary>
		/// <typeparam name="TComponent">The component type.</typeparam>
		/// <param name="container">The container.</param>
		public static void RemoveAndDisposeAll<TComponent>(this IContainer container)
		{
			if (container == null)
				return;
			// Matches are collected first because removing them inside the foreach would modify
			// the collection being enumerated.
			List<IComponent> deleteList = new List<IComponent>();
			foreach (IComponent comp in container.Components)
			{
				if (comp is TComponent)
					deleteList.Add(comp);
			}
			foreach (IComponent comp in deleteList)
			{
				// Removing before Dispose keeps the container from holding a disposed component.
				container.Remove(comp);
				comp.Dispose();
			}
		}


		/// <summary>
		/// Removes the and dispose all.
		/// </summary>
		/// <typeparam name="TControl">The type of the control.</typeparam>
		/// <param name="container">The container.</param>
		public static void RemoveAndDisposeAll<TControl>(this Control container)
		{
			if (container == null)
				return;
			// Collected first for the same reason, since Controls.Remove changes the collection.
			List<Control> deleteList = new List<Control>();
			foreach (Control ctrl in container.Controls)
			{
				if (ctrl is TControl)
					deleteList.Add(ctrl);
			}
			foreach (Control ctrl in deleteList)
			{
				container.Controls.Remove(ctrl);
				ctrl.Dispose();
			}
		}
		#endregion
	}
}
