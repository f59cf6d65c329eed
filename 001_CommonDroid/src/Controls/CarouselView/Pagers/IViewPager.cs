/*
 * Contract for a pager that toggles paging and receives its CarouselViewControl element.
 */
namespace Common.Droid.Controls.CarouselView.Pagers
{
    interface IViewPager
    {          
        void SetPagingEnabled(bool enabled);
        void SetElement(Common.Controls.CarouselView.CarouselViewControl element);
    }
}
