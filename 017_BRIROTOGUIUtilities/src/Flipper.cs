using System.Windows;
using System.Windows.Controls;

namespace BRIROTO.GUI.Utilities
{
	/// <summary>
	/// Shows one of two sides, side A (the first child) or side B (the second child), and flips
	/// between them. The sides are switched at once, without animation.
	/// </summary>
	public class Flipper : Grid
	{
		public Flipper()
		{
			ShowingSideA = true;
		}

		public bool ShowingSideA { get; private set; }

		public FlipDirection FlipDirection { get; set; }

		public UIElement SideA
		{
			get { return GetSide(0); }
			set { SetSide(0, value); }
		}

		public UIElement SideB
		{
			get { return GetSide(1); }
			set { SetSide(1, value); }
		}

		public UIElement SideAContent
		{
			get { return SideA; }
			set { SideA = value; }
		}

		public UIElement SideBContent
		{
			get { return SideB; }
			set { SideB = value; }
		}

		/// <summary>
		/// Shows the other side.
		/// </summary>
		public void Flip()
		{
			Flip(FlipType.FlipToOtherSide);
		}

		/// <summary>
		/// The low bits of the flip type choose the side: 0 the other side, 1 side A, 2 side B,
		/// 3 the current side.
		/// </summary>
		public void Flip(FlipType flipType)
		{
			switch ((int)flipType & 0x03)
			{
				case 0: ShowingSideA = !ShowingSideA; break;
				case 1: ShowingSideA = true; break;
				case 2: ShowingSideA = false; break;
			}
			UpdateSides();
		}

		protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
		{
			base.OnVisualChildrenChanged(visualAdded, visualRemoved);
			UpdateSides();
		}

		private UIElement GetSide(int index)
		{
			return Children.Count > index ? Children[index] : null;
		}

		private void SetSide(int index, UIElement side)
		{
			if (Children.Count > index)
				Children.RemoveAt(index);
			while (Children.Count < index)
				Children.Add(new Grid());
			Children.Insert(index, side);
		}

		private void UpdateSides()
		{
			for (int i = 0; i < Children.Count; i++)
				Children[i].Visibility = (i == (ShowingSideA ? 0 : 1)) ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}
