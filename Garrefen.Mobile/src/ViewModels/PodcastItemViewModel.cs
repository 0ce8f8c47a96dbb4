/*
 * Holds one podcast's fields for a list row. Most properties are plain auto-properties, while
 * Favorite and IsDownloaded go through SetProperty, so toggling them later updates bound views.
 * Setting either one to its current value raises nothing.
 */
using Garrefen.Dto.Entity;
using System;

namespace Garrefen.Mobile.ViewModels
{
    /// <summary>
    /// One podcast as a list shows it; Duration is already formatted as minutes:seconds.
    /// </summary>
    public class PodcastItemViewModel : BaseViewModel
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Author { get; set; }
        public string Narrator { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Duration is a string, not a TimeSpan, so it can't be summed or compared as a length of
        /// time.
        /// </summary>
        public string Duration { get; set; }
        public bool IsNew { get; set; }
        public AccessType AccessType { get; set; }
        public bool IsPaid { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
        public int? ThumbnailId { get; set; }
        public int? BackgroundId { get; set; }
        public string ThumbnailUri { get; set; }
        public string BackgroundUri { get; set; }
        public string Label { get; set; }
        /// <summary>
        /// IsLast is set from outside, and nothing here keeps it true on only the final item.
        /// </summary>
        public bool IsLast { get; set; }

        private bool _favorite;
        public bool Favorite
        {
            get => _favorite;
            set => SetProperty(ref _favorite, value);
        }

        private bool _isDownloaded;
        public bool IsDownloaded
        {
            get => _isDownloaded;
            set => SetProperty(ref _isDownloaded, value);
        }
    }
}
