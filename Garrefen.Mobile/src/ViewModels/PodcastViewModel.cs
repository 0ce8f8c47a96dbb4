/*
 * Drives the player page for one podcast. The constructor marks the item as downloaded when a
 * local mp3 named after the podcast id exists. Play uses that file if it exists and otherwise gets
 * a content URL from the data service. Play also records a start time. Stop uses that time to add
 * the listened span to the stored position and to send a session statistic, so Stop only does
 * anything after a Play that succeeded. Download writes the fetched bytes under the same file name
 * that Play checks.
 */
using Garrefen.Dto.Entity;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Interfaces;
using Garrefen.Mobile.Services;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Garrefen.Mobile.ViewModels
{
    /// <summary>
    /// Player page of one podcast: play from the API or the downloaded file, download, stop with
    /// the session recorded, and the favourite toggle.
    /// </summary>
    public class PodcastViewModel : BaseViewModel
    {
        private readonly PodcastDataService _podcastDataService = new PodcastDataService();
        private readonly UserStatisticService _userStatisticService = new UserStatisticService();
        private readonly UserFavoriteService _userFavoriteService = new UserFavoriteService();

        /// <summary>
        /// Set only once playback has started. Stop measures the session from it, so it means
        /// something only while IsPlaying is true.
        /// </summary>
        private DateTimeOffset _playStartTime;

        public PodcastItemViewModel Podcast { get; }

        private bool _isPlaying;
        public bool IsPlaying
        {
            get => _isPlaying;
            set => SetProperty(ref _isPlaying, value);
        }

        private string _status;
        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        public string FavoriteText => Podcast.Favorite ? "Убрать из избранного" : "В избранное";

        /// <summary>
        /// Only the minutes and seconds parts are shown, so 95 seconds reads 01:35, while a
        /// position past an hour loses its hours.
        /// </summary>
        public string Position => $"Позиция: {Settings.GetPodcastPlayerPosition(Podcast.Id):mm\\:ss}";

        public ICommand PlayCommand { get; }
        public ICommand StopCommand { get; }
        public ICommand DownloadCommand { get; }
        public ICommand FavoriteCommand { get; }

        public PodcastViewModel(PodcastItemViewModel podcast)
        {
            Podcast = podcast;
            Title = podcast.Name;
            // Checked once, here. After that only a successful download sets the flag, so a file
            // deleted later still reads as downloaded on this instance.
            Podcast.IsDownloaded = File.Exists(LocalFilePath);

            PlayCommand = new Command(async () => await ExecutePlayCommandAsync());
            StopCommand = new Command(async () => await ExecuteStopCommandAsync());
            DownloadCommand = new Command(async () => await ExecuteDownloadCommandAsync());
            FavoriteCommand = new Command(async () => await ExecuteFavoriteCommandAsync());
        }

        /// <summary>
        /// Looked up from DependencyService on every use, so the platform must have registered an
        /// IPlayerHelper before any command or LocalFilePath runs.
        /// </summary>
        private IPlayerHelper Player => DependencyService.Get<IPlayerHelper>();

        /// <summary>
        /// The existence check, Play and Download all use this one name, so changing it strands
        /// podcasts that were already downloaded.
        /// </summary>
        private string LocalFilePath => Player.GetFilePathInPersonalFolder($"podcast_{Podcast.Id}.mp3");

        private async Task ExecutePlayCommandAsync()
        {
            // A second Play while playing is ignored, so the running session keeps its start time.
            if (IsPlaying)
            {
                return;
            }

            try
            {
                string source = LocalFilePath;
                // With no local copy, the podcast streams from the API address built from the
                // fetched podcast data.
                if (!File.Exists(source))
                {
                    var podcastData = await _podcastDataService.GetPodcastDataAsync(Podcast.Id);
                    source = _podcastDataService.GetContentApiUrl(podcastData, Podcast.Id);
                }

                Player.Play(source);
                // These steps run only if Play returns without throwing. A failure leaves
                // IsPlaying false, so a later Stop records nothing.
                _playStartTime = DateTimeOffset.Now;
                Settings.LastLoadedPlayerContentId = Podcast.Id;
                IsPlaying = true;
                Status = "Воспроизведение...";
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex, "Не удалось начать воспроизведение.", showAlert: false);
                Status = "Не удалось начать воспроизведение.";
            }
        }

        /// <summary>
        /// The session is sent as seconds listened; the statistic service keeps only sessions over
        /// its threshold, and only those count as listened podcasts.
        /// </summary>
        private async Task ExecuteStopCommandAsync()
        {
            if (!IsPlaying)
            {
                return;
            }

            Player.Stop();
            IsPlaying = false;

            // This is wall-clock time since Play, not the player's own position. For example, a
            // start at 10:00:00 and a stop at 10:02:30 adds 150 seconds to the position and sends
            // 150.
            var listened = DateTimeOffset.Now - _playStartTime;
            Settings.SetPodcastPlayerPosition(Podcast.Id, Settings.GetPodcastPlayerPosition(Podcast.Id) + listened);
            OnPropertyChanged(nameof(Position));
            Status = "Остановлено";

            // Math.Round rounds half to even by default, so 89.6 s is sent as 90 and 90.5 s as 90.
            // Only a non-null reply counts the podcast as listened.
            var statistic = await _userStatisticService.AddUserStatisticsAsync(Settings.UserId, Podcast.Id, StatisticTypeName.Session, _playStartTime, (decimal)Math.Round(listened.TotalSeconds));
            if (statistic != null)
            {
                Settings.ListenedPodcastCount++;
            }
        }

        private async Task ExecuteDownloadCommandAsync()
        {
            try
            {
                Status = "Загрузка...";
                // downloadContent asks for the bytes in Data. A null reply, null Data or
                // zero-length Data writes no file and reports failure.
                var podcastData = await _podcastDataService.GetPodcastDataAsync(Podcast.Id, downloadContent: true);
                if (podcastData?.Data != null && podcastData.Data.Length > 0)
                {
                    // The helper gets only the bare name. The file lands where LocalFilePath
                    // points only if CreateLocalFile uses the same folder as
                    // GetFilePathInPersonalFolder.
                    Player.CreateLocalFile(podcastData.Data, Path.GetFileName(LocalFilePath));
                    Podcast.IsDownloaded = true;
                    Status = "Загружено";
                }
                else
                {
                    Status = "Не удалось загрузить медитацию.";
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex, "Не удалось загрузить медитацию.", showAlert: false);
                Status = "Не удалось загрузить медитацию.";
            }
        }

        private async Task ExecuteFavoriteCommandAsync()
        {
            // The flipped value is applied only when the service returns non-null. A null reply
            // leaves the toggle, its text and the status unchanged.
            var value = !Podcast.Favorite;
            if (await _userFavoriteService.SetUserFavoritesAsync(Settings.UserId, Podcast.Id, value) != null)
            {
                Podcast.Favorite = value;
                // FavoriteText is computed, so bound views see the new text only through this
                // notification.
                OnPropertyChanged(nameof(FavoriteText));
                Status = value ? "Добавлено в избранное" : "Удалено из избранного";
            }
        }

        /// <summary>
        /// Leaving the page while playing stops the player and reminds the user of the unfinished
        /// session.
        /// </summary>
        public async Task LeaveAsync()
        {
            // Only a page that is still playing gets stopped and the not-finished notification;
            // otherwise leaving does nothing.
            if (IsPlaying)
            {
                await ExecuteStopCommandAsync();
                NotificationsHelper.ShowGarrefennNotFinished();
            }
        }
    }
}
