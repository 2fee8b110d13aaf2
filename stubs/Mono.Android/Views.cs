// Stand-in for Mono.Android's Android.Views, Android.Widget, Android.Text, Android.Util and
// Java.Lang (no Android SDK here): views that keep their state (background, padding, size),
// key events, and an EditText that holds its text and passes every edit through its input
// filters as Android does, so a host can type into it and backspace.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;

namespace Java.Lang
{
    public interface ICharSequence
    {
        int Length();

        char CharAt(int index);
    }

    public class String : ICharSequence
    {
        readonly string _value;

        public String(string value)
        {
            _value = value ?? "";
        }

        public int Length()
        {
            return _value.Length;
        }

        public char CharAt(int index)
        {
            return _value[index];
        }

        public override string ToString()
        {
            return _value;
        }
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    /// <summary>
    /// Decides what an edit inserts: replacing dest[dstart, dend) with source[start, end).
    /// Returns null to accept the source as is, else the text to insert instead.
    /// </summary>
    public interface IInputFilter
    {
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    internal sealed class SpannedString : Java.Lang.String, ISpanned
    {
        public SpannedString(string value) : base(value)
        {
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        public float Density { get; set; }

        public float ScaledDensity { get; set; }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        TranslucentStatus = 0x04000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
    }

    /// <summary>What Android throws when a window is added without an activity's token.</summary>
    public class WindowManagerBadTokenException : Exception
    {
        public WindowManagerBadTokenException(string message) : base(message)
        {
        }
    }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }

        public Color StatusBarColor { get; private set; }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
        }

        public void SetStatusBarColor(Color color)
        {
            StatusBarColor = color;
        }
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public enum Keycode
    {
        Del = 67
    }

    public class KeyEvent
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public bool ClipToOutline { get; set; }

        public Drawable Background { get; set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public void SetBackground(Drawable background)
        {
            Background = background;
        }

        public void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        /// <summary>Places the view at these pixel edges.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            Left = l;
            Top = t;
            Width = r - l;
            Height = b - t;
        }

        /// <summary>Delivers a key event to the view; true when it was handled.</summary>
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            return false;
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child)
        {
            _children.Add(child);
        }

        /// <summary>Passes the key to the children until one handles it.</summary>
        public override bool DispatchKeyEvent(KeyEvent e)
        {
            return _children.Any(c => c.DispatchKeyEvent(e));
        }

        /// <summary>
        /// Draws the children. Nothing is painted on this device (the host prints the screen as
        /// text), so there is no drawing to pass on.
        /// </summary>
        protected virtual void DispatchDraw(Canvas canvas)
        {
        }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        string _text = "";
        IInputFilter[] _filters = new IInputFilter[0];

        public TextView(Context context) : base(context)
        {
        }

        /// <summary>Raised after every change of Text, whether set or typed.</summary>
        public event EventHandler TextChanged;

        /// <summary>The text. Setting it runs the input filters over the new text, as Android does.</summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = Filter(value ?? "", new SpannedString(""), 0, 0);
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string Hint { get; set; }

        /// <summary>The text size in pixels.</summary>
        public float TextSize { get; private set; }

        public Color CurrentTextColor { get; private set; } = Color.Black;

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            var metrics = Context.Resources.DisplayMetrics;
            TextSize = unit == ComplexUnitType.Dip ? size * metrics.Density
                : unit == ComplexUnitType.Sp ? size * metrics.ScaledDensity
                : size;
        }

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color;
        }

        public void SetFilters(IInputFilter[] filters)
        {
            _filters = filters ?? new IInputFilter[0];
        }

        /// <summary>
        /// Replaces text[start, end) with source, after the filters have had their say over what
        /// is inserted.
        /// </summary>
        protected void Replace(int start, int end, string source)
        {
            source = Filter(source, new SpannedString(_text), start, end);
            _text = _text.Substring(0, start) + source + _text.Substring(end);
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Each filter in turn may replace what is inserted; null keeps it as is.</summary>
        string Filter(string source, ISpanned dest, int dstart, int dend)
        {
            foreach (var filter in _filters)
            {
                var result = filter.FilterFormatted(new Java.Lang.String(source), 0, source.Length, dest, dstart, dend);
                if (result != null)
                {
                    source = result.ToString();
                }
            }
            return source;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        /// <summary>
        /// What the soft keyboard does when a key is typed: the text goes in at the cursor (the
        /// end), through the input filters.
        /// </summary>
        public void CommitText(string text)
        {
            Replace(Text.Length, Text.Length, text ?? "");
        }

        /// <summary>The Del key deletes the character before the cursor, through the filters.</summary>
        public override bool DispatchKeyEvent(Android.Views.KeyEvent e)
        {
            if (e.KeyCode == Android.Views.Keycode.Del)
            {
                if (e.Action == Android.Views.KeyEventActions.Down && Text.Length > 0)
                {
                    Replace(Text.Length - 1, Text.Length, "");
                }
                return true;
            }
            return base.DispatchKeyEvent(e);
        }
    }
}
