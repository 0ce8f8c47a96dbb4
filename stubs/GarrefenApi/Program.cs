// GarrefenApi: stand-in for the app's REST API server, serving under /api every route the app's
// services call. Start: `dotnet run --project stubs/GarrefenApi -- --urls http://127.0.0.1:5080`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Garrefen.Dto;
using Garrefen.Dto.Auth;
using Garrefen.Dto.Entity;
using Garrefen.Dto.Validation;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace GarrefenApi
{
    public static class Program
    {
        public static void Main(string[] args) => Create(args).Run();

        /// <summary>
        /// Builds the server; tests start it in-process and reach its Store through Services.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddSingleton(new Store(Path.Combine(AppContext.BaseDirectory, "catalogue.json")));
            var app = builder.Build();
            var store = app.Services.GetRequiredService<Store>();
            var catalogue = store.Catalogue;
            var api = app.MapGroup("/api");

            // A wrong answer of the sign-in forms is plain text, as the app shows it to the user.
            IResult Refuse(string message) => Results.Content(message, "text/plain; charset=utf-8", statusCode: 400);

            IResult SignedIn(UserRecord user, IFormCollection form)
            {
                if (form.ContainsKey(nameof(UserDeviceInfoDto.DeviceId)))
                    user.Devices.Add(new UserDeviceInfoDto { UserId = user.User.Id, DeviceId = form[nameof(UserDeviceInfoDto.DeviceId)], DeviceModel = form[nameof(UserDeviceInfoDto.DeviceModel)], Platform = form[nameof(UserDeviceInfoDto.Platform)] });
                return Results.Json(new AuthResponse { access_token = Guid.NewGuid().ToString("N"), expires = DateTime.UtcNow.AddDays(30).ToString("o"), userid = user.User.Id, username = user.User.Email });
            }

            api.MapPost("/account/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                lock (store.Lock)
                {
                    var user = store.FindByEmail(form["Email"]);
                    return user == null || user.Password != form["Password"] ? Refuse("Неверный email или пароль.") : SignedIn(user, form);
                }
            });

            api.MapPost("/account/register", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                lock (store.Lock)
                {
                    if (string.IsNullOrWhiteSpace(form["Email"]) || string.IsNullOrWhiteSpace(form["Password"]))
                        return Refuse("Email и пароль обязательны.");
                    if (store.FindByEmail(form["Email"]) != null)
                        return Refuse("Пользователь с таким email уже зарегистрирован.");
                    return SignedIn(store.AddUser(form["Name"], form["Email"], form["Password"]), form);
                }
            });

            // Social sign-in stand-in: the provider's page is skipped and its user signed in at
            // once, sent back to the app's callback with the token and the user's fields.
            api.MapGet("/mobileauth/{scheme}", (string scheme) =>
            {
                if (!new[] { "Google", "Facebook", "Apple" }.Contains(scheme, StringComparer.OrdinalIgnoreCase))
                    return Results.NotFound();
                lock (store.Lock)
                {
                    var email = $"{scheme.ToLowerInvariant()}.user@social.example";
                    var user = store.FindByEmail(email);
                    var isNewUser = user == null;
                    user = user ?? store.AddUser($"{scheme} user", email, Guid.NewGuid().ToString());
                    var fields = new Dictionary<string, string>
                    {
                        { "access_token", Guid.NewGuid().ToString("N") },
                        { "ExpiresIn", DateTimeOffset.UtcNow.AddDays(30).ToUnixTimeSeconds().ToString() },
                        { "userid", user.User.Id.ToString() },
                        { "email", user.User.Email },
                        { "name", user.User.Name },
                        { "username", user.User.Email },
                        { "isnewuser", isNewUser.ToString() },
                    };
                    return Results.Redirect($"{Constants.CallbackScheme}://auth#" + string.Join("&", fields.Select(f => $"{f.Key}={WebUtility.UrlEncode(f.Value)}")));
                }
            });

            // Callers on this machine have no country, so the app keeps the endpoint it has.
            api.MapGet("/geolocation", (HttpContext context) =>
                IPAddress.IsLoopback(context.Connection.RemoteIpAddress) ? "" : "RU");

            // One user's own data; every route answers 404 for a user the server does not know.
            IResult ForUser(int id, Func<UserRecord, IResult> answer)
            {
                lock (store.Lock)
                {
                    var user = store.Find(id);
                    return user == null ? Results.NotFound() : answer(user);
                }
            }

            api.MapGet("/users/{id:int}", (int id) => ForUser(id, u => Results.Json(u.User)));
            api.MapGet("/users/{id:int}/time", (int id) => ForUser(id, u => Results.Json(Store.Newest(new[] { u.User }, x => x.Id, x => x.UpdatedDate))));
            api.MapPut("/users/{id:int}", (int id, UserDto dto) => ForUser(id, u =>
            {
                u.User.Name = dto.Name;
                u.User.EMailOptOut = dto.EMailOptOut;
                u.User.UpdatedDate = DateTimeOffset.UtcNow;
                return Results.Ok();
            }));

            api.MapGet("/users/{id:int}/favorites", (int id) => ForUser(id, u => Results.Json(u.Favorites)));
            api.MapGet("/users/{id:int}/favorites/time", (int id) => ForUser(id, u => Results.Json(Store.Newest(u.Favorites, x => x.Id, x => x.CreatedDate))));
            api.MapPost("/users/{id:int}/favorites", (int id, List<UserFavoriteDto> favorites) => ForUser(id, u =>
            {
                foreach (var favorite in favorites.Where(f => u.Favorites.All(x => x.PodcastId != f.PodcastId)))
                    u.Favorites.Add(new UserFavoriteDto { Id = favorite.PodcastId, UserId = id, PodcastId = favorite.PodcastId, CreatedDate = DateTimeOffset.UtcNow });
                return Results.Ok();
            }));
            api.MapDelete("/users/{id:int}/favorites/{podcastId:int}", (int id, int podcastId) => ForUser(id, u =>
                u.Favorites.RemoveAll(f => f.PodcastId == podcastId) > 0 ? Results.Ok() : Results.NotFound()));

            api.MapGet("/users/{id:int}/settings", (int id) => ForUser(id, u => Results.Json(u.Settings)));
            api.MapGet("/users/{id:int}/settings/time", (int id) => ForUser(id, u => Results.Json(Store.Newest(u.Settings, x => x.Id, x => x.UpdatedDate))));
            api.MapPost("/users/{id:int}/settings", (int id, List<UserSettingDto> settings) => ForUser(id, u =>
            {
                foreach (var posted in settings)
                {
                    var setting = u.Settings.FirstOrDefault(s => s.Name == posted.Name);
                    if (setting == null)
                        u.Settings.Add(setting = new UserSettingDto { Id = u.Settings.Count + 1, UserId = id, Name = posted.Name });
                    if (setting.Value != posted.Value)
                    {
                        setting.Value = posted.Value;
                        setting.UpdatedDate = DateTimeOffset.UtcNow;
                    }
                }
                return Results.Ok();
            }));

            api.MapGet("/users/{id:int}/statistics/time", (int id) => ForUser(id, u => Results.Json(Store.Newest(u.Statistics, x => x.Id, x => x.Date))));
            api.MapPost("/users/{id:int}/statistics", (int id, List<UserStatisticDto> statistics) => ForUser(id, u =>
            {
                foreach (var statistic in statistics.Where(s => !u.Statistics.Any(x => x.PodcastId == s.PodcastId && x.Date == s.Date)))
                {
                    statistic.Id = u.Statistics.Count + 1;
                    u.Statistics.Add(statistic);
                }
                return Results.Ok();
            }));
            api.MapGet("/users/{id:int}/achievements", (int id) => ForUser(id, u => Results.Json(store.Achievements(u))));
            api.MapPost("/users/{id:int}/deviceinfo", (int id, UserDeviceInfoDto device) => ForUser(id, u =>
            {
                u.Devices.Add(device);
                return Results.Ok();
            }));

            // The catalogue.
            IEnumerable<T> Listed<T>(IEnumerable<T> items, Func<T, bool> active, Func<T, int> order) => items.Where(active).OrderBy(order);
            IResult Found<T>(T item) => item == null ? Results.NotFound() : Results.Json(item);
            IEnumerable<PodcastGroupDto> Children(int parentId) => catalogue.Groups.Where(g => g.ParentId == parentId);
            IEnumerable<PodcastDto> GroupPodcasts(int groupId) => catalogue.Podcasts.Where(p => p.PodcastGroupId == groupId);
            IEnumerable<PodcastDto> NewPodcasts() => catalogue.Podcasts.Where(p => p.Active && p.New);

            api.MapGet("/podcastgroups", () => Listed(Children(0), g => g.Active, g => g.Order));
            api.MapGet("/podcastgroups/all", () => catalogue.Groups);
            api.MapGet("/podcastgroups/{id:int}", (int id) => Found(catalogue.Groups.FirstOrDefault(g => g.Id == id)));
            api.MapGet("/podcastgroups/{id:int}/time", (int id) => Store.Newest(catalogue.Groups.Where(g => g.Id == id), g => g.Id, g => g.UpdatedDate));
            api.MapGet("/podcastgroups/{id:int}/children", (int id) => Listed(Children(id), g => g.Active, g => g.Order));
            api.MapGet("/podcastgroups/{id:int}/children/time", (int id) => Store.Newest(Children(id), g => g.Id, g => g.UpdatedDate));
            api.MapGet("/podcastgroups/{id:int}/podcasts", (int id) => Listed(GroupPodcasts(id), p => p.Active, p => p.Order));
            api.MapGet("/podcastgroups/{id:int}/podcasts/time", (int id) => Store.Newest(GroupPodcasts(id), p => p.Id, p => p.UpdatedDate));

            api.MapGet("/podcasts", () => Listed(catalogue.Podcasts, p => p.Active, p => p.Order));
            api.MapGet("/podcasts/new", () => NewPodcasts().OrderByDescending(p => p.UpdatedDate));
            api.MapGet("/podcasts/new/time", () => Store.Newest(NewPodcasts(), p => p.Id, p => p.UpdatedDate));
            api.MapGet("/podcasts/{id:int}", (int id) => Found(catalogue.Podcasts.FirstOrDefault(p => p.Id == id)));
            api.MapGet("/podcasts/{id:int}/time", (int id) => Store.Newest(catalogue.Podcasts.Where(p => p.Id == id), p => p.Id, p => p.UpdatedDate));

            // A user's favourite podcasts, newest change being the newest favourite.
            api.MapGet("/userfavorites/{id:int}/podcasts", (int id) => ForUser(id, u => Results.Json(
                catalogue.Podcasts.Where(p => u.Favorites.Any(f => f.PodcastId == p.Id)).Select(p => { p.Favorite = true; return p; }).ToList())));
            api.MapGet("/userfavorites/{id:int}/podcasts/time", (int id) => ForUser(id, u => Results.Json(Store.Newest(u.Favorites, x => x.PodcastId, x => x.CreatedDate))));

            // Podcast data: the description of a podcast's content without its bytes, and the
            // bytes themselves.
            PodcastDataDto Described(PodcastDataDto data) => data == null ? null : new PodcastDataDto
            {
                Id = data.Id, PodcastId = data.PodcastId, DataType = data.DataType, Path = data.Path, Duration = data.Duration,
                AvailabilityRegion = data.AvailabilityRegion, CreatedDate = data.CreatedDate, UpdatedDate = data.UpdatedDate
            };
            api.MapGet("/podcastdata/{id:int}", (int id) => Found(Described(catalogue.PodcastData.FirstOrDefault(d => d.Id == id))));
            api.MapGet("/podcastdata/{id:int}/time", (int id) => Store.Newest(catalogue.PodcastData.Where(d => d.Id == id), d => d.Id, d => d.UpdatedDate));
            api.MapGet("/podcastdata/{podcastId:int}/data", (int podcastId) => Found(Described(catalogue.PodcastData.FirstOrDefault(d => d.PodcastId == podcastId))));
            api.MapGet("/podcastdata/{podcastId:int}/content", (int podcastId) =>
                catalogue.PodcastData.FirstOrDefault(d => d.PodcastId == podcastId) is PodcastDataDto data ? Results.Bytes(data.Data, "audio/mpeg") : Results.NotFound());

            // Subscriptions: nobody is subscribed unless a test has set the user as paid.
            api.MapGet("/subscriptions/{id:int}/check", (int id) => ForUser(id, u => Results.Json(store.Validate(u, null))));
            api.MapGet("/subscriptionplans/{kind:int}", (int kind) => catalogue.Plans.Where(p => p.Kind == kind).Cast<SubscriptionPlanDto>().ToList());
            api.MapGet("/subscriptionplans/{kind:int}/{id:int}", (int kind, int id) => Found<SubscriptionPlanDto>(catalogue.Plans.FirstOrDefault(p => p.Kind == kind && p.Id == id)));
            api.MapPost("/validatepurchase", (PurchaseReceiptDto receipt) =>
            {
                lock (store.Lock)
                    return store.Validate(int.TryParse(receipt.UserId, out var userId) ? store.Find(userId) : null, receipt.ProductId);
            });

            return app;
        }
    }
}
