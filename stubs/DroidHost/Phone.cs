// The DroidHost: stand-in for the Android device and Xamarin.Forms' Android platform. It does the
// platform's part and no more: platform services, the main thread, the device services, page
// appearing and alerts. It shows the screen as text and lets a driver (the console or a test) tap,
// type and select as a user would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Garrefen.Mobile;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DroidHost
{
    public class Phone
    {
        static readonly TimeSpan _settleTimeout = TimeSpan.FromSeconds(60);

        readonly Queue<bool> _alertAnswers = new Queue<bool>();

        public MainLoop Loop { get; } = new MainLoop();
        public App App { get; private set; }
        public LocalNotificationsHelper Notifications { get; } = new LocalNotificationsHelper();
        public PlayerHelper Player { get; } = new PlayerHelper();
        public AppRating Rating { get; } = new AppRating();
        public List<string> Alerts { get; } = new List<string>();

        /// <summary>
        /// Starts the app as the platform does and waits until its start has settled. The device
        /// keeps its files in deviceFolder (a new folder is a new device); appVersion stands for
        /// the installed app's version (default: the app assembly's).
        /// </summary>
        public static Phone Start(string apiEndpoint, string deviceFolder, Version appVersion = null)
        {
            // The app's personal folder, as Environment resolves it here: $HOME/Documents.
            deviceFolder = System.IO.Path.GetFullPath(deviceFolder);
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(deviceFolder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", deviceFolder);

            var phone = new Phone();
            phone.Loop.Invoke(() => phone.Boot(apiEndpoint, appVersion ?? typeof(App).Assembly.GetName().Version));
            phone.Settle();
            return phone;
        }

        void Boot(string apiEndpoint, Version appVersion)
        {
            Device.PlatformServices = new PlatformServices(Loop);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
            DependencyService.RegisterSingleton<IAppInfo>(new AppInfo(appVersion));
            DependencyService.RegisterSingleton<IPlatformHelper>(new PlatformHelper());
            DependencyService.RegisterSingleton<ILocalNotificationsHelper>(Notifications);
            DependencyService.RegisterSingleton<IAppRating>(Rating);
            DependencyService.RegisterSingleton<IEnvironmentHelper>(new EnvironmentHelper());
            DependencyService.RegisterSingleton<IPlayerHelper>(Player);
            DependencyService.RegisterSingleton<IPowerManagerHelper>(new PowerManagerHelper());
            // The Droid dependencies register themselves with [assembly: Dependency].
            Assembly.Load("Garrefen.Mobile.Droid.Dependencies");

            Settings.BaseApiEndpoint = apiEndpoint;
            Settings.BaseSocialAuthApiEndpoint = apiEndpoint;

            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                var answer = _alertAnswers.Count > 0 ? _alertAnswers.Dequeue() : false;
                var text = $"[alert] {alert.Title}: {alert.Message} [{alert.Accept}] [{alert.Cancel}] -> {(answer ? alert.Accept : alert.Cancel)}";
                Alerts.Add(text);
                Console.WriteLine(text);
                alert.SetResult(answer);
            });

            App = new App();
            App.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(App.MainPage);
            };
            Show(App.MainPage);
            App.SendStart();
        }

        /// <summary>
        /// What the platform does when a page comes on screen: it is attached, then appears.
        /// </summary>
        void Show(Page page)
        {
            if (page == null)
                return;
            if (page is NavigationPage navigationPage && !navigationPage.IsPlatformEnabled)
            {
                navigationPage.Pushed += (s, e) => { Hide(Previous(navigationPage)); Show(e.Page); };
                navigationPage.Popped += (s, e) => { Hide(e.Page); Show(navigationPage.CurrentPage); };
                navigationPage.PoppedToRoot += (s, e) =>
                {
                    foreach (var popped in ((PoppedToRootEventArgs)e).PoppedPages)
                        Hide(popped);
                    Show(navigationPage.CurrentPage);
                };
            }
            page.IsPlatformEnabled = true;
            if (page is NavigationPage stack)
                stack.CurrentPage.IsPlatformEnabled = true;
            page.SendAppearing();
        }

        static void Hide(Page page) => page?.SendDisappearing();

        static Page Previous(NavigationPage navigationPage)
        {
            var stack = navigationPage.Navigation.NavigationStack;
            return stack.Count > 1 ? stack[stack.Count - 2] : null;
        }

        public void Settle()
        {
            if (!Loop.WaitSettled(_settleTimeout))
                Console.WriteLine("[host] the app did not settle");
        }

        /// <summary>
        /// Runs an action of the driver on the main thread, then waits for the app to settle.
        /// </summary>
        public void Do(Action<Page> action)
        {
            Loop.Invoke(() => action(CurrentPage));
            Settle();
        }

        public Page CurrentPage
        {
            get
            {
                var page = App.MainPage;
                if (page?.Navigation.ModalStack.Count > 0)
                    page = page.Navigation.ModalStack.Last();
                return page is NavigationPage navigationPage ? navigationPage.CurrentPage : page;
            }
        }

        /// <summary>
        /// The next alert is answered with its accept button instead of cancel.
        /// </summary>
        public void AnswerNextAlert(bool accept) => _alertAnswers.Enqueue(accept);

        public void Tap(string text) => Do(page =>
        {
            var toolbarItem = page.ToolbarItems.FirstOrDefault(t => t.Text == text);
            if (toolbarItem != null)
                ((IMenuItemController)toolbarItem).Activate();
            else
                Find<Button>(page, b => b.Text == text, text).SendClicked();
        });

        public void Type(string placeholder, string text) => Do(page => Find<Entry>(page, e => e.Placeholder == placeholder, placeholder).Text = text);

        public void Toggle(int number, bool on) => Do(page => Views(page).OfType<Switch>().ElementAt(number - 1).IsToggled = on);

        /// <summary>
        /// Selects the first list row whose shown text contains rowText.
        /// </summary>
        public void Select(string rowText) => Do(page =>
        {
            foreach (var listView in Views(page).OfType<ListView>())
            {
                var item = Items(listView).FirstOrDefault(i => RowText(listView, i).Contains(rowText));
                if (item != null)
                {
                    listView.SelectedItem = item;
                    return;
                }
            }
            throw new InvalidOperationException($"No row '{rowText}' on {page.Title}.");
        });

        public void Back() => Do(page => App.MainPage.SendBackButtonPressed());

        public void TapNotification(int id) => Do(page => MessagingCenter.Send<object, int>(App, LocalNotificationConstants.LocalNotificationKey, id));

        public void Sleep() => Do(page => App.SendSleep());

        public void Resume() => Do(page => App.SendResume());

        static T Find<T>(Page page, Func<T, bool> match, string name) where T : View =>
            Views(page).OfType<T>().FirstOrDefault(match) ?? throw new InvalidOperationException($"No {typeof(T).Name} '{name}' on {page.Title}.");

        /// <summary>
        /// The visible views of a page, in screen order.
        /// </summary>
        static IEnumerable<View> Views(Element element)
        {
            foreach (var child in element.LogicalChildren.OfType<Element>())
            {
                if (child is VisualElement visual && !visual.IsVisible)
                    continue;
                if (child is View view)
                    yield return view;
                if (child is ListView)
                    continue;
                foreach (var descendant in Views(child))
                    yield return descendant;
            }
        }

        static IEnumerable<object> Items(ListView listView) => (listView.ItemsSource ?? new object[0]).Cast<object>();

        /// <summary>
        /// A row is built from the list's ItemTemplate with the item as its BindingContext.
        /// </summary>
        static string RowText(ListView listView, object item)
        {
            var template = listView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, listView) : listView.ItemTemplate;
            var content = template?.CreateContent() ?? new TextCell { Text = item?.ToString() };
            if (content is BindableObject bindable)
                bindable.BindingContext = item;
            switch (content)
            {
                case TextCell textCell:
                    return string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrWhiteSpace(t)));
                case ViewCell viewCell:
                    return string.Join(" | ", new[] { viewCell.View }.Concat(Views(viewCell.View)).Select(Text).Where(t => !string.IsNullOrWhiteSpace(t)));
                default:
                    return item?.ToString();
            }
        }

        static string Text(View view)
        {
            switch (view)
            {
                case Label label:
                    return label.Text ?? label.FormattedText?.ToString();
                case Entry entry:
                    return $"[{entry.Placeholder}: {(entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "***" : entry.Text)}]";
                case Button button:
                    return $"[{button.Text}]";
                case Switch toggle:
                    return $"[switch {(toggle.IsToggled ? "on" : "off")}]";
                case WebView webView when webView.Source is HtmlWebViewSource html:
                    return Regex.Replace(Regex.Replace(html.Html ?? "", "<(head|script|style)[^>]*>.*?</\\1>|<[^>]+>", " ", RegexOptions.Singleline), "\\s+", " ").Trim();
                default:
                    return null;
            }
        }

        /// <summary>
        /// The current page as text: its title, toolbar, then labels, entries, buttons, switches
        /// and list rows.
        /// </summary>
        public string Screen() => Loop.Invoke(() =>
        {
            var page = CurrentPage;
            var screen = new StringBuilder($"== {page?.Title} ({page?.GetType().Name}) ==\n");
            if (page == null)
                return screen.ToString();
            if (page.ToolbarItems.Count > 0)
                screen.AppendLine("toolbar: " + string.Join(" | ", page.ToolbarItems.Select(t => t.Text)));
            foreach (var view in Views(page))
            {
                if (view is ListView listView)
                {
                    foreach (var item in Items(listView))
                        screen.AppendLine("  - " + RowText(listView, item));
                    continue;
                }
                var text = Text(view);
                if (!string.IsNullOrWhiteSpace(text))
                    screen.AppendLine(text);
            }
            return screen.ToString();
        });
    }
}
