/*
 * Base for the dashboard cards, giving them the current project from the user cache. Each change
 * to the project cache raises a ShowCard notification, so cards whose visibility depends on
 * project flags are re-evaluated.
 */
using Common.ViewModels;
using Field.Caching;
using Field.Service;

namespace Field.ViewModels
{
  public abstract class DashboardCardViewModel<T> : DashboardCardViewModelBase<T>
  {
    protected ProjectItem CurrentProject => UserCache.Instance.ProjectItemCache.CurrentProject;

    protected DashboardCardViewModel()
    {
      UserCache.Instance.ProjectItemCache.CacheChanged += ProjectItemOnCacheChanged;
    }

    private void ProjectItemOnCacheChanged(object sender, System.EventArgs e)
    {
      OnPropertyChanged(nameof(ShowCard));
    }

    protected override void DisposeViewModel()
    {
      // The subscription is removed before base disposal so the long-lived user cache stops
      // calling into this card.
      UserCache.Instance.ProjectItemCache.CacheChanged -= ProjectItemOnCacheChanged;
      base.DisposeViewModel();
    }
  }
}
