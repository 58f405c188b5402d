// Part of the MAUI platform stand-in: lays out the top page, prints it as text and relays input
// to its elements, as a platform's renderer and input would.
using System.Collections;
using System.Globalization;
using System.Text;

namespace MauiHost;

public sealed class Screen(Window window)
{
    private readonly Dictionary<CollectionView, Dictionary<object, View>> _realized = new();
    private List<VisualElement> _numbered = new();
    private Page? _shownPage;

    public Window Window => window;

    public Page TopPage
    {
        get
        {
            var root = window.Page is Shell shell
                ? shell.CurrentPage ?? ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent()
                : window.Page!;
            return root.Navigation.ModalStack.LastOrDefault() ?? root;
        }
    }

    /// <summary>Lays the top page out at the window's size, and sends Appearing when it is new.</summary>
    public void Refresh()
    {
        var page = TopPage;
        if (page != _shownPage)
        {
            _shownPage = page;
            _numbered = new();
            page.SendAppearing();
        }

        ((IView)page).Measure(window.Width, window.Height);
        ((IView)page).Arrange(new Rect(0, 0, window.Width, window.Height));
        LayOut(page);
    }

    /// <summary>
    /// What a platform's layout pass does below the page: each visible layout measures and arranges
    /// its children in the frame it was given. Views have no native size here.
    /// </summary>
    private static void LayOut(Element element)
    {
        if (element is VisualElement { IsVisible: false })
        {
            return;
        }

        if (element is ICrossPlatformLayout layout and VisualElement { Width: > 0, Height: > 0 } visual)
        {
            layout.CrossPlatformMeasure(visual.Width, visual.Height);
            layout.CrossPlatformArrange(new Rect(0, 0, visual.Width, visual.Height));
        }

        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
        {
            LayOut(child);
        }
    }

    public void Run(string line)
    {
        Refresh();
        var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        var argument = parts.Length > 2 ? parts[2] : "";
        // click and leave take the whole rest of the line, so a button's text may have spaces.
        var target = line[parts[0].Length..].Trim();
        switch (parts[0])
        {
            case "show":
                Console.Write(Show());
                break;
            case "size" when parts.Length > 2:
                window.Width = Math.Max(Number(parts[1]), window.MinimumWidth);
                window.Height = Math.Max(Number(parts[2]), window.MinimumHeight);
                ((IWindow)window).FrameChanged(new Rect(0, 0, window.Width, window.Height));
                Console.WriteLine($"window {window.Width}x{window.Height}");
                break;
            // Setting Text in one step raises TextChanged once for the whole string, where typing
            // on a real platform raises it once per keystroke.
            case "type" when parts.Length > 1 && Find(parts[1]) is InputView input:
                ((IView)input).IsFocused = true;
                input.Text = argument;
                break;
            case "click" when parts.Length > 1:
                Click(Find(target));
                break;
            case "pick" when parts.Length > 2:
                Pick(Find(parts[1]), (int)Number(argument));
                break;
            case "slide" when parts.Length > 2 && Find(parts[1]) is Slider slider:
                slider.Value = Number(argument);
                break;
            case "leave" when parts.Length > 1 && Find(target) is VisualElement element:
                ((IView)element).IsFocused = false;
                break;
            default:
                Console.WriteLine("? " + line);
                return;
        }

        Refresh();
    }

    private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

    private static void Click(VisualElement? element)
    {
        switch (element)
        {
            case Button button:
                ((IButton)button).Clicked();
                break;
            // Clicking an Entry raises Completed in this stub; on a real platform Completed comes
            // when the user presses return, and a click only gives the entry focus.
            case Entry entry:
                ((IEntry)entry).Completed();
                break;
            default:
                Console.WriteLine("! nothing to click");
                break;
        }
    }

    private static void Pick(VisualElement? element, int index)
    {
        switch (element)
        {
            case Picker picker:
                picker.SelectedIndex = index;
                break;
            case CollectionView view when view.ItemsSource is IEnumerable items:
                view.SelectedItem = items.Cast<object>().ElementAtOrDefault(index);
                break;
            default:
                Console.WriteLine("! nothing to pick");
                break;
        }
    }

