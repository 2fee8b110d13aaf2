// Part of AndroidHost, which stands in for the Android device and OS (none exists here): what a
// person sees on the phone, as text. It walks the top page, the popups above it and any alert,
// builds each element's renderer as Android would, and keeps what can be tapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    /// <summary>Something on the screen that a tap on its text reaches.</summary>
    public sealed class Target
    {
        public string Text;
        public Action Tap;
    }

    public sealed class Screen
    {
        readonly Phone _phone;
        readonly List<string> _lines = new List<string>();
        List<Target> _targets = new List<Target>();
        readonly HashSet<VisualElement> _seen = new HashSet<VisualElement>();

        public Screen(Phone phone)
        {
            _phone = phone;
        }

        /// <summary>The targets of the top layer (alert, else top popup, else page).</summary>
        public IReadOnlyList<Target> Targets => _targets;

        /// <summary>Every element drawn in the last render.</summary>
        public IReadOnlyCollection<VisualElement> Seen => _seen;

        public string Render(Application app, IReadOnlyList<Page> popups, IList<string> dialog, IList<Target> dialogTargets)
        {
            _lines.Clear();
            _seen.Clear();
            _targets = new List<Target>();
            Page page = app?.MainPage;
            while (page is NavigationPage navigation && navigation.CurrentPage != null)
            {
                page = navigation.CurrentPage;
            }
            if (page != null)
            {
                page.IsPlatformEnabled = true;
                if (!string.IsNullOrEmpty(page.Title))
                {
                    _lines.Add("== " + page.Title + " ==");
                }
                Visit(page, null, _lines);
            }
            foreach (var popup in popups)
            {
                _targets = new List<Target>();
                popup.IsPlatformEnabled = true;
                _lines.Add("---- popup ----");
                Visit(popup, null, _lines);
            }
            if (dialog != null)
            {
                _targets = dialogTargets.ToList();
                _lines.Add("---- alert ----");
                _lines.AddRange(dialog);
            }
            return string.Join(Environment.NewLine, _lines.Where(l => l.Trim().Length > 0));
        }

        void Visit(Element element, Action inherited, List<string> lines)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                {
                    return;
                }
                _seen.Add(visual);
                _phone.Attach(visual);
            }
            Action tap = TapOf(element as View) ?? inherited;
            switch (element)
            {
                case Label label:
                    string text = label.FormattedText?.ToString() ?? label.Text;
                    lines.Add(text);
                    AddTarget(text, tap);
                    return;
                case Button button:
                    lines.Add("<" + button.Text + ">" + (button.IsEnabled ? "" : " (off)"));
                    // An input-transparent button lets the tap through to what holds it.
                    AddTarget(button.Text, button.InputTransparent ? tap : () =>
                    {
                        if (button.IsEnabled)
                        {
                            button.SendClicked();
                        }
                    });
                    return;
                case InputView input:
                    string placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder;
                    string shown = (input as Entry)?.IsPassword == true ? new string('*', input.Text?.Length ?? 0) : input.Text;
                    bool empty = string.IsNullOrEmpty(placeholder) && string.IsNullOrEmpty(shown);
                    lines.Add("[" + (string.IsNullOrEmpty(placeholder) ? "" : placeholder + ": ") + (empty ? "_" : shown) + "]" + (input.IsFocused ? "*" : "") + (input.IsEnabled ? "" : " (off)"));
                    // A disabled box takes no focus, as on Android.
                    Action focus = () =>
                    {
                        if (input.IsEnabled)
                        {
                            input.Focus();
                        }
                    };
                    AddTarget(placeholder, focus);
                    AddTarget(empty ? "_" : input.Text, focus);
                    return;
                case Image image:
                    string name = (image.Source as FileImageSource)?.File ?? (image.Source as UriImageSource)?.Uri?.Segments.Last();
                    if (!string.IsNullOrEmpty(name))
                    {
                        lines.Add("(image " + name + ")");
                        AddTarget(name, tap);
                    }
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        lines.Add("(busy)");
                    }
                    return;
                case ListView list:
                    VisitList(list, lines);
                    return;
            }
            // Layouts, scroll views among them, give all their visible children in full, so
            // content past the edge of the screen shows here too, while on Android a person sees
            // only the part of a scroll view that fits and must scroll to reach the rest.
            VisitChildren(element, tap, lines);
        }

        /// <summary>
        /// Children one after another; the children of a horizontal stack, or of one grid row,
        /// stand on one line when each takes a line at most.
        /// </summary>
        void VisitChildren(Element element, Action tap, List<string> lines)
        {
            var children = ((IElementController)element).LogicalChildren.ToList();
            if (element is Grid)
            {
                children = children.OrderBy(c => Grid.GetRow((BindableObject)c)).ThenBy(c => Grid.GetColumn((BindableObject)c)).ToList();
            }
            var rendered = new List<(int Row, List<string> Lines)>();
            foreach (var child in children)
            {
                var childLines = new List<string>();
                Visit(child, tap, childLines);
                int row = element is Grid ? Grid.GetRow((BindableObject)child) : element is StackLayout stack && stack.Orientation == StackOrientation.Horizontal ? 0 : rendered.Count;
                rendered.Add((row, childLines.Where(l => !string.IsNullOrWhiteSpace(l)).ToList()));
            }
            foreach (var group in rendered.GroupBy(r => r.Row))
            {
                if (group.Count() > 1 && group.All(r => r.Lines.Count <= 1))
                {
                    lines.Add(string.Join("  ", group.SelectMany(r => r.Lines)));
                }
                else
                {
                    lines.AddRange(group.SelectMany(r => r.Lines));
                }
            }
        }

        void VisitList(ListView list, List<string> lines)
        {
            if (list.IsRefreshing)
            {
                lines.Add("(refreshing)");
            }
            // The list's header and footer stand above and below its rows.
            if (list.HeaderElement != null)
            {
                Visit(list.HeaderElement, null, lines);
            }
            // Every row is listed and can be tapped without scrolling, while a ListView on an
            // Android phone draws only the rows that fit on the screen, and a person must scroll
            // to reach the rest.
            var items = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count; g++)
                {
                    var group = ((ITemplatedItemsList<Cell>)items).GetGroup(g);
                    VisitCell(group.HeaderContent, null, lines, "# ");
                    for (int i = 0; i < group.Count; i++)
                    {
                        int groupIndex = g, index = i;
                        var cell = group[i];
                        VisitCell(cell, () => list.NotifyRowTapped(groupIndex, index, cell), lines, "- ");
                    }
                }
            }
            else
            {
                for (int i = 0; i < items.Count; i++)
                {
                    int index = i;
                    var cell = items[i];
                    VisitCell(cell, () => list.NotifyRowTapped(index, cell), lines, "- ");
                }
            }
            if (list.FooterElement != null)
            {
                Visit(list.FooterElement, null, lines);
            }
        }

        void VisitCell(Cell cell, Action tap, List<string> lines, string bullet)
        {
            var cellLines = new List<string>();
            switch (cell)
            {
                case ViewCell viewCell when viewCell.View != null:
                    Visit(viewCell.View, tap, cellLines);
                    break;
                case TextCell textCell:
                    cellLines.Add(textCell.Text);
                    cellLines.Add(textCell.Detail);
                    AddTarget(textCell.Text, tap);
                    break;
            }
            cellLines = cellLines.Where(l => !string.IsNullOrWhiteSpace(l)).ToList();
            for (int i = 0; i < cellLines.Count; i++)
            {
                lines.Add((i == 0 ? bullet : "  ") + cellLines[i]);
            }
        }

        static Action TapOf(View view)
        {
            var gesture = view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (gesture == null)
            {
                return null;
            }
            // A disabled view takes no taps, as on Android.
            return () =>
            {
                if (view.IsEnabled)
                {
                    gesture.SendTapped(view);
                }
            };
        }

        void AddTarget(string text, Action tap)
        {
            if (!string.IsNullOrWhiteSpace(text) && tap != null)
            {
                _targets.Add(new Target { Text = text.Trim(), Tap = tap });
            }
        }
    }
}
