// Stand-in for DevExpress (commercial, not available), written only from this repository's callers
// (SelsaRen.Recover and the SelsaRen.Common.UI stubs). Plain System.Windows.Forms underneath.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
	public enum DefaultBoolean { True, False, Default }
	public enum HorzAlignment { Default, Center, Far }
	/// <summary>Stored only: texts are centred vertically.</summary>
	public enum VertAlignment { Default, Center }
	/// <summary>Wrap: a gallery description wraps (it is wrapped by default too).</summary>
	public enum WordWrap { Default, Wrap }
	/// <summary>Where a layout item's text (Right; Default is left) or a gallery item's image (Top) goes.</summary>
	public enum Locations { Default, Top, Right }
	public enum ToolTipStyle { Default, Windows7 }
	public enum ToolTipType { Default, SuperTip }

	/// <summary>Which appearance settings are in force.</summary>
	public class AppearanceOptions
	{
		internal event EventHandler Changed;
		bool useFont, useForeColor, useBackColor, useTextOptions;
		void Set(ref bool field, bool value) { if (field != value) { field = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public bool UseFont { get => useFont; set => Set(ref useFont, value); }
		public bool UseForeColor { get => useForeColor; set => Set(ref useForeColor, value); }
		public bool UseBackColor { get => useBackColor; set => Set(ref useBackColor, value); }
		public bool UseTextOptions { get => useTextOptions; set => Set(ref useTextOptions, value); }
	}

	public class TextOptions
	{
		internal event EventHandler Changed;
		HorzAlignment h; VertAlignment v; WordWrap w;
		public HorzAlignment HAlignment { get => h; set { h = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public VertAlignment VAlignment { get => v; set { v = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public WordWrap WordWrap { get => w; set { w = value; Changed?.Invoke(this, EventArgs.Empty); } }
	}

	/// <summary>Font, colours, image and text layout of a control; owners listen to Changed and apply it.</summary>
	public class AppearanceObject
	{
		internal event EventHandler Changed;
		Font font; Color foreColor, backColor; Image image; ContentAlignment imageAlign = ContentAlignment.MiddleLeft;
		float fontSizeDelta; FontStyle fontStyleDelta;

		public AppearanceObject()
		{
			Options = new AppearanceOptions();
			TextOptions = new TextOptions();
			Options.Changed += (s, e) => OnChanged();
			TextOptions.Changed += (s, e) => OnChanged();
		}

		protected void OnChanged() { cachedFont = null; Changed?.Invoke(this, EventArgs.Empty); }

		public AppearanceOptions Options { get; }
		public TextOptions TextOptions { get; }
		/// <summary>Setting the font also sets Options.UseFont.</summary>
		public Font Font { get => font; set { font = value; Options.UseFont = value != null; OnChanged(); } }
		public Color ForeColor { get => foreColor; set { foreColor = value; Options.UseForeColor = !value.IsEmpty; OnChanged(); } }
		public Color BackColor { get => backColor; set { backColor = value; Options.UseBackColor = !value.IsEmpty; OnChanged(); } }
		/// <summary>A label draws it beside or behind its text.</summary>
		public Image Image { get => image; set { image = value; OnChanged(); } }
		public ContentAlignment ImageAlign { get => imageAlign; set { imageAlign = value; OnChanged(); } }
		/// <summary>Points added to the owner's font size.</summary>
		public float FontSizeDelta { get => fontSizeDelta; set { fontSizeDelta = value; OnChanged(); } }
		/// <summary>Styles added to the owner's font.</summary>
		public FontStyle FontStyleDelta { get => fontStyleDelta; set { fontStyleDelta = value; OnChanged(); } }

		Font cachedFrom, cachedFont;

		/// <summary>The font to draw with, given the owner's (parent) font.</summary>
		internal Font GetFont(Font baseFont)
		{
			Font f = Options.UseFont && font != null ? font : baseFont;
			if (f == null) return null;
			if (fontSizeDelta == 0 && fontStyleDelta == FontStyle.Regular) return f;
			if (!ReferenceEquals(f, cachedFrom) || cachedFont == null)
			{
				cachedFrom = f;
				cachedFont = new Font(f.FontFamily, Math.Max(1f, f.Size + fontSizeDelta), f.Style | fontStyleDelta, f.Unit);
			}
			return cachedFont;
		}

		/// <summary>Applies font and colours to a WinForms control.</summary>
		internal void ApplyTo(Control c, Font baseFont)
		{
			Font f = GetFont(baseFont);
			if (f != null && !Equals(c.Font, f)) c.Font = f;
			if (Options.UseForeColor && !foreColor.IsEmpty) c.ForeColor = foreColor;
			if (Options.UseBackColor && !backColor.IsEmpty)
			{
				try { c.BackColor = backColor; } catch (ArgumentException) { /* control without transparency support */ }
			}
		}
	}

	public class SerializableAppearanceObject : AppearanceObject { }

	/// <summary>List with AddRange and a hook for inserted items (the collections the designer code fills).</summary>
	public class ItemList<T> : System.Collections.ObjectModel.Collection<T>
	{
		internal event Action<T> Inserted;
		internal event Action<T> Removed;
		internal event Action ListChanged;

		public void AddRange(T[] items) { foreach (T item in items) Add(item); }

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			Inserted?.Invoke(item);
			ListChanged?.Invoke();
		}

		protected override void SetItem(int index, T item)
		{
			Removed?.Invoke(this[index]);
			base.SetItem(index, item);
			Inserted?.Invoke(item);
			ListChanged?.Invoke();
		}

		protected override void RemoveItem(int index)
		{
			T item = this[index];
			base.RemoveItem(index);
			Removed?.Invoke(item);
			ListChanged?.Invoke();
		}

		protected override void ClearItems()
		{
			var old = new System.Collections.Generic.List<T>(this);
			base.ClearItems();
			foreach (T item in old) Removed?.Invoke(item);
			ListChanged?.Invoke();
		}
	}

	public class HyperlinkClickEventArgs : EventArgs
	{
	}

	public delegate void HyperlinkClickEventHandler(object sender, HyperlinkClickEventArgs e);

	/// <summary>Keyboard shortcut of an editor button (stored only: not bound to keys).</summary>
	public class KeyShortcut
	{
		readonly Keys key;
		public KeyShortcut(Keys key) { this.key = key; }
	}

	/// <summary>Designer image stream; a plain holder (images are added with AddImage).</summary>
	[Serializable]
	public class ImageCollectionStreamer
	{
	}

	/// <summary>An ordered list of images, used as a state image list.</summary>
	public class ImageCollection : Component, ISupportInitialize
	{
		internal readonly System.Collections.Generic.List<Image> Images = new System.Collections.Generic.List<Image>();

		public ImageCollection() { }
		public ImageCollection(IContainer container) { container?.Add(this); }

		public ImageCollectionStreamer ImageStream { get; set; }

		public void AddImage(Image image) => Images.Add(image);
		public void Clear() => Images.Clear();

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>Shows tool tips (title and text) for the editors that name it, through WinForms ToolTips.</summary>
	public class ToolTipController : Component
	{
		internal static readonly ToolTipController Default = new ToolTipController();
		readonly System.Collections.Generic.Dictionary<Control, ToolTip> tips = new System.Collections.Generic.Dictionary<Control, ToolTip>();
		int initialDelay = 500;

		public ToolTipController() { }
		public ToolTipController(IContainer container) { container?.Add(this); }

		public int InitialDelay
		{
			get => initialDelay;
			set { initialDelay = value; foreach (ToolTip t in tips.Values) t.InitialDelay = value; }
		}
		/// <summary>Stored only: the look is the platform's tool tip.</summary>
		public ToolTipStyle ToolTipStyle { get; set; }
		/// <summary>Stored only: every tip shows a title line and a text.</summary>
		public ToolTipType ToolTipType { get; set; }

		internal void SetToolTip(Control control, string title, string text)
		{
			if (!tips.TryGetValue(control, out ToolTip tip))
			{
				tip = new ToolTip { InitialDelay = initialDelay, ShowAlways = true };
				tips[control] = tip;
			}
			tip.ToolTipTitle = title ?? "";
			tip.SetToolTip(control, text ?? "");
		}

		internal void RemoveToolTip(Control control)
		{
			if (tips.TryGetValue(control, out ToolTip tip)) { tip.Dispose(); tips.Remove(control); }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) { foreach (ToolTip t in tips.Values) t.Dispose(); tips.Clear(); }
			base.Dispose(disposing);
		}
	}
}

namespace DevExpress.Utils.Drawing
{
	/// <summary>How gallery item images are sized (stored only: images are drawn at their own size).</summary>
	public enum ImageLayoutMode { Default, AutoSize }
}