    /// <summary>A number from the last screen shown, an x:Name, or a button's text.</summary>
    private VisualElement? Find(string key)
    {
        if (int.TryParse(key, out var number))
        {
            if (_numbered.Count == 0)
            {
                Show();
            }

            return number >= 1 && number <= _numbered.Count ? _numbered[number - 1] : null;
        }

        if (TopPage.FindByName(key) is VisualElement named)
        {
            return named;
        }

        // A button's text is looked up on the screen as it is now; the numbers last shown stay.
        var shown = _numbered;
        Show();
        var button = _numbered.OfType<Button>().FirstOrDefault(b => string.Equals(b.Text, key, StringComparison.OrdinalIgnoreCase));
        if (shown.Count > 0)
        {
            _numbered = shown;
        }

        return button;
    }

    public string Show()
    {
        _numbered = new();
        var text = new StringBuilder();
        text.AppendLine($"== {window.Title} ({window.Width}x{window.Height}) ==");
        Write(TopPage, 0, text);
        return text.ToString();
    }

    private static string NameOf(Element element) => element.StyleId is { Length: > 0 } id ? id + " " : "";

    private string Number(VisualElement element)
    {
        _numbered.Add(element);
        return $"[{_numbered.Count}] ";
    }

    private void Write(Element element, int depth, StringBuilder text)
    {
        if (element is VisualElement { IsVisible: false })
        {
            return;
        }

        var pad = new string(' ', depth * 2);
        switch (element)
        {
            case Label label:
                if (!string.IsNullOrEmpty(label.Text))
                {
                    text.AppendLine(pad + label.Text.Replace("\n", "\n" + pad + "  "));
                }
                return;
            case Entry or Editor:
                var input = (InputView)element;
                text.AppendLine($"{pad}{Number(input)}entry {NameOf(input)}\"{input.Text}\" ({input.Placeholder})");
                return;
            case Button button:
                text.AppendLine($"{pad}{Number(button)}<{button.Text}>");
                return;
            case Picker picker:
                var items = string.Join(" | ", picker.Items);
                var selected = picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "-";
                text.AppendLine($"{pad}{Number(picker)}picker {picker.Title}: {items} -> {selected}");
                return;
            case Slider slider:
                text.AppendLine($"{pad}{Number(slider)}slider {slider.Value:0.##} ({slider.Minimum:0.##}-{slider.Maximum:0.##})");
                return;
            case Image image:
                text.AppendLine($"{pad}image {(image.Source as UriImageSource)?.Uri?.ToString() ?? image.Source?.ToString()}");
                return;
            case ProgressBar bar:
                text.AppendLine($"{pad}progress {bar.Progress:0.00}");
                return;
            case CollectionView view:
                WriteItems(view, depth, text);
                return;
            case BoxView:
                return;
        }

        var children = ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>()
            .Where(child => child is not (VisualElement { IsVisible: false } or BoxView))
            .ToList();
        foreach (var child in children)
        {
            Write(child, children.Count > 1 && element is not Page ? depth + 1 : depth, text);
        }
    }

    /// <summary>Realizes each item from the ItemTemplate, as a platform's list would.</summary>
    private void WriteItems(CollectionView view, int depth, StringBuilder text)
    {
        var pad = new string(' ', depth * 2);
        var items = (view.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new();
        var selectable = view.SelectionMode != SelectionMode.None ? Number(view) : "";
        var header = text.Length;
        if (!_realized.TryGetValue(view, out var cache))
        {
            _realized[view] = cache = new(ReferenceEqualityComparer.Instance);
        }

        foreach (var stale in cache.Keys.Except(items, ReferenceEqualityComparer.Instance).ToList())
        {
            view.RemoveLogicalChild(cache[stale]);
            cache.Remove(stale);
        }

        for (var i = 0; i < items.Count; i++)
        {
            if (!cache.TryGetValue(items[i], out var itemView))
            {
                var template = view.ItemTemplate is DataTemplateSelector selector
                    ? selector.SelectTemplate(items[i], view)
                    : view.ItemTemplate;
                itemView = template?.CreateContent() as View ?? new Label { Text = items[i]?.ToString() };
                itemView.BindingContext = items[i];
                view.AddLogicalChild(itemView);
                cache[items[i]] = itemView;
            }

            text.AppendLine($"{pad}  {i}.");
            Write(itemView, depth + 2, text);
        }

        var tile = cache.Values.FirstOrDefault(item => item.WidthRequest > 0) is { } sized ? $", tiles {sized.WidthRequest}x{sized.HeightRequest}" : "";
        var layout = view.ItemsLayout is GridItemsLayout grid ? $", grid span {grid.Span}{tile}" : "";
        text.Insert(header, $"{pad}{selectable}list {NameOf(view)}({items.Count} items{layout})" + Environment.NewLine);
    }
}
