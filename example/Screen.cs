// The start's screen and touch: what a renderer would draw, as text, and the user's taps and typing,
// delivered to the app's own views on the UI thread. The tests drive the app through the same calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Sensors;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace JaldaVex.Example
{
    /// <summary>
    /// Every read and change of views runs through AndroidHost.Run on the UI thread, which owns the
    /// Xamarin.Forms objects; most commands then sleep half a second so posted work can finish
    /// before the next Render.
    /// </summary>
    public static class Screen
    {
        // The page the user sees: the top popup, else the top modal page, else MainPage (its current tab).
        public static Page Current()
        {
            return PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Shown(Window());
        }

        // The window's page under the popups: the top modal page, else MainPage.
        static Page Window()
        {
            var main = Xamarin.Forms.Application.Current?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        // The tab bar under the pages, when no popup covers it.
        static TabbedPage Tabs()
        {
            // Null while any popup is open, so neither Render nor Tap reaches the tabs under it;
            // also null when the top modal page or MainPage is not a TabbedPage.
            return PopupNavigation.Instance.PopupStack.Count > 0 ? null : Window() as TabbedPage;
        }

        /// <summary>
        /// Unwraps containers recursively, so a TabbedPage whose current tab is a NavigationPage
        /// yields that navigation's current page rather than either container.
        /// </summary>
        static Page Shown(Page page)
        {
            if (page is TabbedPage tabs)
                return Shown(tabs.CurrentPage);
            if (page is NavigationPage navigation)
                return Shown(navigation.CurrentPage);
            return page;
        }

        public static string Render()
        {
            return AndroidHost.Run(() =>
            {
                var page = Current();
                var text = new StringBuilder();
                if (page == null)
                    return "(nessuna pagina)";
                text.AppendLine("=== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\"") + " ===");
                if (Tabs() is TabbedPage tabs)
                    text.AppendLine("  schede: " + string.Join(" | ", tabs.Children.Select(c => (c == tabs.CurrentPage ? "*" : "") + (c.Title ?? c.GetType().Name))));
                var names = Names(page);
                // Each view in display order; row is -1 outside a ListView, so only rows of a list
                // get the "[n] " prefix that Tap's "name n" form uses.
                foreach (var (element, row) in Visible(page, -1))
                {
                    var line = Describe(element, names);
                    // Describe gives null for layouts and unnamed plain views, which are left out
                    // while their children still appear; a leading "* " marks what Tap can act on.
                    if (line != null)
                        text.AppendLine((row < 0 ? "" : "    [" + row + "] ") + (Tappable(element) ? "* " : "  ") + line);
                }
                var alert = AndroidHost.PendingAlert;
                // Only the oldest pending alert is shown, with its buttons; the answer command
                // settles it.
                if (alert != null)
                    text.AppendLine("--- avviso: " + alert.Title + " / " + alert.Message + " [" + alert.Accept + "]" + (alert.Cancel == null ? "" : " [" + alert.Cancel + "]") + "  (answer yes|no)");
                return text.ToString().TrimEnd();
            });
        }

        // Carries out one typed command; answers null, or what went wrong.
        public static string Command(string line)
        {
            // Splitting into at most two parts keeps the spaces in the argument: "set Nome Mario
            // Rossi" gives verb "set" and rest "Nome Mario Rossi".
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var verb = words[0];
            var rest = words.Length > 1 ? words[1].Trim() : "";
            string error;
            try
            {
                switch (verb)
                {
                    // Each view action runs on the UI thread; Run rethrows what the action throws
                    // on this thread, so the catch below turns it into the answer.
                    case "tap": error = AndroidHost.Run(() => Tap(rest)); break;
                    case "set": error = AndroidHost.Run(() => Set(rest)); break;
                    case "swipe": error = AndroidHost.Run(() => Swipe(rest)); break;
                    case "back": error = AndroidHost.Run(Back); break;
                    case "answer":
                        // Answered outside Run because Answer posts its own work to the UI thread;
                        // with no alert it returns at once and skips the settle wait.
                        if (AndroidHost.PendingAlert == null)
                            return "nessun avviso da chiudere";
                        AndroidHost.Answer(rest == "yes" || rest == "si" || rest == "sì");
                        error = null;
                        break;
                    // wait and photo return straight away, so they skip the half-second settle
                    // wait at the end.
                    case "wait": AndroidHost.Wait(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture))); return null;
                    case "shake":
                        // The phone at rest, then jolted: the app measures a shake as the change between two readings.
                        AndroidHost.Run(() => CrossSensors.PostAccelerometerReading(0, 0, 9.81));
                        AndroidHost.Wait(TimeSpan.FromMilliseconds(200));
                        AndroidHost.Run(() => CrossSensors.PostAccelerometerReading(30, 30, 30));
                        error = null;
                        break;
                    case "drive": CrossGeolocator.Drive(Path.GetFullPath(rest)); error = null; break;
                    case "photo": CrossMedia.PhotoFile = Path.GetFullPath(rest); return null;
                    default: return "comando sconosciuto: " + verb + " (tap, set, swipe, back, answer, wait, shake, drive, photo, quit)";
                }
            }
            catch (Exception e)
            {
                // A bad number for wait, a bad date for set, or a synchronous exception from the
                // app's own code becomes the error line; no settle wait follows.
                return e.GetType().Name + ": " + e.Message;
            }
            AndroidHost.Wait(TimeSpan.FromMilliseconds(500));
            return error;
        }

        static string Tap(string target)
        {
            var words = target.Split(' ');
            // The "name n" form taps row n of a named list; when the last word is not a number or
            // the first is not a list, the whole text is the target.
            if (words.Length == 2 && int.TryParse(words[1], out var row) && Find(words[0]) is ListView list)
                return TapRow(list, row);
            var element = Find(target);
            var tab = Tabs()?.Children.FirstOrDefault(c => string.Equals(c.Title, target, StringComparison.OrdinalIgnoreCase));
            // A tab title wins only when no tappable element on the page has that name or text, so
            // a button labelled like a tab is pressed instead.
            if (tab != null && (element == null || !Tappable(element)))
            {
                Tabs().CurrentPage = tab;
                return null;
            }
            if (element == null)
                return "non c'è nessun elemento \"" + target + "\"";
            if (element is VisualElement visual && !visual.IsEnabled)
                return "\"" + target + "\" non è attivo";
            if (element is Button button)
            {
                ((IButtonController)button).SendClicked();
                return null;
            }
            if (element is Switch toggle)
            {
                toggle.IsToggled = !toggle.IsToggled;
                return null;
            }
            // Climbs from the element through its parents up to the page, so tapping a label
            // inside a tappable frame fires the frame's first TapGestureRecognizer.
            for (var e = element; e != null && !(e is Page); e = e.Parent)
            {
                var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    tap.SendTapped((View)e);
                    return null;
                }
            }
            return "\"" + target + "\" non si può toccare";
        }

        static string TapRow(ListView list, int row)
        {
            var cells = Cells(list);
            if (row < 0 || row >= cells.Count)
                return "la lista ha " + cells.Count + " righe";
            var view = (cells[row] as ViewCell)?.View;
            // A row is tapped on its first visible view with a TapGestureRecognizer; a row without
            // one, or a cell that is not a ViewCell, gets the ListView's own row tap.
            var tapped = view == null ? null : Visible(view, row).Select(x => x.Item1).OfType<View>()
                .FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            if (tapped != null)
                tapped.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(tapped);
            else
                list.NotifyRowTapped(row, cells[row]);
            return null;
        }

        static string Set(string rest)
        {
            var words = rest.Split(new[] { ' ' }, 2);
            var element = Find(words[0]);
            var value = words.Length > 1 ? words[1] : "";
            switch (element)
            {
                case null: return "non c'è nessun elemento \"" + words[0] + "\"";
                case InputView input:
                    // Focus is set and cleared around the change, so the page's Focused and
                    // Unfocused handlers run as with real typing.
                    Focus(input, true);
                    if (input is Entry entry)
                        entry.Text = value;
                    else if (input is Editor editor)
                        editor.Text = value;
                    Focus(input, false);
                    return null;
                case Picker picker:
                    // Items are chosen by index, as Render lists them; with 3 items the allowed
                    // range is 0 to 2, and an empty picker refuses every value.
                    if (!int.TryParse(value, out var index) || index < 0 || index >= picker.Items.Count)
                        return "scegli un numero da 0 a " + (picker.Items.Count - 1);
                    picker.SelectedIndex = index;
                    return null;
                case DatePicker date:
                    // Dates must be written as yyyy-MM-dd, the form Render shows; any other form
                    // throws FormatException, which Command reports.
                    date.Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    return null;
                case Slider slider:
                    slider.Value = double.Parse(value, CultureInfo.InvariantCulture);
                    return null;
                default: return "\"" + words[0] + "\" non si può scrivere";
            }
        }

        // A renderer reports focus by setting IsFocused, which raises Focused and Unfocused.
        static void Focus(VisualElement element, bool focused)
        {
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);
        }

        static string Swipe(string rest)
        {
            var words = rest.Split(' ');
            var element = Find(words[0]);
            if (element == null)
                return "non c'è nessun elemento \"" + words[0] + "\"";
            // Uses the nearest PanGestureRecognizer from the element up to the page, as Tap does
            // with taps.
            for (var e = element; e != null && !(e is Page); e = e.Parent)
            {
                var pan = (e as View)?.GestureRecognizers.OfType<PanGestureRecognizer>().FirstOrDefault();
                if (pan == null)
                    continue;
                var controller = (IPanGestureController)pan;
                // Only "left" gives -300; any other or no direction swipes right. The pan moves
                // only along X, so a SwipeListener reports left or right.
                double x = words.Length > 1 && words[1] == "left" ? -300 : 300;
                // A full gesture: started, one running update carrying the total offset, then
                // completed, all with gesture id 1.
                controller.SendPanStarted(e, 1);
                controller.SendPan(e, x, 0, 1);
                controller.SendPanCompleted(e, 1);
                return null;
            }
            return "\"" + words[0] + "\" non si può scorrere";
        }

        // Android's back button: a popup closes unless it keeps the button, a modal page pops itself.
        static string Back()
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                // SendBackButtonPressed answers true when the popup handles the button itself;
                // otherwise the popup is popped, without awaiting the animation.
                if (!popup.SendBackButtonPressed())
                    PopupNavigation.Instance.PopAsync();
                return null;
            }
            var main = Xamarin.Forms.Application.Current.MainPage;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            // When no modal page is open and MainPage does not handle the button, nothing changes
            // and the error says so; with a modal page no error is returned either way.
            if (!(modal ?? main).SendBackButtonPressed() && modal == null)
                return "l'app resta sulla pagina principale";
            return null;
        }

        static Element Find(string target)
        {
            var page = Current();
            var names = Names(page);
            var shown = Visible(page, -1).Select(x => x.Item1).ToList();
            // Three case-insensitive passes in display order: exact name, then exact trimmed text,
            // then text containing the target; so "Accedi" picks a button titled "Accedi" before a
            // label reading "Accedi con Facebook".
            return shown.FirstOrDefault(e => string.Equals(Name(e, names), target, StringComparison.OrdinalIgnoreCase))
                ?? shown.FirstOrDefault(e => string.Equals(Text(e)?.Trim(), target, StringComparison.OrdinalIgnoreCase))
                ?? shown.FirstOrDefault(e => Text(e)?.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        // The page's fields name its views, both for XAML (x:Name) and for pages built in code.
        static Dictionary<Element, string> Names(Page page)
        {
            var names = new Dictionary<Element, string>();
            // Walks from the page's own class up to, not including, Page; derived classes come
            // first, and ContainsKey keeps their name when a base class field holds the same view.
            for (var type = page.GetType(); type != null && type != typeof(Page); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(page) is Element element && !names.ContainsKey(element))
                        names[element] = field.Name;
            return names;
        }

        static string Name(Element element, Dictionary<Element, string> names)
        {
            return names.TryGetValue(element, out var name) ? name : element.StyleId;
        }

        // The views shown, in order, each with its list row (-1 outside a list).
        static IEnumerable<(Element, int)> Visible(Element element, int row)
        {
            // An invisible element hides its whole subtree.
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return (element, row);
            // A list's rows come from its templated cells, each child tagged with its row index,
            // and its logical children are not walked.
            if (element is ListView list)
            {
                var cells = Cells(list);
                for (int i = 0; i < cells.Count; i++)
                    if (cells[i] is ViewCell cell && cell.View != null)
                        foreach (var child in Visible(cell.View, i))
                            yield return child;
                yield break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                foreach (var inner in Visible(child, row))
                    yield return inner;
        }

        static List<Cell> Cells(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            return Enumerable.Range(0, items.Count).Select(i => items[i]).ToList();
        }

        static bool Tappable(Element element)
        {
            if (element is Button || element is Switch)
                return true;
            // A pan recognizer on the element or an ancestor also counts, so swipeable views get
            // the "*" mark too.
            for (var e = element; e != null && !(e is Page); e = e.Parent)
                if ((e as View)?.GestureRecognizers.Any(g => g is TapGestureRecognizer || g is PanGestureRecognizer) == true)
                    return true;
            return false;
        }

        static string Text(Element element)
        {
            switch (element)
            {
                case Label label: return label.Text ?? label.FormattedText?.ToString();
                case Button button: return button.Text;
                case Entry entry: return entry.Text;
                case Editor editor: return editor.Text;
                case Image image: return (image.Source as FileImageSource)?.File ?? (image.Source as UriImageSource)?.Uri?.ToString();
                default: return null;
            }
        }

        static string Describe(Element element, Dictionary<Element, string> names)
        {
            var name = Name(element, names);
            string text;
            switch (element)
            {
                case Label label:
                    text = Text(label);
                    break;
                case Button button:
                    text = "[pulsante] " + button.Text + (button.IsEnabled ? "" : " (non attivo)");
                    break;
                case Entry entry:
                    // An empty entry shows its placeholder in parentheses; a password entry shows
                    // one bullet per character, never its text.
                    text = "[campo] " + (string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : entry.IsPassword ? new string('•', entry.Text.Length) : entry.Text);
                    break;
                case Editor editor:
                    text = "[testo] " + editor.Text;
                    break;
                case Picker picker:
                    text = "[scelta] " + (picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "(" + picker.Title + ")") + "  " + string.Join(" ", picker.Items.Select((item, i) => i + ":" + item));
                    break;
                case DatePicker date:
                    text = "[data] " + date.Date.ToString("yyyy-MM-dd");
                    break;
                case Switch toggle:
                    text = "[interruttore] " + (toggle.IsToggled ? "sì" : "no");
                    break;
                case Slider slider:
                    text = "[cursore] " + slider.Value.ToString(CultureInfo.InvariantCulture);
                    break;
                case WebView web:
                    text = "[web] " + (web.Source as UrlWebViewSource)?.Url;
                    break;
                case ListView list:
                    text = "[lista] " + Cells(list).Count + " righe (tap " + name + " N)";
                    break;
                // An image with no source but a set background color is drawn as a colored box;
                // this case must stay before the next Image case, which would otherwise take named
                // boxes.
                case Image image when image.Source == null && !image.BackgroundColor.IsDefault:
                    text = "[riquadro] " + image.BackgroundColor.ToHex();
                    break;
                // Other images are listed only when tappable or named.
                case Image image when Tappable(image) || name != null:
                    text = "[immagine] " + Text(image);
                    break;
                // A named view with any gesture recognizer is listed by name alone, so it can be
                // tapped or swiped by that name.
                case View view when name != null && view.GestureRecognizers.Count > 0:
                    text = "";
                    break;
                default:
                    return null;
            }
            if (string.IsNullOrWhiteSpace(text) && name == null)
                return null;
            return (name == null ? "" : name + ": ") + text?.Replace("\n", " ").Trim();
        }
    }
}
