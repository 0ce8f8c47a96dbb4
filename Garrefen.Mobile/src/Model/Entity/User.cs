/*
 * Local model of a user's profile, contact details and account data. It holds collections of the
 * user's achievements, settings, statistics and favorites.
 */
using Garrefen.Dto.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Garrefen.Mobile.Model.Entity
{
    public class User : IModifiedEntity
    {
        /// <summary>
        /// The four collections start empty so a new user can be filled without null checks.
        /// </summary>
        public User()
        {
            UserAchievements = new HashSet<UserAchievement>();
            UserSettings = new HashSet<UserSetting>();
            UserStatistics = new HashSet<UserStatistic>();
            UserFavorites = new HashSet<UserFavorite>();
        }
        public int Id { get; set; }
        public string Title { get; set; }
        public string Gender { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Phone { get; set; }
        public DateTimeOffset? DateOfBirth { get; set; }
        /// <summary>
        /// NotMapped keeps the day and month fields out of the ORM's stored columns, so they exist
        /// only in memory beside DateOfBirth; nothing in this class keeps them in step with it.
        /// </summary>
        [NotMapped]
        public int? DayOfBirth { get; set; }
        [NotMapped]
        public int? MonthOfBirth { get; set; }
        public string OtherDetails { get; set; }
        public bool EMailOptOut { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
        public string PaymentDetail { get; set; }
        public string ProfileName { get; set; }
        public string ProfileId { get; set; }
        public string Address { get; set; }
        public string CountryCode { get; set; }

        public virtual ICollection<UserAchievement> UserAchievements { get; set; }
        public virtual ICollection<UserSetting> UserSettings { get; set; }
        public virtual ICollection<UserStatistic> UserStatistics { get; set; }
        public virtual ICollection<UserFavorite> UserFavorites { get; set; }
    }
}
