/*
 * Loads the signed-in user's achievements and turns each one into a label and value pair for
 * display. Rows are sorted by kind id. The label comes from a fixed table keyed by
 * AchievementTypeName, or is the numeric id for kinds not in the table, and a missing value shows
 * as a dash. A failed load is only logged, and the list keeps what it held.
 */
using Garrefen.Dto.Entity;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Garrefen.Mobile.ViewModels
{
    /// <summary>
    /// The signed-in user's achievements, each as its kind and value.
    /// </summary>
    public class AchievementsViewModel : BaseViewModel
    {
        /// <summary>
        /// Keys are AchievementTypeName members, matched by casting the DTO's int id. A kind absent
        /// from this table shows as its number, so an id of 7 would display as "7".
        /// </summary>
        private static readonly Dictionary<AchievementTypeName, string> _achievementNames = new Dictionary<AchievementTypeName, string>
        {
            { AchievementTypeName.CurrentStreak, "Дней подряд сейчас" },
            { AchievementTypeName.LongestStreak, "Самая длинная серия дней" },
            { AchievementTypeName.MedianSessionTime, "Обычная длительность сеанса, мин" },
            { AchievementTypeName.SessionsTotal, "Всего сеансов" },
            { AchievementTypeName.TimeTotal, "Всего минут медитации" },
            { AchievementTypeName.MedianMonthSessions, "Сеансов в месяц" },
        };

        private readonly UserAchievementService _userAchievementService = new UserAchievementService();

        public ObservableRangeCollection<KeyValuePair<string, string>> UserAchievementsList { get; } = new ObservableRangeCollection<KeyValuePair<string, string>>();

        public ICommand LoadUserAchievementsCommand { get; }

        public AchievementsViewModel()
        {
            Title = "Достижения";
            LoadUserAchievementsCommand = new Command(async () => await ExecuteLoadUserAchievementsCommandAsync());
        }

        private async Task ExecuteLoadUserAchievementsCommandAsync()
        {
            try
            {
                var achievements = await _userAchievementService.UserAchievementsAsync(Settings.UserId);
                // A null result is treated as an empty sequence, so the list is cleared.
                // MainViewModel behaves differently: it keeps its old rows when a service returns
                // null.
                UserAchievementsList.ReplaceRange((achievements ?? Enumerable.Empty<UserAchievementDto>())
                    .OrderBy(x => x.AchievementTypeId)
                    .Select(x => new KeyValuePair<string, string>(
                        _achievementNames.TryGetValue((AchievementTypeName)x.AchievementTypeId, out var name) ? name : x.AchievementTypeId.ToString(),
                        x.AchievementValue?.ToString() ?? "-")));
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex, "Не удалось загрузить достижения.", showAlert: false);
            }
        }
    }
}
