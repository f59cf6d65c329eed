/*
 * Dashboard card listing the latest files from the file store module, backed by a per-project
 * cache that is also told whether this is a box-only project. UpdateItems turns each cached file
 * into a row with an icon chosen from its filename's type, a drawing flag, and a detail line built
 * by FormatDetail.
 */
using System.Linq;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Service;
using Field.Utilities;

namespace Field.ViewModels
{
    public class DashboardLatestFilesCardViewModel : DashboardCardViewModel<DashboardLatestFilesItem>
    {
        DashboardLatestFilesCache Cache => (DashboardLatestFilesCache)base.Cache;

        /// <summary>
        /// A null project hides the card.
        /// </summary>
        public override bool ShowCard => CurrentProject?.Modules.Contains(CalbedexFieldModuleEnum.FileStore) ?? false;
        public override System.DateTime? LastUpdated => Cache.LastUpdated;
        protected override string NoItemsText => "Box is empty".T();

        public DashboardLatestFilesCardViewModel() : base()
        {
            SetCache(ProjectCache.Instance.GetDashboardLatestFilesCardCache(ProjectID, FieldUtilities.CheckIfBoxOnlyProject()));
        }
        
        protected override void UpdateItems()
        {
            // A null CardData leaves Items null.
            Items = Cache.CardData?.LatestFilesList.Select(file => new DashboardLatestFilesItem
            {
                Title = file.Filename,
                Detail = FormatDetail(file),
                Icon = FileUtilities.GetFileIcon(FileUtilities.GetFileType(file.Filename)),
                IsDrawing = file.DrawingID != null,
                File = file
            });
        }

        /// <summary>
        /// Joins the size string and the detailed time since upload with " · " between them.
        /// </summary>
        public string FormatDetail(APP_FileStoreFile file)
        {
            var dateDiff = DateUtilities.FormatDateDifferenceDetailed(file.Uploaded, false);
            return file.SizeString + " · " + dateDiff;
        }
    }
}
