// Stand-in for DevExpress (commercial, not available), written only from this repository's callers
// (SelsaRen.Recover). Plain System.Windows.Forms underneath.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
	public enum LayoutVisibility { Always, Never }

	public struct Padding
	{
		public Padding(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public int Left { get; set; }
		public int Right { get; set; }
		public int Top { get; set; }
		public int Bottom { get; set; }
	}
}

namespace DevExpress.XtraLayout
{
	/// <summary>Custom: MinSize/MaxSize (0 = no limit in that direction) bound the item.</summary>
	public enum SizeConstraintsType { Default, Custom }
	/// <summary>Stored only: each item uses its own TextSize.</summary>
	public enum TextAlignModeGroup { UseParentOptions, AlignLocal }
	/// <summary>Stored only: each item uses its own TextSize.</summary>
	public enum TextAlignModeItem { UseParentOptions, AutoSize }

	/// <summary>
	/// An item of a layout: a rectangle (Location/Size in design coordinates of its group) and
	/// constraints. Visibility Never hides the item, its control, and frees its space.
	/// </summary>
	public abstract class BaseLayoutItem : Component, ISupportInitialize
	{
		LayoutVisibility visibility;
		string text = "";
		bool textVisible = true;
		Utils.Padding? padding;

		internal LayoutControlGroup ParentGroup;

		public string Name { get; set; }
		public Point Location { get; set; }
		public Size Size { get; set; }
		public Size MinSize { get; set; }
		public Size MaxSize { get; set; }
		public SizeConstraintsType SizeConstraintsType { get; set; }
		public Size TextSize { get; set; }
		/// <summary>Stored only.</summary>
		public bool AllowHotTrack { get; set; }

		public string Text { get => text; set { text = value ?? ""; Changed(); } }
		public bool TextVisible { get => textVisible; set { textVisible = value; Changed(); } }

		public Utils.Padding Padding { get => padding ?? DefaultPadding; set { padding = value; Changed(); } }
		protected abstract Utils.Padding DefaultPadding { get; }

		public LayoutVisibility Visibility { get => visibility; set { visibility = value; Changed(); } }

		internal bool IsVisible => visibility != LayoutVisibility.Never;

		internal virtual LayoutControl Owner => ParentGroup?.Owner;

		protected void Changed()
		{
			LayoutControl owner = Owner;
			if (owner != null) { owner.PerformLayout(); owner.Invalidate(); }
		}

		internal int Start(bool vertical) => vertical ? Location.Y : Location.X;
		internal int Length(bool vertical) => vertical ? Size.Height : Size.Width;
		internal int End(bool vertical) => Start(vertical) + Length(vertical);

		internal int MinLength(bool vertical) => SizeConstraintsType == SizeConstraintsType.Custom ? (vertical ? MinSize.Height : MinSize.Width) : 0;
		internal int MaxLength(bool vertical) => SizeConstraintsType == SizeConstraintsType.Custom ? (vertical ? MaxSize.Height : MaxSize.Width) : 0;

		/// <summary>True when the item may not change its length in this direction.</summary>
		internal virtual bool IsFixed(bool vertical)
		{
			int max = MaxLength(vertical);
			return max > 0 && max == MinLength(vertical);
		}

