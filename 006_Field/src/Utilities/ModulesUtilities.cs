/*
 * Helpers for the tabbed module screen: one finds a DrawingPage inside a page or at the top of its
 * navigation stack, and the others turn a ModulesTabbedPage.FieldTab value into a tab title and an
 * icon file name. A title can carry the current UserData.EndPoint in parentheses through
 * GetNameWithEndPoint, which TabName applies unless told not to.
 */
using System.Linq;
using Common.Models;
using Common.Utilities;
using NordeBexClientLib.Model;
using Field.Views;
using Xamarin.Forms;

namespace Field.Utilities
{
    public static class ModulesUtilities
    {
        /// <summary>
        /// Only the page itself and, for a NavigationPage, the page on top of its stack are
        /// examined. The method recurses, so nested NavigationPages are followed, but pages lower
        /// in the stack and children of other container pages are not searched.
        /// </summary>
        public static DrawingPage FindDrawingPage(Page page)
        {
            if (page is DrawingPage dPage)
            {
                return dPage;
            }

            if (page is NavigationPage navPage)
            {
                // An empty stack gives null from LastOrDefault, and the recursive call then
                // returns null as well.
                dPage = FindDrawingPage(navPage.Navigation.NavigationStack.LastOrDefault());
                if (dPage != null)
                {
                    return dPage;
                }
            }

            return null; // no drawing page found
        }

        public static string TabName(this ModulesTabbedPage.FieldTab fieldTab, bool useDefaultTitle = true)
        {
            // The name stays "Unnamed" for any tab without a case below, such as Activities, which
            // has an icon in TabIcon but no title here.
            string name = "Unnamed";

            switch (fieldTab)
            {
                case ModulesTabbedPage.FieldTab.Tasks:
                    // The same tab is titled Issues instead of Tasks whenever UserData.SoldUnitID
                    // is positive.
                    name = UserData.SoldUnitID > 0 ? L.T("Issues") : L.T("Tasks");
                    break;
                case ModulesTabbedPage.FieldTab.Forms:
                    name = L.T("Forms");
                    break;
                case ModulesTabbedPage.FieldTab.Locations:
                    name = L.T("Locations");
                    break;
                case ModulesTabbedPage.FieldTab.FileStore:
                    // Box is returned as a literal and is not passed through L.T like the other
                    // titles.
                    name = "Box";
                    break;
                case ModulesTabbedPage.FieldTab.SoldUnitFiles:
                    name = L.T("Files");
                    break;
                case ModulesTabbedPage.FieldTab.FreeBimUsers:
                    name = L.T("Users");
                    break;
                case ModulesTabbedPage.FieldTab.FreeBimPromotion:
                    name = L.T("More features");
                    break;
                case ModulesTabbedPage.FieldTab.Modules:
                    name = L.T("More (modules)", "More");
                    break;
                case ModulesTabbedPage.FieldTab.Dashboard:
                    name = L.T("Home");
                    break;
            }

            if (useDefaultTitle)
            {
                // With the default argument and an endpoint of "test", the Forms tab gets its L.T
                // text followed by " (test)". Pass false to get the bare title.
                name = GetNameWithEndPoint(name);
            }

            return name;
        }

        /// <returns>returns the tab icon</returns>
        public static string TabIcon(this ModulesTabbedPage.FieldTab fieldTab)
        {
            // This default is returned unchanged for any tab without a case below.
            string icon = "Info.png";

            switch (fieldTab)
            {
                case ModulesTabbedPage.FieldTab.Tasks:
                    icon = "TabInboxSelected.png";
                    break;
                case ModulesTabbedPage.FieldTab.Activities:
                    icon = "TabActivitiesSelected.png";
                    break;
                case ModulesTabbedPage.FieldTab.Forms:
                    icon = "TabChecklistsSelected.png";
                    break;
                case ModulesTabbedPage.FieldTab.Locations:
                    icon = "TabLocationsSelected.png";
                    break;
                case ModulesTabbedPage.FieldTab.FileStore:
                case ModulesTabbedPage.FieldTab.SoldUnitFiles:
                    // FileStore and SoldUnitFiles share one icon, and CalbedexUtil.OnPlatform
                    // chooses between the two file names.
                    icon = CalbedexUtil.OnPlatform<string>("FileStoreSelected.png", "FileStore.png");
                    break;
                case ModulesTabbedPage.FieldTab.FreeBimUsers:
                    icon = "TabUsersSelected.png";
                    break;
                case ModulesTabbedPage.FieldTab.FreeBimPromotion:
                    icon = "TabMoreFeaturesSelected.png";
                    break;
                case ModulesTabbedPage.FieldTab.Modules:
                    icon = "TabBurgerSelected.png";
                    break;
                case ModulesTabbedPage.FieldTab.Dashboard:
                    icon = "TabHomeSelected.png";
                    break;
            }

            return icon;
        }



        /// <summary>
        /// A null or empty endpoint leaves the name unchanged, so no empty parentheses are added.
        /// </summary>
        public static string GetNameWithEndPoint(string name)
        {
            return name + (string.IsNullOrEmpty(UserData.EndPoint) ? string.Empty : " (" + UserData.EndPoint + ")");
        }
    }
}
