// Stand-in for the phone's display and touch: draws the visual tree as text and finds what a tap hits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Phone
{
    public static class Display
    {
        /// <summary>The page the user sees, under any popups: a pushed or modal page, else the shell's page.</summary>
        public static Page CurrentPage()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
                return null;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
                return Visible(modal);
            return Visible(main is Shell shell ? shell.CurrentPage ?? main : main);
        }

        private static Page Visible(Page page)
        {
            while (true)
            {
                if (page is NavigationPage navigationPage && navigationPage.CurrentPage != null)
                    page = navigationPage.CurrentPage;
                else if (page is FlyoutPage flyoutPage && flyoutPage.Detail != null)
                    page = flyoutPage.Detail;
                else
                    return page;
            }
        }

        /// <summary>Draws the current page, then each popup on top of it.</summary>
        public static string Render(IEnumerable<Page> popups)
        {
            var text = new StringBuilder();
            var page = CurrentPage();
            foreach (var layer in new[] { page }.Where(current => current != null).Concat(popups))
            {
                page = layer;
                text.AppendLine(layer == CurrentPage() ? $"== {page.Title} ==" : $"== popup {page.GetType().Name} ==");
                var toolbar = ToolbarItems(page).Select(item => $"[{item.Text}]" + (item.IsEnabled ? "" : " (disabled)")).ToList();
                if (toolbar.Count > 0)
                    text.AppendLine("toolbar: " + String.Join(" ", toolbar));
                if (page is TabbedPage tabbed)
                {
                    text.AppendLine("tabs: " + String.Join(" ", tabbed.Children.Select(tab => tab == tabbed.CurrentPage ? $"<{tab.Title}>" : $"[{tab.Title}]")));
                    if (tabbed.CurrentPage != null)
                        Draw(tabbed.CurrentPage, text, 1);
                }
                else
                {
                    Draw(page, text, 1);
                }
            }
            return text.ToString();
        }

        public static IEnumerable<ToolbarItem> ToolbarItems(Page page)
        {
            var items = page.ToolbarItems.AsEnumerable();
            if (page.Parent is TabbedPage tabbed)
                items = tabbed.ToolbarItems.Concat(items);
            if (page is TabbedPage self && self.CurrentPage != null)
                items = items.Concat(self.CurrentPage.ToolbarItems);
            return items.Where(item => item.IsEnabled || item.Command == null || item.Command.CanExecute(item.CommandParameter));
        }

        private static void Draw(Element element, StringBuilder text, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var line = Describe(element);
            if (line != null)
                text.Append(' ', depth * 2).AppendLine(line);
            if (element is ListView || element is ItemsView)
            {
                // Every item of a list is drawn here, unlike a real screen, which shows only the
                // items that fit and needs a scroll for the rest.
                foreach (var (index, item) in Items(element).Select((item, index) => (index, item)))
                    text.Append(' ', depth * 2).AppendLine($"- {index + 1}: {ItemText(item)}");
                return;
            }
            foreach (var child in Children(element))
                Draw(child, text, depth + (line == null ? 0 : 1));
        }

        private static string Describe(Element element)
        {
            switch (element)
            {
                case Button button:
                    return $"[{button.Text}]" + (button.IsEnabled ? "" : " (disabled)");
                case ImageButton imageButton:
                    return $"[image {SourceName(imageButton.Source)}]" + (imageButton.IsEnabled ? "" : " (disabled)");
                case Label label:
                    var labelText = label.FormattedText?.ToString() ?? label.Text;
                    if (String.IsNullOrWhiteSpace(labelText))
                        return null;
                    return (Tappable(label) ? "[" + labelText + "]" : labelText).Replace("\n", " / ");
                case Entry entry:
                    return $"entry '{entry.Placeholder}': {entry.Text}" + (entry.IsEnabled ? "" : " (disabled)");
                case Editor editor:
                    return $"editor '{editor.Placeholder}': {editor.Text}";
                case Switch toggle:
                    return "switch: " + (toggle.IsToggled ? "on" : "off");
                case CheckBox checkBox:
                    return "checkbox: " + (checkBox.IsChecked ? "on" : "off");
                case Image image when Tappable(image):
                    return $"[image {SourceName(image.Source)}]";
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? "(busy)" : null;
                case ProgressBar progress:
                    return $"progress {progress.Progress * 100:0}%";
                case WebView web:
                    var html = (web.Source as HtmlWebViewSource)?.Html ?? (web.Source as UrlWebViewSource)?.Url ?? "";
                    var title = Regex.Match(html, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    return $"web: {html.Length} chars" + (title.Success ? $", title '{title.Groups[1].Value.Trim()}'" : "");
                case ListView _:
                case ItemsView _:
                    return "list:";
                case Xamarin.Forms.Shapes.Path path when path.Fill is SolidColorBrush brush:
                    return $"(icon {brush.Color.ToHex()})";
                default:
                    return null;
            }
        }

        private static string SourceName(ImageSource source)
        {
            return source is FileImageSource file ? file.File : source?.ToString() ?? "";
        }

        private static bool Tappable(View view)
        {
            return view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        }

        /// <summary>The visible children, leaving out those in a grid row or column of size zero.</summary>
        public static IEnumerable<Element> Children(Element element)
        {
            var children = ((IElementController)element).LogicalChildren.ToList();
            if (element is ContentPage page && page.Content != null && !children.Contains(page.Content))
                children.Add(page.Content);
            // A child in a grid row or column of absolute size zero is left out of the tree here.
            // On a real screen it is still laid out, but with no room, so it is not seen there
            // either.
            if (element is Grid grid)
                children = children.Where(child => !(child is BindableObject bindable) || (
                    Size(grid.RowDefinitions.Select(row => row.Height), Grid.GetRow(bindable)) &&
                    Size(grid.ColumnDefinitions.Select(column => column.Width), Grid.GetColumn(bindable)))).ToList();
            return children;
        }

        private static bool Size(IEnumerable<GridLength> lengths, int index)
        {
            var list = lengths.ToList();
            return index >= list.Count || !(list[index].IsAbsolute && list[index].Value == 0);
        }

        /// <summary>The items of a list, each as the view its template makes for it.</summary>
        public static IEnumerable<Element> Items(Element list)
        {
            if (list is ListView listView)
                return ((ITemplatedItemsView<Cell>)listView).TemplatedItems.Cast<Cell>().Select(cell => (Element)cell);
            if (list is ItemsView itemsView && itemsView.ItemsSource != null)
                return itemsView.ItemsSource.Cast<object>().Select(item => Realize(itemsView, item)).Where(view => view != null);
            return Enumerable.Empty<Element>();
        }

        private static Element Realize(ItemsView itemsView, object item)
        {
            // Each call makes a fresh view from the template for every item, unlike a real
            // CollectionView, which makes views only for the items on screen and keeps them while
            // they are shown. So anything set on a view here is gone by the next Render or Walk.
            var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
            if (template == null)
                return new Label { Text = item?.ToString() };
            var content = template.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view == null)
                return null;
            view.Parent = itemsView;
            view.BindingContext = item;
            return view;
        }

        public static string ItemText(Element item)
        {
            switch (item)
            {
                case TextCell textCell:
                    return String.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(text => !String.IsNullOrEmpty(text)));
                case ViewCell viewCell:
                    return ItemText(viewCell.View);
                default:
                    var lines = new StringBuilder();
                    Draw(item, lines, 0);
                    return String.Join(" | ", lines.ToString().Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0));
            }
        }

        /// <summary>Every visible element on a page, depth first, list items included.</summary>
        public static IEnumerable<Element> Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            var children = element is TabbedPage tabbed ? new Element[] { tabbed.CurrentPage } : Children(element);
            foreach (var child in children.Where(child => child != null))
                foreach (var descendant in Walk(child))
                    yield return descendant;
        }

        /// <summary>What a tap on a visible text or image hits: the element itself, or the nearest parent with a tap gesture.</summary>
        public static bool Tap(Element page, string text)
        {
            // A real touch lands at a point on the screen, but this picks by text, in a fixed
            // order: an enabled toolbar item, then a tab title, then the first matching button,
            // image button, label or image depth first. Of two controls with the same text, only
            // the first can be reached. Gestures are raised by calling the recognizer's SendTapped
            // through reflection, not by a touch position.
            var toolbarItem = page is Page shown ? ToolbarItems(shown).FirstOrDefault(item => Same(item.Text, text) && item.IsEnabled) : null;
            if (toolbarItem != null)
            {
                ((IMenuItemController)toolbarItem).Activate();
                return true;
            }
            if (page is TabbedPage tabbed)
            {
                var tab = tabbed.Children.FirstOrDefault(child => Same(child.Title, text));
                if (tab != null)
                {
                    tabbed.CurrentPage = tab;
                    return true;
                }
            }
            foreach (var element in Walk(page))
            {
                switch (element)
                {
                    case Button button when Same(button.Text, text) && button.IsEnabled:
                        ((IButtonController)button).SendClicked();
                        return true;
                    case ImageButton imageButton when Same(SourceName(imageButton.Source), text) && imageButton.IsEnabled:
                        ((IButtonController)imageButton).SendClicked();
                        return true;
                    case Label label when Same(label.FormattedText?.ToString() ?? label.Text, text):
                        return SendTapped(label);
                    case Image image when Same(SourceName(image.Source), text):
                        return SendTapped(image);
                }
            }
            return false;
        }

        private static bool SendTapped(Element element)
        {
            for (var current = element; current != null; current = current.Parent)
            {
                if (!(current is View view))
                    continue;
                var gesture = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (gesture == null)
                    continue;
                var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                send.Invoke(gesture, new object[] { view });
                return true;
            }
            return false;
        }

        public static bool Same(string shown, string wanted)
        {
            return shown != null && (String.Equals(shown.Trim(), wanted.Trim(), StringComparison.OrdinalIgnoreCase) ||
                Path(shown).Equals(wanted.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        private static string Path(string source)
        {
            return System.IO.Path.GetFileNameWithoutExtension(source.Trim());
        }
    }
}
