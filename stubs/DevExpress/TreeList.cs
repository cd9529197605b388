// Stand-in for DevExpress (commercial, not available), written only from this repository's callers
// (SelsaRen.Recover, Controls/DatasourceSelection.cs). Plain System.Windows.Forms underneath.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Data;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Data
{
	/// <summary>Stored only: cell values come from the data source.</summary>
	public enum UnboundColumnType { Bound }
}

namespace DevExpress.XtraTreeList.Columns
{
	public class OptionsColumn
	{
		/// <summary>False: clicking the cell opens no editor.</summary>
		public bool AllowEdit { get; set; } = true;
		/// <summary>Stored only: the tree is never sorted.</summary>
		public bool AllowSort { get; set; } = true;
	}

	public class OptionsColumnFilter
	{
		/// <summary>Stored only: there is no filtering.</summary>
		public bool AllowFilter { get; set; } = true;
	}

	public class TreeListColumn
	{
		public string Caption { get; set; } = "";
		/// <summary>A RepositoryItemButtonEdit here draws its buttons in the cells; a click raises its Click.</summary>
		public RepositoryItem ColumnEdit { get; set; }
		/// <summary>Passed to the data source to get the cell value.</summary>
		public string FieldName { get; set; } = "";
		public int MinWidth { get; set; } = 20;
		public string Name { get; set; }
		public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
		public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
		public UnboundColumnType UnboundType { get; set; }
		public bool Visible { get; set; }
		public int VisibleIndex { get; set; } = -1;
		public int Width { get; set; } = 75;
	}
}

namespace DevExpress.XtraTreeList.Nodes
{
	public class TreeListNodes : IEnumerable<TreeListNode>
	{
		internal readonly List<TreeListNode> List = new List<TreeListNode>();
		/// <summary>
		/// Count is internal here, while DevExpress exposes TreeListNodes.Count publicly, so
		/// outside code can only enumerate the nodes or use HasChildren.
		/// </summary>
		internal int Count => List.Count;
		public IEnumerator<TreeListNode> GetEnumerator() => List.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => List.GetEnumerator();
	}

	public class TreeListNode
	{
		CheckState checkState;
		bool expanded;

		internal TreeListNode(TreeList owner, TreeListNode parent, object record)
		{
			TreeList = owner; ParentNode = parent; Record = record;
			Level = parent == null ? 0 : parent.Level + 1;
		}

		internal readonly object Record;
		/// <summary>
		/// TreeList, ParentNode and Level are internal in this stub, whereas the DevExpress
		/// TreeListNode exposes all three as public properties.
		/// </summary>
		internal TreeList TreeList { get; }
		internal TreeListNode ParentNode { get; }
		internal int Level { get; }
		public TreeListNodes Nodes { get; } = new TreeListNodes();
		public bool HasChildren => Nodes.Count > 0;

		/// <summary>
		/// CheckState is internal here, and Checked below has no setter, unlike DevExpress, where
		/// both are public and settable on the node; outside code changes check marks only through
		/// SetNodeCheckState, UncheckAll or a user click.
		/// </summary>
		internal CheckState CheckState { get => checkState; set { checkState = value; TreeList.Invalidate(); } }
		/// <summary>True only when fully checked (not indeterminate).</summary>
		public bool Checked => checkState == CheckState.Checked;
		/// <summary>
		/// Expanded is internal in this stub, unlike the public, settable DevExpress property, so
		/// outside code can expand nodes only with ExpandAll.
		/// </summary>
		internal bool Expanded { get => expanded; set { expanded = value; TreeList.LayoutChanged(); } }

		internal IEnumerable<TreeListNode> SelfAndDescendants()
		{
			yield return this;
			foreach (TreeListNode child in Nodes)
				foreach (TreeListNode n in child.SelfAndDescendants()) yield return n;
		}
	}
}

namespace DevExpress.XtraTreeList
{
	/// <summary>Stored only: editor buttons are always drawn.</summary>
	public enum ShowButtonModeEnum { Default, ShowAlways }
	/// <summary>None: no focus rectangle on the focused row.</summary>
	public enum DrawFocusRectStyle { RowFocus, None }

