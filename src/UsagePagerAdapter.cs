/*
 * Pager adapter with one or two pages: a phone-select page when the user has more than one
 * wireless usage entry, and the usage page. usagepagenumber records the usage page's position (1
 * with the select page, 0 without), and GetItem returns the usage fragment there and the select
 * fragment anywhere else. Both fragments are created lazily and then reused. SetWirelessUsage
 * hands a chosen usage to the usage fragment and can jump to its page; KeyBack steps from the
 * usage page back to the select page.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Support.V4.App;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using Android.Support.V4.View;
using Java.Lang;

namespace DorroTec
{
    public class UsagePagerAdapter : FragmentPagerAdapter, IUsagePagerAdapter
    {
        Activity activity;
        PhoneSelectFragment phoneselectfragment;
        UsageFragment usagefragment;
        bool showselect;
        int usagepagenumber;

        public ViewPager viewpager { get; set; }

        public UsagePagerAdapter(Activity activity, FragmentManager fm, ViewPager pager, User user)
            : base(fm)
        {
            this.activity = activity;
            this.viewpager = pager;

            // Decided once at construction; later changes to the list do not change the page
            // count.
            showselect = user.WirelessUsages.Count > 1;
            usagepagenumber = showselect ? 1 : 0;
        }

        private UsageFragment UsageFragment
        {
            get
            {
                if (usagefragment == null)
                {
                    Java.Lang.Class fragmentclass = Java.Lang.Class.FromType(typeof(UsageFragment));
                    usagefragment = (UsageFragment)Android.Support.V4.App.Fragment.Instantiate(activity, fragmentclass.Name, null);
                    NotifyDataSetChanged();
                }
                return usagefragment;
            }
        }

        public override Android.Support.V4.App.Fragment GetItem(int pos)
        {
            if (pos == usagepagenumber)
            {
                return UsageFragment;
            }

            // Any position other than the usage page is the select page; with one page only
            // position 0 exists and it is the usage page, so this fragment is then never built.
            if (phoneselectfragment == null)
            {
                Java.Lang.Class fragmentclass = Java.Lang.Class.FromType(typeof(PhoneSelectFragment));
                phoneselectfragment = (PhoneSelectFragment)Android.Support.V4.App.Fragment.Instantiate(activity, fragmentclass.Name, null);
            }

            return phoneselectfragment;
        }

        public override int Count
        {
            get
            {
                return showselect ? 2 : 1;
            }
        }

        // back key pressed
        internal bool KeyBack()
        {
            // Returns true only after moving from the usage page to the select page at position 0;
            // false leaves the back key to the caller.
            if (showselect)
            {
                // if we are on usage page, go to select page
                if (viewpager.CurrentItem == usagepagenumber)
                {
                    viewpager.CurrentItem = usagepagenumber - 1;
                    return true;
                }
            }

            return false;
        }

        public void SetWirelessUsage(WirelessUsage wu, bool updatepage)
        {
            // Reading the property creates the usage fragment if needed, so a usage can be set
            // before its page has been shown.
            UsageFragment.CurrentUsage = wu;

            if (updatepage)
            {
                UsageFragment.RefreshData();
                // The false argument switches the page without the smooth-scroll animation.
                viewpager.SetCurrentItem(usagepagenumber, false);
            }
        }
    }
}
