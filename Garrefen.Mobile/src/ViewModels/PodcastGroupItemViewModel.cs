/*
 * Holds one podcast group's fields for a list row. It derives from BaseViewModel, yet every
 * property is a plain auto-property. Later changes therefore raise no PropertyChanged, and bound
 * views show only the values present when they read them.
 */
using Garrefen.Dto.Entity;
using System;

namespace Garrefen.Mobile.ViewModels
{
    /// <summary>
    /// One podcast group as a list shows it; IsLast marks the final row.
    /// </summary>
    public class PodcastGroupItemViewModel : BaseViewModel
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public AccessType AccessType { get; set; }
        public bool IsPaid { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
        /// <summary>
        /// The image ids may be null, and the Uri strings are separate fields that nothing here
        /// derives from those ids.
        /// </summary>
        public int? ThumbnailId { get; set; }
        public int? BackgroundId { get; set; }
        public string ThumbnailUri { get; set; }
        public string BackgroundUri { get; set; }
        public string Label { get; set; }
        public bool IsNew { get; set; }
        public bool HasChildGroups { get; set; }
        public bool IsLast { get; set; }
    }
}