	public class VirtualTreeGetChildNodesInfo
	{
		public VirtualTreeGetChildNodesInfo(object node) { Node = node; }
		/// <summary>The record whose children are asked for (the data source itself for the top level).</summary>
		public object Node { get; }
		public IList Children { get; set; }
	}

	public class VirtualTreeGetCellValueInfo
	{
		public VirtualTreeGetCellValueInfo(object node, TreeListColumn column) { Node = node; Column = column; }
		public object Node { get; }
		public TreeListColumn Column { get; }
		public object CellData { get; set; }
	}

	/// <summary>Never raised: this stand-in has no in-place text editing.</summary>
	public class VirtualTreeSetCellValueInfo
	{
	}

	public class NodeEventArgs : EventArgs
	{
		public NodeEventArgs(TreeListNode node) { Node = node; }
		public TreeListNode Node { get; }
	}

	public delegate void NodeEventHandler(object sender, NodeEventArgs e);

	public class GetStateImageEventArgs : NodeEventArgs
	{
		public GetStateImageEventArgs(TreeListNode node) : base(node) { }
		/// <summary>Index into StateImageList; -1 draws no image.</summary>
		public int NodeImageIndex { get; set; } = -1;
	}

	public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);

	public class GetCustomNodeCellStyleEventArgs : NodeEventArgs
	{
		public GetCustomNodeCellStyleEventArgs(TreeListNode node, AppearanceObject appearance) : base(node) { Appearance = appearance; }
		public AppearanceObject Appearance { get; }
	}

	public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);

	public class CustomDrawNodeCellEventArgs : NodeEventArgs
	{
		public CustomDrawNodeCellEventArgs(TreeListNode node, TreeListColumn column) : base(node) { Column = column; }
		public TreeListColumn Column { get; }
		/// <summary>True: the cell's default drawing is skipped.</summary>
		public bool Handled { get; set; }
	}

	public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

	public class TreeListOptionsBehavior
	{
		public bool AllowExpandOnDblClick { get; set; } = true;
		/// <summary>Checking a node checks its children; parents show checked, unchecked or indeterminate.</summary>
		public bool AllowRecursiveNodeChecking { get; set; }
		/// <summary>Stored only.</summary>
		public bool ShowToolTips { get; set; } = true;
	}

	/// <summary>Stored only: there is no clipboard support.</summary>
	public class TreeListOptionsClipboard
	{
		public DefaultBoolean AllowCopy { get; set; }
	}

	/// <summary>Stored only: columns cannot be moved or resized by the user.</summary>
	public class TreeListOptionsCustomization
	{
		public bool AllowBandMoving { get; set; }
		public bool AllowBandResizing { get; set; }
		public bool AllowColumnMoving { get; set; }
		public bool AllowColumnResizing { get; set; }
		public bool AllowQuickHideColumns { get; set; }
		public bool ShowBandsInCustomizationForm { get; set; }
	}

	/// <summary>Stored only: there is no filtering.</summary>
	public class TreeListOptionsFilter
	{
		public bool AllowFilterEditor { get; set; }
	}

	/// <summary>Stored only: there are no menus.</summary>
	public class TreeListOptionsMenu
	{
		public bool EnableColumnMenu { get; set; }
		public bool EnableFooterMenu { get; set; }
		public bool ShowAutoFilterRowItem { get; set; }
	}

	public class TreeListOptionsSelection
	{
		/// <summary>Stored only.</summary>
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		/// <summary>True: the focused row is highlighted.</summary>
		public bool EnableAppearanceFocusedRow { get; set; } = true;
		/// <summary>Stored only: one node is focused at a time.</summary>
		public bool MultiSelect { get; set; }
	}

	public class TreeListOptionsView
	{
		/// <summary>None: no focus rectangle.</summary>
		public DrawFocusRectStyle FocusRectStyle { get; set; }
		public bool ShowCheckBoxes { get; set; }
		/// <summary>True: a header row shows column captions.</summary>
		public bool ShowColumns { get; set; } = true;
		public bool ShowHorzLines { get; set; } = true;
		/// <summary>Stored only: there is no indicator column.</summary>
		public bool ShowIndicator { get; set; } = true;
		/// <summary>Stored only: there are no preview rows.</summary>
		public bool ShowPreview { get; set; }
		public bool ShowVertLines { get; set; } = true;
	}

	/// <summary>
	/// Owner-drawn tree with columns, check boxes and state images. Nodes come from a DataSource
	/// implementing IVirtualTreeListData (the top level may also be the data source list itself).
	/// </summary>
	public class TreeList : Control, ISupportInitialize
	{
		public interface IVirtualTreeListData
		{
			void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info);
			void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info);
			void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info);
		}

		const int Indent = 18, Box = 16;
		object dataSource;
		TreeListNode focused;
		int updateCount;
		List<TreeListNode> rows = new List<TreeListNode>();
		readonly VScrollBar scrollBar = new VScrollBar { Dock = DockStyle.Right, Visible = false };

		public TreeList()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			Controls.Add(scrollBar);
			scrollBar.ValueChanged += (s, e) => Invalidate();
			Columns.Inserted += c => LayoutChanged();
		}

		public ItemList<TreeListColumn> Columns { get; } = new ItemList<TreeListColumn>();
		public ItemList<RepositoryItem> RepositoryItems { get; } = new ItemList<RepositoryItem>();
		public TreeListNodes Nodes { get; private set; } = new TreeListNodes();

		public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
		public TreeListOptionsClipboard OptionsClipboard { get; } = new TreeListOptionsClipboard();
		public TreeListOptionsCustomization OptionsCustomization { get; } = new TreeListOptionsCustomization();
		public TreeListOptionsFilter OptionsFilter { get; } = new TreeListOptionsFilter();
		public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
		public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
		public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();

		/// <summary>Stored only: there is no filtering.</summary>
		public bool ActiveFilterEnabled { get; set; }
		/// <summary>Stored only: BestFitColumns measures all nodes.</summary>
		public bool BestFitVisibleOnly { get; set; }
		/// <summary>Stored only: children come from IVirtualTreeListData.</summary>
		public string DataMember { get; set; }
		/// <summary>Stored only: children come from IVirtualTreeListData.</summary>
		public string ParentFieldName { get; set; }
		/// <summary>Stored only: editor buttons are always drawn.</summary>
		public ShowButtonModeEnum ShowButtonMode { get; set; }
		/// <summary>An ImageCollection or ImageList; GetStateImage picks the index per node.</summary>
		public object StateImageList { get; set; }

		public event GetStateImageEventHandler GetStateImage;
		public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
		public event NodeEventHandler AfterCheckNode;
		public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
		public event CancelEventHandler ShowingEditor;

		public object DataSource
		{
			get => dataSource;
			set { dataSource = value; RefreshDataSource(); }
		}

		/// <summary>
		/// The setter is private here, unlike DevExpress, where FocusedNode can be set by callers;
		/// in this stub only mouse and keyboard input move the focus, and RefreshDataSource and
		/// LayoutChanged may clear it.
		/// </summary>
		public TreeListNode FocusedNode
		{
			get => focused;
			private set { focused = value; EnsureVisible(value); Invalidate(); }
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { LayoutChanged(); }

		public void BeginUpdate() => updateCount++;

		public void EndUpdate()
		{
			if (updateCount > 0) updateCount--;
			if (updateCount == 0) LayoutChanged();
		}

		/// <summary>Rebuilds all nodes from the data source; the focus stays on the same record.</summary>
		public void RefreshDataSource()
		{
			object focusedRecord = focused?.Record;
			Nodes = new TreeListNodes();
			focused = null;
			if (dataSource is IVirtualTreeListData data)
			{
				var info = new VirtualTreeGetChildNodesInfo(dataSource);
				data.VirtualTreeGetChildNodes(info);
				AddNodes(data, Nodes, null, info.Children ?? dataSource as IList, 0);
			}
			else if (dataSource is IEnumerable list)
				foreach (object record in list) Nodes.List.Add(new TreeListNode(this, null, record));
			if (focusedRecord != null)
				focused = AllNodes().FirstOrDefault(n => Equals(n.Record, focusedRecord));
			LayoutChanged();
		}

		/// <summary>
		/// The whole tree is built at once, with every record asked for its children right away,
		/// and nothing deeper than depth 100 is added; DevExpress virtual mode asks for child nodes
		/// as the tree needs them.
		/// </summary>
		void AddNodes(IVirtualTreeListData data, TreeListNodes target, TreeListNode parent, IList records, int depth)
		{
			if (records == null || depth > 100) return;
			foreach (object record in records)
			{
				var node = new TreeListNode(this, parent, record);
				target.List.Add(node);
				var info = new VirtualTreeGetChildNodesInfo(record);
				data.VirtualTreeGetChildNodes(info);
				AddNodes(data, node.Nodes, node, info.Children, depth + 1);
			}
		}

		IEnumerable<TreeListNode> AllNodes() => Nodes.SelectMany(n => n.SelfAndDescendants());

		public object GetDataRecordByNode(TreeListNode node) => node?.Record;

		/// <summary>Fully checked nodes at every level.</summary>
		public List<TreeListNode> GetAllCheckedNodes() => AllNodes().Where(n => n.Checked).ToList();

		public void UncheckAll()
		{
			foreach (TreeListNode n in AllNodes()) n.CheckState = CheckState.Unchecked;
		}

		/// <summary>Sets the state (and, if asked, the children's); with recursive checking the parents follow.</summary>
		public void SetNodeCheckState(TreeListNode node, CheckState state, bool setChildrenCheckState)
		{
			if (node == null) return;
			if (setChildrenCheckState)
				foreach (TreeListNode n in node.SelfAndDescendants()) n.CheckState = state;
			else
				node.CheckState = state;
			if (OptionsBehavior.AllowRecursiveNodeChecking)
				for (TreeListNode p = node.ParentNode; p != null; p = p.ParentNode)
				{
					bool all = p.Nodes.All(c => c.CheckState == CheckState.Checked);
					bool none = p.Nodes.All(c => c.CheckState == CheckState.Unchecked);
					p.CheckState = all ? CheckState.Checked : none ? CheckState.Unchecked : CheckState.Indeterminate;
				}
		}

		public void ExpandAll()
		{
			foreach (TreeListNode n in AllNodes()) if (n.HasChildren) n.Expanded = true;
		}

		/// <summary>Sizes the columns after the first to their content (the first column fills the rest).</summary>
		public void BestFitColumns()
		{
			List<TreeListColumn> columns = VisibleColumns();
			foreach (TreeListColumn column in columns.Skip(1))
			{
				int w = column.MinWidth;
				if (column.ColumnEdit is RepositoryItemButtonEdit be)
					w = Math.Max(w, be.Buttons.Where(b => b.Visible).Sum(b => b.Image != null ? b.Image.Width + 8 : 22));
				foreach (TreeListNode n in AllNodes())
					w = Math.Max(w, TextRenderer.MeasureText(CellText(n, column), Font).Width + 8);
				column.Width = w;
			}
			LayoutChanged();
		}

		internal void LayoutChanged()
		{
			if (updateCount > 0) return;
			rows = new List<TreeListNode>();
			foreach (TreeListNode n in Nodes) AddRows(n);
			if (focused != null && !rows.Contains(focused)) focused = null;
			UpdateScrollBar();
			Invalidate();
		}

		void AddRows(TreeListNode node)
		{
			rows.Add(node);
			if (node.Expanded) foreach (TreeListNode c in node.Nodes) AddRows(c);
		}

		public new void Invalidate()
		{
			if (updateCount == 0) base.Invalidate();
		}

		int RowHeight => Math.Max(Font.Height + 4, Box + 4);
		int ScrollTop => scrollBar.Visible ? scrollBar.Value : 0;
		int ContentWidth => ClientSize.Width - (scrollBar.Visible ? scrollBar.Width : 0);

		void UpdateScrollBar()
		{
			int total = rows.Count * RowHeight, visible = Math.Max(1, ClientSize.Height - HeaderHeight);
			if (total > visible)
			{
				scrollBar.Maximum = total - 1;
				scrollBar.LargeChange = visible;
				scrollBar.SmallChange = RowHeight;
				scrollBar.Value = Math.Min(scrollBar.Value, total - visible);
				scrollBar.Visible = true;
			}
			else
			{
				scrollBar.Visible = false;
				scrollBar.Value = 0;
			}
		}

		void ScrollTo(int top)
		{
			if (!scrollBar.Visible) return;
			scrollBar.Value = Math.Max(0, Math.Min(top, scrollBar.Maximum - scrollBar.LargeChange + 1));
		}
		int HeaderHeight => OptionsView.ShowColumns ? RowHeight + 2 : 0;

		List<TreeListColumn> VisibleColumns() => Columns.Where(c => c.Visible && c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex).ToList();

		/// <summary>Left and width of each visible column; the first takes the space the others leave.</summary>
		List<KeyValuePair<TreeListColumn, Rectangle>> ColumnBounds()
		{
			List<TreeListColumn> columns = VisibleColumns();
			var result = new List<KeyValuePair<TreeListColumn, Rectangle>>();
			int others = columns.Skip(1).Sum(c => Math.Max(c.Width, c.MinWidth));
			int x = 0;
			for (int i = 0; i < columns.Count; i++)
			{
				int w = i == 0 ? Math.Max(columns[0].MinWidth, ContentWidth - others) : Math.Max(columns[i].Width, columns[i].MinWidth);
				result.Add(new KeyValuePair<TreeListColumn, Rectangle>(columns[i], new Rectangle(x, 0, w, 0)));
				x += w;
			}
			return result;
		}

		string CellText(TreeListNode node, TreeListColumn column)
		{
			if (dataSource is IVirtualTreeListData data)
			{
				var info = new VirtualTreeGetCellValueInfo(node.Record, column);
				data.VirtualTreeGetCellValue(info);
				return info.CellData?.ToString() ?? "";
			}
			return "";
		}

		Image StateImage(TreeListNode node)
		{
			if (StateImageList == null) return null;
			var e = new GetStateImageEventArgs(node);
			GetStateImage?.Invoke(this, e);
			int i = e.NodeImageIndex;
			if (i < 0) return null;
			if (StateImageList is ImageCollection ic) return i < ic.Images.Count ? ic.Images[i] : null;
			if (StateImageList is ImageList il) return i < il.Images.Count ? il.Images[i] : null;
			return null;
		}

		// Parts of the tree column of a row, relative to the column's left.
		int ExpanderLeft(TreeListNode node) => 2 + node.Level * Indent;
		int CheckLeft(TreeListNode node) => ExpanderLeft(node) + Box + 2;
		int ImageLeft(TreeListNode node) => CheckLeft(node) + (OptionsView.ShowCheckBoxes ? Box + 4 : 0);

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			int rowH = RowHeight, headerH = HeaderHeight;
			int scrollY = -ScrollTop;
			List<KeyValuePair<TreeListColumn, Rectangle>> columns = ColumnBounds();

			for (int i = 0; i < rows.Count; i++)
			{
				int y = headerH + scrollY + i * rowH;
				if (y + rowH < headerH || y > ClientSize.Height) continue;
				TreeListNode node = rows[i];
				var rowRect = new Rectangle(0, y, ContentWidth, rowH);
				bool isFocused = node == focused;
				if (isFocused && OptionsSelection.EnableAppearanceFocusedRow)
					g.FillRectangle(Focused ? SystemBrushes.Highlight : SystemBrushes.ControlLight, rowRect);
				Color textColor = isFocused && OptionsSelection.EnableAppearanceFocusedRow && Focused ? SystemColors.HighlightText : ForeColor;

				for (int c = 0; c < columns.Count; c++)
				{
					TreeListColumn column = columns[c].Key;
					var cell = new Rectangle(columns[c].Value.X, y, columns[c].Value.Width, rowH);
					var custom = new CustomDrawNodeCellEventArgs(node, column);
					CustomDrawNodeCell?.Invoke(this, custom);
					if (!custom.Handled) DrawCell(g, node, column, cell, c == 0, textColor);
					if (OptionsView.ShowVertLines && c > 0) g.DrawLine(SystemPens.ControlLight, cell.X, cell.Y, cell.X, cell.Bottom);
				}
				if (OptionsView.ShowHorzLines) g.DrawLine(SystemPens.ControlLight, 0, rowRect.Bottom - 1, rowRect.Right, rowRect.Bottom - 1);
				if (isFocused && Focused && OptionsView.FocusRectStyle != DrawFocusRectStyle.None) ControlPaint.DrawFocusRectangle(g, rowRect);
			}

			if (headerH > 0)
			{
				g.FillRectangle(SystemBrushes.Control, 0, 0, ContentWidth, headerH);
				foreach (KeyValuePair<TreeListColumn, Rectangle> c in columns)
				{
					var r = new Rectangle(c.Value.X, 0, c.Value.Width, headerH);
					ControlPaint.DrawBorder3D(g, r, Border3DStyle.Etched, Border3DSide.Right | Border3DSide.Bottom);
					TextRenderer.DrawText(g, c.Key.Caption, Font, Rectangle.Inflate(r, -4, 0), ForeColor,
						TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
				}
			}
		}

		void DrawCell(Graphics g, TreeListNode node, TreeListColumn column, Rectangle cell, bool treeColumn, Color textColor)
		{
			Rectangle text = cell;
			if (treeColumn)
			{
				int mid = cell.Y + (cell.Height - Box) / 2;
				if (node.HasChildren)
				{
					var r = new Rectangle(cell.X + ExpanderLeft(node) + 3, mid + 3, Box - 6, Box - 6);
					g.FillRectangle(SystemBrushes.Window, r);
					g.DrawRectangle(SystemPens.ControlDark, r);
					int cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
					g.DrawLine(SystemPens.ControlText, r.X + 2, cy, r.Right - 2, cy);
					if (!node.Expanded) g.DrawLine(SystemPens.ControlText, cx, r.Y + 2, cx, r.Bottom - 2);
				}
				if (OptionsView.ShowCheckBoxes)
				{
					var r = new Rectangle(cell.X + CheckLeft(node), mid, Box - 2, Box - 2);
					if (node.CheckState == CheckState.Indeterminate) ControlPaint.DrawMixedCheckBox(g, r, ButtonState.Checked | ButtonState.Flat);
					else ControlPaint.DrawCheckBox(g, r, (node.Checked ? ButtonState.Checked : ButtonState.Normal) | ButtonState.Flat);
				}
				int left = ImageLeft(node);
				Image image = StateImage(node);
				if (image != null)
				{
					g.DrawImage(image, new Rectangle(cell.X + left, mid, Box, Box));
					left += Box + 4;
				}
				text = new Rectangle(cell.X + left, cell.Y, Math.Max(0, cell.Width - left), cell.Height);
			}

			if (column.ColumnEdit is RepositoryItemButtonEdit buttons)
			{
				int x = cell.X + 2;
				foreach (EditorButton b in buttons.Buttons.Where(b => b.Visible))
				{
					int w = b.Image != null ? b.Image.Width : 18;
					var r = new Rectangle(x + Math.Max(0, (cell.Width - 4 - w) / 2), cell.Y + (cell.Height - Math.Min(cell.Height, b.Image?.Height ?? Box)) / 2, w, Math.Min(cell.Height, b.Image?.Height ?? Box));
					if (b.Image != null) g.DrawImage(b.Image, r);
					else TextRenderer.DrawText(g, b.DisplayText, Font, r, textColor);
					x += w + 2;
				}
				if (buttons.TextEditStyle == TextEditStyles.HideTextEditor) return;
			}

			var appearance = new AppearanceObject();
			NodeCellStyle?.Invoke(this, new GetCustomNodeCellStyleEventArgs(node, appearance));
			Font font = appearance.GetFont(Font);
			if (appearance.Options.UseBackColor) using (var b = new SolidBrush(appearance.BackColor)) g.FillRectangle(b, cell);
			TextRenderer.DrawText(g, CellText(node, column), font, Rectangle.Inflate(text, -2, 0),
				appearance.Options.UseForeColor ? appearance.ForeColor : textColor,
				TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
			if (!ReferenceEquals(font, Font) && !ReferenceEquals(font, appearance.Font)) font.Dispose();
		}

		TreeListNode RowAt(int y, out int rowTop)
		{
			int i = (y - HeaderHeight + ScrollTop) / RowHeight;
			rowTop = 0;
			if (y < HeaderHeight || i < 0 || i >= rows.Count) return null;
			rowTop = HeaderHeight - ScrollTop + i * RowHeight;
			return rows[i];
		}

		void EnsureVisible(TreeListNode node)
		{
			int i = node == null ? -1 : rows.IndexOf(node);
			if (i < 0) return;
			int top = i * RowHeight, visible = ClientSize.Height - HeaderHeight, scroll = ScrollTop;
			if (top < scroll) ScrollTo(top);
			else if (top + RowHeight > scroll + visible) ScrollTo(top + RowHeight - visible);
		}

		void ToggleCheck(TreeListNode node)
		{
			CheckState state = node.Checked ? CheckState.Unchecked : CheckState.Checked;
			SetNodeCheckState(node, state, OptionsBehavior.AllowRecursiveNodeChecking);
			AfterCheckNode?.Invoke(this, new NodeEventArgs(node));
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			TreeListNode node = RowAt(e.Y, out _);
			if (node == null || e.Button != MouseButtons.Left) return;
			FocusedNode = node;
			foreach (KeyValuePair<TreeListColumn, Rectangle> c in ColumnBounds())
			{
				if (e.X < c.Value.X || e.X >= c.Value.Right || e.X >= ContentWidth) continue;
				int x = e.X - c.Value.X;
				if (c.Value.X == 0 && c.Key == VisibleColumns().FirstOrDefault())
				{
					if (node.HasChildren && x >= ExpanderLeft(node) && x < ExpanderLeft(node) + Box) { node.Expanded = !node.Expanded; return; }
					if (OptionsView.ShowCheckBoxes && x >= CheckLeft(node) && x < CheckLeft(node) + Box) { ToggleCheck(node); return; }
				}
				// No in-place editor is created here, unlike DevExpress, which activates the
				// column's editor in the cell; this stub only raises ShowingEditor and, if that is
				// not cancelled, passes the click to the repository item with RaiseClick.
				if (c.Key.ColumnEdit != null && c.Key.OptionsColumn.AllowEdit)
				{
					var cancel = new CancelEventArgs();
					ShowingEditor?.Invoke(this, cancel);
					if (!cancel.Cancel) c.Key.ColumnEdit.RaiseClick(this);
				}
				return;
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			TreeListNode node = RowAt(e.Y, out _);
			if (node != null && node.HasChildren && OptionsBehavior.AllowExpandOnDblClick) node.Expanded = !node.Expanded;
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right: case Keys.Space: return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			int i = focused == null ? -1 : rows.IndexOf(focused);
			switch (e.KeyCode)
			{
				case Keys.Down: if (i + 1 < rows.Count) FocusedNode = rows[i + 1]; break;
				case Keys.Up: if (i > 0) FocusedNode = rows[i - 1]; break;
				case Keys.Left: if (focused != null && focused.Expanded) focused.Expanded = false; break;
				case Keys.Right: if (focused != null && focused.HasChildren) focused.Expanded = true; break;
				case Keys.Space: if (focused != null && OptionsView.ShowCheckBoxes) ToggleCheck(focused); break;
			}
		}

		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
		protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }
		protected override void OnResize(EventArgs e) { base.OnResize(e); UpdateScrollBar(); Invalidate(); }

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			ScrollTo(ScrollTop - Math.Sign(e.Delta) * 3 * RowHeight);
		}
	}
}
