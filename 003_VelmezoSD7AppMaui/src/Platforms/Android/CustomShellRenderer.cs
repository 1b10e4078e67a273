/*
 * Customizes the Android Shell chrome. The renderer's factory overrides swap in its own tab layout
 * tracker, section renderer and toolbar tracker, passing itself as the shell context. The section
 * renderer blocks swipe input on the tab view pager. The tab tracker sets a fixed tab strip height
 * and aligns tabs to the start. The toolbar tracker sizes the toolbar to one seventh of the
 * display height and clears its content insets. Each tracker calls the base SetAppearance first
 * and then overwrites layout values, so its sizes take precedence over those set by the shell
 * appearance.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using Microsoft.Maui.Controls.Platform.Compatibility;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Tabs;
using static Microsoft.Maui.Controls.Platform.Compatibility.ShellTabLayoutAppearanceTracker;
using static AndroidX.ConstraintLayout.Widget.Constraints;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using View = Android.Views.View;

namespace Velmezo.SD7.App.Maui.Platforms.Android
{
    public class CustomShellRenderer : ShellRenderer
    {
        public CustomShellRenderer(Context context) : base(context)
        {
        }

        protected override IShellTabLayoutAppearanceTracker CreateTabLayoutAppearanceTracker(Microsoft.Maui.Controls.ShellSection shellSection)
        {
            // The section argument is ignored, so every section gets a tracker built the same way.
            return new MyTabLayoutAppearanceTracker(this);

        }

        protected override IShellSectionRenderer CreateShellSectionRenderer(Microsoft.Maui.Controls.ShellSection shellSection)
        {
            return new CustomShellSectionRenderer(this);
        }

        protected override IShellToolbarAppearanceTracker CreateToolbarAppearanceTracker()
        {
            return new CustomShellToolbarAppearanceTracker(this);
        }

    }
    public class CustomShellSectionRenderer : ShellSectionRenderer
    {
        public CustomShellSectionRenderer(IShellContext shellContext)
        : base(shellContext)
        {
        }
        public override View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, global::Android.OS.Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            // Runs after the base has built the view, so the pager exists when input is turned
            // off.
            SetViewPager2UserInputEnabled(false);
            return view;
        }
        protected override void SetViewPager2UserInputEnabled(bool value)
        {
            // The incoming value is ignored and false is always passed, so no caller can re-enable
            // swiping between tabs.
            base.SetViewPager2UserInputEnabled(false);
        }
    }
    public class MyTabLayoutAppearanceTracker : ShellTabLayoutAppearanceTracker
    {
        IShellContext _shellContext1;

        public MyTabLayoutAppearanceTracker(IShellContext shellContext) : base(shellContext)
        {
            _shellContext1 = shellContext;
        }

        public override void SetAppearance(TabLayout tabLayout, Microsoft.Maui.Controls.ShellAppearance appearance)
        {
            base.SetAppearance(tabLayout, appearance);
            var tablayoutParam = tabLayout.LayoutParameters;
            // If the tab layout has no layout params yet, nothing below runs, including the
            // gravity change.
            if (tablayoutParam == null)
                return;
            // The height is in raw pixels, so the strip's physical size varies with screen
            // density.
            tablayoutParam.Height = 100;
            ((global::Android.Views.View)tabLayout).LayoutParameters = tablayoutParam;
            tabLayout.TabGravity = TabLayout.GravityStart;
        }
    }
    public class CustomShellToolbarAppearanceTracker : ShellToolbarAppearanceTracker
    {
        IShellContext _shellContext;
        public override void SetAppearance(Toolbar toolbar, IShellToolbarTracker toolbarTracker, Microsoft.Maui.Controls.ShellAppearance appearance)
        {
            base.SetAppearance(toolbar, toolbarTracker, appearance);
            int divider = 7;

            // If the context has no display, the base appearance is kept and no sizing happens.
            if (_shellContext.AndroidContext.Display == null)
               return;
            int displayMetricsHeight = _shellContext.AndroidContext.Display.Height;
            var layoutParam = ((View)toolbar).LayoutParameters;

            if (layoutParam == null)
                return;

            // Integer division truncates: a 2400 px display gives 2400 / 7 = 342 px.
            layoutParam.Height = displayMetricsHeight / divider;
            ((global::Android.Views.View)toolbar).LayoutParameters = layoutParam;
            ((View)toolbar).SetMinimumHeight(displayMetricsHeight / divider);
            // The inset calls below zero every start and end inset, so the title and icons sit
            // flush with the toolbar edges.
            toolbar.ContentInsetStartWithNavigation = 0;
            toolbar.ContentInsetEndWithActions = 0;
            toolbar.SetContentInsetsAbsolute(0, 0);
            toolbar.SetContentInsetsRelative(0, 0);

        }
    }
}