		internal virtual void Scale(SizeF f)
		{
			Size S(Size v) => new Size((int)Math.Round(v.Width * f.Width), (int)Math.Round(v.Height * f.Height));
			Location = new Point((int)Math.Round(Location.X * f.Width), (int)Math.Round(Location.Y * f.Height));
			Size = S(Size);
			MinSize = S(MinSize);
			MaxSize = S(MaxSize);
			TextSize = S(TextSize);
			if (padding.HasValue)
			{
				Utils.Padding p = padding.Value;
				padding = new Utils.Padding((int)Math.Round(p.Left * f.Width), (int)Math.Round(p.Top * f.Height),
					(int)Math.Round(p.Right * f.Width), (int)Math.Round(p.Bottom * f.Height));
			}
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>Free space in a layout.</summary>
	public class EmptySpaceItem : BaseLayoutItem
	{
		protected override Utils.Padding DefaultPadding => new Utils.Padding(0, 0, 0, 0);
	}

	/// <summary>Hosts one control, with an optional label (Image and Text) beside it.</summary>
	public class LayoutControlItem : BaseLayoutItem
	{
		Control control;
		Image image;
		ContentAlignment? controlAlignment;
		Locations textLocation;
		int textToControlDistance = 3;

		public Control Control
		{
			get => control;
			set { control = value; Changed(); }
		}

		/// <summary>Set: the control keeps its preferred size and is aligned in the item; unset: it fills the item.</summary>
		public ContentAlignment ControlAlignment
		{
			get => controlAlignment ?? ContentAlignment.TopLeft;
			set { controlAlignment = value; Changed(); }
		}

		public Image Image { get => image; set { image = value; Changed(); } }
		public Locations TextLocation { get => textLocation; set { textLocation = value; Changed(); } }
		public int TextToControlDistance { get => textToControlDistance; set { textToControlDistance = value; Changed(); } }
		/// <summary>Stored only: the item uses its TextSize.</summary>
		public TextAlignModeItem TextAlignMode { get; set; }
		/// <summary>Stored only.</summary>
		public int BestFitWeight { get; set; }

		protected override Utils.Padding DefaultPadding => new Utils.Padding(2, 2, 2, 2);

		internal bool HasLabel => TextVisible && (Text.Length > 0 || image != null || TextSize.Width > 0);

		internal bool HasControlAlignment => controlAlignment.HasValue;

		internal override bool IsFixed(bool vertical)
		{
			if (base.IsFixed(vertical)) return true;
			// Single-line editors, labels and buttons keep their height.
			return vertical && (control is BaseEdit || control is LabelControl || control is ButtonBase);
		}

		internal Rectangle LabelBounds;
	}

	public class OptionsItemText
	{
		/// <summary>Stored only: each item uses its own TextSize.</summary>
		public TextAlignModeGroup TextAlignMode { get; set; }
	}

	/// <summary>A group of items laid out inside the group's rectangle (borders are not drawn).</summary>
	public class LayoutControlGroup : BaseLayoutItem
	{
		internal LayoutControl OwnerControl;

		public LayoutControlGroup()
		{
			Items = new ItemList<BaseLayoutItem>();
			Items.Inserted += item => { item.ParentGroup = this; Changed(); };
			Items.Removed += item => { if (item.ParentGroup == this) item.ParentGroup = null; Changed(); };
			OptionsItemText = new OptionsItemText();
		}

		public ItemList<BaseLayoutItem> Items { get; }
		/// <summary>Stored only.</summary>
		public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
		/// <summary>Stored only: group borders and captions are never drawn.</summary>
		public bool GroupBordersVisible { get; set; }
		public OptionsItemText OptionsItemText { get; }

		protected override Utils.Padding DefaultPadding => new Utils.Padding(10, 10, 10, 10);

		internal override LayoutControl Owner => OwnerControl ?? base.Owner;

		internal override void Scale(SizeF f)
		{
			base.Scale(f);
			foreach (BaseLayoutItem item in Items) item.Scale(f);
		}

		internal override bool IsFixed(bool vertical)
		{
			if (base.IsFixed(vertical)) return true;
			var visible = Items.Where(i => i.IsVisible).ToList();
			return visible.Count > 0 && visible.All(i => i.IsFixed(vertical));
		}
	}

	public class OptionsCustomizationForm
	{
		/// <summary>Stored only: there is no customization form.</summary>
		public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
	}

	/// <summary>
	/// Places the controls of its items. Items keep their designer rectangles; when the control is
	/// larger or smaller than designed, the difference goes to the rows and columns that no fixed
	/// item occupies (free space first), and the space of hidden items is given back.
	/// </summary>
	public class LayoutControl : Control, ISupportInitialize
	{
		LayoutControlGroup root;
		bool inLayout;
		readonly List<LayoutControlItem> labelled = new List<LayoutControlItem>();

		public LayoutControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
			OptionsCustomizationForm = new OptionsCustomizationForm();
		}

		/// <summary>Stored only: the layout cannot be changed at run time.</summary>
		public bool AllowCustomization { get; set; }
		public OptionsCustomizationForm OptionsCustomizationForm { get; }

		public LayoutControlGroup Root
		{
			get => root;
			set
			{
				if (root != null) root.OwnerControl = null;
				root = value;
				if (root != null) root.OwnerControl = this;
				PerformLayout();
			}
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { PerformLayout(); }

		/// <summary>Auto-scaling (font or DPI) scales the items' design rectangles with the controls.</summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			if (root != null && (factor.Width != 1f || factor.Height != 1f)) root.Scale(factor);
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (inLayout || root == null) return;
			inLayout = true;
			try
			{
				labelled.Clear();
				Arrange(root, ClientRectangle, true);
			}
			finally { inLayout = false; }
			Invalidate();
		}

		void Arrange(BaseLayoutItem item, Rectangle bounds, bool visible)
		{
			visible &= item.IsVisible;
			if (item is LayoutControlGroup group)
			{
				Utils.Padding p = group.Padding;
				Rectangle inner = new Rectangle(bounds.X + p.Left, bounds.Y + p.Top,
					Math.Max(0, bounds.Width - p.Left - p.Right), Math.Max(0, bounds.Height - p.Top - p.Bottom));
				List<BaseLayoutItem> shown = group.Items.Where(i => visible && i.IsVisible).ToList();
				List<BaseLayoutItem> hidden = group.Items.Where(i => !i.IsVisible).ToList();
				Size design = new Size(
					Math.Max(group.Size.Width - p.Left - p.Right, shown.Select(i => i.End(false)).DefaultIfEmpty(0).Max()),
					Math.Max(group.Size.Height - p.Top - p.Bottom, shown.Select(i => i.End(true)).DefaultIfEmpty(0).Max()));
				Dictionary<int, int> xs = Distribute(shown, hidden, false, design.Width, inner.Width);
				Dictionary<int, int> ys = Distribute(shown, hidden, true, design.Height, inner.Height);
				foreach (BaseLayoutItem child in group.Items)
				{
					Rectangle r = Rectangle.Empty;
					if (visible && child.IsVisible)
					{
						int x = xs[child.Start(false)], y = ys[child.Start(true)];
						r = new Rectangle(inner.X + x, inner.Y + y, xs[child.End(false)] - x, ys[child.End(true)] - y);
						int maxW = child.MaxLength(false), maxH = child.MaxLength(true);
						if (maxW > 0 && r.Width > maxW) r.Width = maxW;
						if (maxH > 0 && r.Height > maxH) r.Height = maxH;
					}
					Arrange(child, r, visible);
				}
			}
			else if (item is LayoutControlItem li && li.Control != null)
			{
				Control c = li.Control;
				if (!visible) { c.Visible = false; return; }
				Utils.Padding p = li.Padding;
				Rectangle r = new Rectangle(bounds.X + p.Left, bounds.Y + p.Top,
					Math.Max(0, bounds.Width - p.Left - p.Right), Math.Max(0, bounds.Height - p.Top - p.Bottom));
				li.LabelBounds = Rectangle.Empty;
				if (li.HasLabel)
				{
					// TextSize as designed, widened when this platform's font needs more room.
					Size measured = MeasureLabel(li);
					int tw = Math.Max(li.TextSize.Width, measured.Width);
					int th = Math.Max(li.TextSize.Height, measured.Height);
					int d = li.TextToControlDistance;
					switch (li.TextLocation)
					{
						case Locations.Right:
							li.LabelBounds = new Rectangle(r.Right - tw, r.Y, tw, r.Height);
							r.Width = Math.Max(0, r.Width - tw - d);
							break;
						case Locations.Top:
							li.LabelBounds = new Rectangle(r.X, r.Y, r.Width, th);
							r.Y += th + d;
							r.Height = Math.Max(0, r.Height - th - d);
							break;
						default:
							li.LabelBounds = new Rectangle(r.X, r.Y, tw, r.Height);
							r.X += tw + d;
							r.Width = Math.Max(0, r.Width - tw - d);
							break;
					}
					labelled.Add(li);
				}
				if (li.HasControlAlignment)
				{
					Size s = c.GetPreferredSize(r.Size);
					r = PictureEdit.Align(r, s, li.ControlAlignment);
				}
				c.Bounds = r;
				c.Visible = true;
			}
		}

		Size MeasureLabel(LayoutControlItem li)
		{
			Size s = TextRenderer.MeasureText(li.Text, Font);
			if (li.Image != null) s = new Size(s.Width + li.Image.Width + 4, Math.Max(s.Height, li.Image.Height));
			return s;
		}

		/// <summary>
		/// Maps every design edge of the items to an actual offset. Rows/columns covered by no shown
		/// item, or left by a hidden item with only spanning items over them, collapse; the rest of
		/// the difference goes to those covered only by free space, else to those without a fixed
		/// item, never below the items' minimum sizes.
		/// </summary>
		static Dictionary<int, int> Distribute(List<BaseLayoutItem> items, List<BaseLayoutItem> hidden, bool vertical, int designLength, int actualLength)
		{
			var edges = new SortedSet<int> { 0, designLength };
			foreach (BaseLayoutItem i in items.Concat(hidden)) { edges.Add(i.Start(vertical)); edges.Add(i.End(vertical)); }
			int[] e = edges.ToArray();
			int n = e.Length - 1;
			var size = new double[n];
			var min = new double[n];
			var flexible = new bool[n];
			var freeOnly = new bool[n];
			var vacated = new bool[n];
			for (int k = 0; k < n; k++)
				vacated[k] = hidden.Any(i => i.Start(vertical) <= e[k] && i.End(vertical) >= e[k + 1]) &&
					!items.Any(i => i.Start(vertical) == e[k] && i.End(vertical) == e[k + 1]);
			foreach (BaseLayoutItem i in items)
			{
				var own = Enumerable.Range(0, n).Where(k => i.Start(vertical) <= e[k] && i.End(vertical) >= e[k + 1]).ToList();
				if (own.All(k => vacated[k])) foreach (int k in own) vacated[k] = false;
			}
			for (int k = 0; k < n; k++)
			{
				var covering = items.Where(i => i.Start(vertical) <= e[k] && i.End(vertical) >= e[k + 1]).ToList();
				if (covering.Count == 0 || vacated[k]) continue;
				size[k] = e[k + 1] - e[k];
				flexible[k] = !covering.Any(i => i.IsFixed(vertical));
				freeOnly[k] = covering.All(i => i is EmptySpaceItem);
				min[k] = covering.Where(i => i.Start(vertical) == e[k] && i.End(vertical) == e[k + 1])
					.Select(i => (double)i.MinLength(vertical)).DefaultIfEmpty(0).Max();
			}
			double delta = actualLength - size.Sum();
			if (delta > 0)
			{
				var targets = Enumerable.Range(0, n).Where(k => flexible[k] && freeOnly[k]).ToList();
				if (targets.Count == 0) targets = Enumerable.Range(0, n).Where(k => flexible[k]).ToList();
				double total = targets.Sum(k => size[k]);
				foreach (int k in targets) size[k] += total > 0 ? delta * size[k] / total : delta / targets.Count;
			}
			else if (delta < 0)
			{
				foreach (bool freeFirst in new[] { true, false })
				{
					var targets = Enumerable.Range(0, n).Where(k => flexible[k] && (!freeFirst || freeOnly[k])).ToList();
					double capacity = targets.Sum(k => size[k] - min[k]);
					if (capacity <= 0) continue;
					double take = Math.Min(-delta, capacity);
					foreach (int k in targets) size[k] -= take * (size[k] - min[k]) / capacity;
					delta += take;
					if (delta >= 0) break;
				}
			}
			var map = new Dictionary<int, int>();
			double pos = 0;
			for (int k = 0; k <= n; k++)
			{
				map[e[k]] = (int)Math.Round(pos);
				if (k < n) pos += size[k];
			}
			return map;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			foreach (LayoutControlItem li in labelled)
			{
				Rectangle r = li.LabelBounds;
				if (li.Image != null)
				{
					e.Graphics.DrawImage(li.Image, r.X, r.Y + (r.Height - li.Image.Height) / 2, li.Image.Width, li.Image.Height);
					r.X += li.Image.Width + 4;
					r.Width = Math.Max(0, r.Width - li.Image.Width - 4);
				}
				TextRenderer.DrawText(e.Graphics, li.Text, Font, r, Enabled ? ForeColor : SystemColors.GrayText,
					TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
			}
		}
	}
}
