// Stand-in for Xamarin.Forms pages, navigation and Application: the host shows the visible pages and calls their OnAppearing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Page));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public FileImageSource Icon { get; set; }

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        internal void SendAppearing()
        {
            OnAppearing();
        }

        internal void SendDisappearing()
        {
            OnDisappearing();
        }

        // This page and the pages it shows inside, outermost first.
        internal virtual IEnumerable<Page> Shown()
        {
            yield return this;
        }
    }

    public class ContentPage : Page
    {
        private View _content;

        public View Content
        {
            get { return _content; }
            set
            {
                _content = value;
                if (value != null)
                    value.Parent = this;
            }
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { yield return _content; }
        }
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
    }

    // The navigation of a NavigationPage, or the app's own (modal pages only) when there is none.
    internal class NavigationProxy : INavigation
    {
        private readonly NavigationPage _page;

        public NavigationProxy(NavigationPage page)
        {
            _page = page;
        }

        public Task PushAsync(Page page)
        {
            if (_page == null)
                throw new InvalidOperationException("PushAsync is not supported globally, please use a NavigationPage.");
            page.Parent = _page;
            _page.Stack.Add(page);
            Application.Current.ShownChanged();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            if (_page == null || _page.Stack.Count < 2)
                return Task.FromResult<Page>(null);
            return Task.FromResult(Pop(_page.Stack));
        }

        public Task PushModalAsync(Page page)
        {
            page.Parent = Application.Current;
            Application.Current.Modals.Add(page);
            Application.Current.ShownChanged();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            var modals = Application.Current.Modals;
            return Task.FromResult(modals.Count == 0 ? null : Pop(modals));
        }

        private static Page Pop(List<Page> stack)
        {
            var page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            Application.Current.ShownChanged();
            return page;
        }
    }

    public class NavigationPage : Page
    {
        internal readonly List<Page> Stack = new List<Page>();
        internal readonly NavigationProxy Proxy;

        public NavigationPage(Page root)
        {
            Proxy = new NavigationProxy(this);
            root.Parent = this;
            Stack.Add(root);
        }

        public Page CurrentPage
        {
            get { return Stack[Stack.Count - 1]; }
        }

        public Task<Page> PopAsync()
        {
            return Proxy.PopAsync();
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return Stack; }
        }

        internal override IEnumerable<Page> Shown()
        {
            return base.Shown().Concat(CurrentPage.Shown());
        }
    }

    public class TabbedPage : Page
    {
        private Page _currentPage;

        public IList<Page> Children { get; }

        public TabbedPage()
        {
            Children = new ElementCollection<Page>(this);
        }

        public Page CurrentPage
        {
            get { return _currentPage ?? Children.FirstOrDefault(); }
            set
            {
                _currentPage = value;
                Application.Current?.ShownChanged();
            }
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return Children; }
        }

        internal override IEnumerable<Page> Shown()
        {
            return CurrentPage == null ? base.Shown() : base.Shown().Concat(CurrentPage.Shown());
        }
    }

    public class MasterDetailPage : Page
    {
        private Page _master;
        private Page _detail;
        private bool _isPresented;

        public Page Master
        {
            get { return _master; }
            // No check on the page's Title is made here, whereas Xamarin.Forms throws
            // InvalidOperationException when the master page is set without a Title.
            set
            {
                _master = value;
                value.Parent = this;
            }
        }

        public Page Detail
        {
            get { return _detail; }
            set
            {
                _detail = value;
                value.Parent = this;
                Application.Current?.ShownChanged();
            }
        }

        public bool IsPresented
        {
            get { return _isPresented; }
            set
            {
                _isPresented = value;
                Application.Current?.ShownChanged();
            }
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return new Element[] { _master, _detail }; }
        }

        internal override IEnumerable<Page> Shown()
        {
            var pages = base.Shown();
            if (_isPresented && _master != null)
                pages = pages.Concat(_master.Shown());
            return _detail == null ? pages : pages.Concat(_detail.Shown());
        }
    }

    public class Application : Element
    {
        // What the host gives the app before it is created (the saved properties).
        internal static IDictionary<string, object> Given = new Dictionary<string, object>();

        private Page _mainPage;
        private List<Page> _shown = new List<Page>();
        private bool _refreshPosted;
        internal readonly List<Page> Modals = new List<Page>();
        internal readonly NavigationProxy Proxy = new NavigationProxy(null);

        public static Application Current { get; set; }

        /// <summary>
        /// The properties start as a copy of what the host was given, and nothing here writes them
        /// back, so changes last only as long as this Application object; Xamarin.Forms loads them
        /// from the app's storage and saves them again.
        /// </summary>
        public IDictionary<string, object> Properties { get; }

        public Application()
        {
            Current = this;
            Properties = new Dictionary<string, object>(Given);
        }

        public Page MainPage
        {
            get { return _mainPage; }
            set
            {
                _mainPage = value;
                value.Parent = this;
                ShownChanged();
            }
        }

        protected virtual void OnStart()
        {
        }

        internal void SendStart()
        {
            OnStart();
        }

        // The pages on screen: the top modal page, else the main page, with the pages each shows inside.
        internal List<Page> Shown
        {
            get
            {
                var top = Modals.Count > 0 ? Modals[Modals.Count - 1] : _mainPage;
                return top == null ? new List<Page>() : top.Shown().ToList();
            }
        }

        // On the host the screen is redrawn after the running handler ends: pages that left disappear, new ones appear.
        internal void ShownChanged()
        {
            if (!(SynchronizationContext.Current is FormsStandIn.UiThread))
                Refresh();
            else if (!_refreshPosted)
            {
                _refreshPosted = true;
                SynchronizationContext.Current.Post(o => Refresh(), null);
            }
        }

        private void Refresh()
        {
            _refreshPosted = false;
            var now = Shown;
            var old = _shown;
            _shown = now;
            foreach (var page in Enumerable.Reverse(old).Where(p => !now.Contains(p)))
                page.SendDisappearing();
            foreach (var page in now.Where(p => !old.Contains(p)))
                page.SendAppearing();
        }
    }
}
