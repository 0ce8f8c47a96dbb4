// Part of the GarrefenApi stand-in for the app's REST API server: the catalogue read from
// catalogue.json, and users with their favourites, settings and statistics kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Garrefen.Dto.Entity;
using Garrefen.Dto.Transient;
using Garrefen.Dto.Validation;

namespace GarrefenApi
{
    public class PlanRecord : SubscriptionPlanDto
    {
        /// <summary>
        /// The store the plan is sold in, as DevicePlatform numbers it.
        /// </summary>
        public int Kind { get; set; }
    }

    public class Catalogue
    {
        public List<PodcastGroupDto> Groups { get; set; }
        public List<PodcastDto> Podcasts { get; set; }
        public List<PodcastDataDto> PodcastData { get; set; }
        public List<PlanRecord> Plans { get; set; }
    }

    public class UserRecord
    {
        public UserDto User { get; set; }
        public string Password { get; set; }
        public bool Paid { get; set; }
        public int? GraceDaysLeft { get; set; }
        public List<UserFavoriteDto> Favorites { get; } = new List<UserFavoriteDto>();
        public List<UserSettingDto> Settings { get; } = new List<UserSettingDto>();
        public List<UserStatisticDto> Statistics { get; } = new List<UserStatisticDto>();
        public List<UserDeviceInfoDto> Devices { get; } = new List<UserDeviceInfoDto>();
    }

    public class Store
    {
        readonly Dictionary<int, UserRecord> _users = new Dictionary<int, UserRecord>();
        int _nextId = 1;

        public Store(string cataloguePath)
        {
            Catalogue = JsonSerializer.Deserialize<Catalogue>(File.ReadAllText(cataloguePath));
        }

        public Catalogue Catalogue { get; }

        public object Lock { get; } = new object();

        public UserRecord Find(int userId) => _users.TryGetValue(userId, out var user) ? user : null;

        public UserRecord FindByEmail(string email) =>
            _users.Values.FirstOrDefault(u => string.Equals(u.User.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        public UserRecord AddUser(string name, string email, string password)
        {
            var now = DateTimeOffset.UtcNow;
            var user = new UserRecord
            {
                Password = password,
                User = new UserDto { Id = _nextId++, Name = name, Email = email?.Trim(), CreatedDate = now, UpdatedDate = now }
            };
            _users[user.User.Id] = user;
            return user;
        }

        /// <summary>
        /// For a test's own call only: the user's subscription becomes valid.
        /// </summary>
        public void SetPaid(int userId, bool paid = true)
        {
            lock (Lock)
                Find(userId).Paid = paid;
        }

        /// <summary>
        /// For a test's own call only: the subscription is in its grace period with daysLeft.
        /// </summary>
        public void SetGrace(int userId, int? daysLeft)
        {
            lock (Lock)
                Find(userId).GraceDaysLeft = daysLeft;
        }

        /// <summary>
        /// The newest change of what a .../time route covers; an empty set answers the earliest
        /// time, so a client's copy is never older than nothing.
        /// </summary>
        public static SyncTimeDto Newest<T>(IEnumerable<T> items, Func<T, int> id, Func<T, DateTimeOffset> time)
        {
            var newest = items.OrderByDescending(time).FirstOrDefault();
            return newest == null ? new SyncTimeDto { UpdatedDate = DateTimeOffset.MinValue } : new SyncTimeDto { Id = id(newest), UpdatedDate = time(newest) };
        }

        public ValidationResultDto Validate(UserRecord user, string productSku)
        {
            var paid = user?.Paid == true;
            var plan = paid ? Catalogue.Plans.FirstOrDefault(p => p.ProductSku == productSku) ?? Catalogue.Plans.First(p => p.Kind == (int)DevicePlatform.Android) : null;
            return new ValidationResultDto
            {
                IsValid = paid,
                IsInGracePeriod = user?.GraceDaysLeft != null,
                GracePeriodDaysLeft = user?.GraceDaysLeft,
                UserId = user?.User.Id ?? 0,
                ValidationMessage = paid ? "Подписка действительна." : "Подписка не оформлена.",
                SubscriptionPlanId = plan?.Id,
                SubscriptionPlanProductSku = plan?.ProductSku,
                SubscriptionPlanDescription = plan?.Description,
                SubscriptionPlanShowOnList = plan?.ShowOnList == true
            };
        }

        /// <summary>
        /// Achievements computed from the user's posted sessions: counts, minutes and day streaks.
        /// </summary>
        public List<UserAchievementDto> Achievements(UserRecord user)
        {
            var sessions = user.Statistics.Where(s => s.StatisticTypeId == (int)StatisticTypeName.Session).ToList();
            var updated = sessions.Count > 0 ? sessions.Max(s => s.Date) : user.User.CreatedDate;
            var days = sessions.Select(s => s.Date.Date).Distinct().OrderBy(d => d).ToList();

            int longest = 0, run = 0;
            for (var i = 0; i < days.Count; i++)
            {
                run = i > 0 && days[i - 1].AddDays(1) == days[i] ? run + 1 : 1;
                longest = Math.Max(longest, run);
            }
            // The current streak still counts on a day without a session until the day is over.
            var current = days.Count > 0 && days.Last() >= DateTime.UtcNow.Date.AddDays(-1) ? run : 0;

            var values = new Dictionary<AchievementTypeName, int>
            {
                { AchievementTypeName.CurrentStreak, current },
                { AchievementTypeName.LongestStreak, longest },
                { AchievementTypeName.MedianSessionTime, (int)(Median(sessions.Select(s => s.StatisticValue)) / 60) },
                { AchievementTypeName.SessionsTotal, sessions.Count },
                { AchievementTypeName.TimeTotal, (int)(sessions.Sum(s => s.StatisticValue) / 60) },
                { AchievementTypeName.MedianMonthSessions, (int)Median(sessions.GroupBy(s => new { s.Date.Year, s.Date.Month }).Select(g => (decimal)g.Count())) },
            };
            return values.Select(v => new UserAchievementDto
            {
                Id = user.User.Id * 10 + (int)v.Key,
                UserId = user.User.Id,
                AchievementTypeId = (int)v.Key,
                AchievementValue = v.Value,
                CreatedDate = updated,
                UpdatedDate = updated
            }).ToList();
        }

        static decimal Median(IEnumerable<decimal> values)
        {
            var sorted = values.OrderBy(v => v).ToList();
            if (sorted.Count == 0)
                return 0;
            var middle = sorted.Count / 2;
            return sorted.Count % 2 == 1 ? sorted[middle] : (sorted[middle - 1] + sorted[middle]) / 2;
        }
    }
}
