/*
 * Row model for an activity list. Building it from a service item copies only the title; stage
 * number and colour stay at their defaults.
 */
using Field.Service;
using Xamarin.Forms;

namespace Field.ViewModels
{
    public class ActivityItem
    {
        public string Title { get; set; }
        public int StageNumber { get; set; }
        public Color StatusColour { get; set; }

        public ActivityItem()
        {
        }

        public ActivityItem(APP_ActivityItem activity)
        {
            Title = activity.Title;
        }
    }
}
