/*
 * Authenticates the user against the API in three ways: a password login, a registration, and a
 * browser-based social sign-in. On success each stores the access token, its expiry and the user's
 * identity in Settings, then loads that user's record through UserService. Each returns a
 * CustomResult whose IsSuccess is set only when the server reported a positive user id; otherwise
 * Message carries the raw server text or an error. LoginAsync and RegisterAsync call
 * InitializeApiServiceAsync before using ApiClient. Ping skips that step and sends through a
 * client built from the stored access token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

using Newtonsoft.Json;

using Garrefen.Dto;
using Garrefen.Dto.Auth;

using Garrefen.Mobile.Services.Base;
using Garrefen.Mobile.Model;

using Garrefen.Mobile.Helpers;
using Garrefen.Dto.Entity;

namespace Garrefen.Mobile.Services
{
    class AccountService : ApiServiceBase
    {
        /// <summary>
        /// Posts Email and Password as a form to account/token and returns the access token in
        /// result.Value.
        /// </summary>
        public async Task<CustomResult<string>> LoginAsync(string userName, string password) {
            var result = new CustomResult<string>();

            await InitializeApiServiceAsync();

            var contentValue = new[] {
                new KeyValuePair<string, string>("Email", userName),
                new KeyValuePair<string, string>("Password", password)
            }.ToList();

            // Device info is sent only while no user id is stored, which is the case before any
            // successful login on this install.
            if (Settings.UserId == 0) {
                var deviceInfo = await DeviceHelper.GetDeviceInfoValue();

                contentValue.AddRange(deviceInfo);
            }

            var apiEndpoint = $"{Settings.BaseApiEndpoint}/account/token";

            var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, apiEndpoint) {
                Content = new FormUrlEncodedContent(contentValue)
            };

            // The body is read whatever the status code, so an error response's body also goes to
            // the deserializer below.
            var content = await (await ApiClient.SendAsync(httpRequestMessage)).Content.ReadAsStringAsync();

            AuthResponse authResponse = null;

            // When the body is not valid JSON, the raw body becomes Message and authResponse stays
            // null, so the method returns with IsSuccess false.
            try {
                authResponse = JsonConvert.DeserializeObject<AuthResponse>(content);
            } catch (Exception e) {
                var message = e.Message;

                if (e is JsonException exception && content != null) {
                    if (!string.IsNullOrWhiteSpace(content)) message += $" '{content}'";
                }

                result.Message = content;
            }

            if (authResponse != null && !string.IsNullOrWhiteSpace(authResponse.access_token)) {
                // When parsing fails, expirationDate is left as DateTime.MinValue, and that value
                // is stored as the expiry.
                DateTime.TryParse(authResponse.expires, out var expirationDate);

                // The token and the credentials are stored even when the user id check below
                // fails.
                Settings.AccessToken = result.Value = authResponse.access_token;
                Settings.AccessTokenExpirationDate = expirationDate;

                var userId = authResponse.userid;

                Settings.Username = userName;
                Settings.Password = password;

                if (userId > 0) {
                    Settings.IsIndividualUserAccountUsed = true;
                    Settings.UserId = userId;

                    // The result of this call is not kept; only its effect counts.
                    using (var userStore = new UserService())
                        await userStore.GetItemAsync(userId);
                    
                    result.IsSuccess = true;
                } else {
                    result.Message = "Ошибка ID пользователя.";
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the same flow as LoginAsync, with these differences: device info, the referrer
        /// link and the install timestamp are always sent, and the status code is checked before
        /// parsing.
        /// </summary>
        public async Task<CustomResult<string>> RegisterAsync(string name, string userName, string password) {
            var result = new CustomResult<string>();

            await InitializeApiServiceAsync();
            
            var contentValue = new[] {
                    new KeyValuePair<string, string>("Name", name),
                    new KeyValuePair<string, string>("Email", userName),
                    new KeyValuePair<string, string>("Password", password),
                    new KeyValuePair<string, string>("ReferrerLink", Settings.ReferrerLink),
                    new KeyValuePair<string, string>("AppInstallTimestamp", Settings.AppInstallTimestamp.ToString())
            }.ToList();

            var deviceInfo = await DeviceHelper.GetDeviceInfoValue();

            contentValue.AddRange(deviceInfo);

            var apiEndpoint = $"{Settings.BaseApiEndpoint}/account/register";

            var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, apiEndpoint) {
                Content = new FormUrlEncodedContent(contentValue)
            };

            AuthResponse authResponse = null;

            var httpResponse = await ApiClient.SendAsync(httpRequestMessage);

            string content = await httpResponse.Content.ReadAsStringAsync();

            // For a non-2xx response, the body is never parsed and becomes Message as it stands.
            if (httpResponse.IsSuccessStatusCode) {
                try {
                    authResponse = JsonConvert.DeserializeObject<AuthResponse>(content);
                } catch (Exception) {
                    result.Message = content;
                }
            } else {
                result.Message = content;
            }

            if (authResponse != null && !string.IsNullOrWhiteSpace(authResponse.access_token)) {
                
                Settings.AccessToken = result.Value = authResponse.access_token;

                DateTime.TryParse(authResponse.expires, out var expirationDate);
                Settings.AccessTokenExpirationDate = expirationDate;

                var userId = authResponse.userid;

                Settings.Username = userName;
                Settings.Password = password;

                // Unlike LoginAsync, a missing or zero user id leaves Message null, so the caller
                // gets no text.
                if (userId > 0) {
                    Settings.IsIndividualUserAccountUsed = true;
                    Settings.UserId = userId;

                    using (var userStore = new UserService())
                        await userStore.GetItemAsync(userId);
                    
                    result.IsSuccess = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Opens the platform browser at the social-auth endpoint for the given scheme and waits
        /// for the redirect to the app's callback scheme. result.Value pairs the token with the
        /// server's new-user flag.
        /// </summary>
        public async Task<CustomResult<Tuple <string, bool>>> SocialLoginAsync(string scheme) {
            var result = new CustomResult<Tuple <string, bool>>();

            try {
                var settings = "";

                // The referrer link is appended as the raw query string, so "ref=abc" gives
                // ".../mobileauth/x?ref=abc".
                if (Settings.ReferrerLink != null) {
                    settings = $"?{Settings.ReferrerLink}";
                }

                var authUrl = new Uri($"{Settings.BaseSocialAuthApiEndpoint}/mobileauth/{scheme}{settings}");
                var callbackUrl = new Uri($"{Constants.CallbackScheme}://");

                var auth = await WebAuthenticator.AuthenticateAsync(authUrl, callbackUrl);

                // The access token is preferred, and the ID token is used when it is absent.
                var token = auth?.AccessToken ?? auth?.IdToken;

                // The URL-decoded "message" property becomes the failure text when no token or no
                // user id came back.
                auth.Properties.TryGetValue("message", out var message);
                if (message != null) {
                    message = WebUtility.UrlDecode(message);
                }

                if (String.IsNullOrWhiteSpace(token)) {
                    result.Message = message;

                    return result;
                }

                Settings.AccessToken = token;
                // Uses the authenticator's expiry when present, and DateTime.MinValue otherwise.
                Settings.AccessTokenExpirationDate = auth.ExpiresIn.HasValue ? auth.ExpiresIn.Value.DateTime : DateTime.MinValue;

                if (auth.Properties.TryGetValue("ExpiresIn", out var expiresIn)) {
                    // An "ExpiresIn" property overrides that expiry and is read as absolute Unix
                    // seconds, so "3600" means one hour after the epoch, not one hour from now. A
                    // non-numeric value throws, and the general catch turns that into Message.
                    Settings.AccessTokenExpirationDate = DateTimeOffset.FromUnixTimeSeconds(Int64.Parse(expiresIn)).DateTime.ToLocalTime();
                }

                auth.Properties.TryGetValue("name", out var name);
                auth.Properties.TryGetValue("email", out var email);
                auth.Properties.TryGetValue("username", out var userName);
                auth.Properties.TryGetValue("userid", out var userId);
                auth.Properties.TryGetValue("isnewuser", out var isNewUser);

                // When parsing fails, these stay at 0 and false. A user id of 0 sends control to
                // the failure branch below.
                int.TryParse(userId, out var userIdValue);
                bool.TryParse(isNewUser, out var isNewUserValue);

                // Value is set before the user id check, so a failed result can still carry the
                // token.
                result.Value = new Tuple <string, bool>(token, isNewUserValue);

                if (email != null) {
                    email = WebUtility.UrlDecode(email);
                }
                if (userName != null) {
                    userName = WebUtility.UrlDecode(userName);
                }

                Settings.Username = email;

                if (userIdValue > 0) {

                    // Social sign-in marks the account as not individual, whereas the password
                    // paths set the flag to true.
                    Settings.IsIndividualUserAccountUsed = false;
                    Settings.UserId = userIdValue;

                    using (var userStore = new UserService())
                        await userStore.GetItemAsync(userIdValue);

                    // IsSuccess is set before the device info is sent. If that send throws, the
                    // catch below resets IsSuccess to false.
                    result.IsSuccess = true;

                    using (var userDeviceInfoStore = new UserDeviceInfoService())
                        await userDeviceInfoStore.SendUserDeviceInfoAsync(userIdValue);
                } else {
                    result.Message = message ?? "Ошибка ID пользователя.";
                }
            } catch (OperationCanceledException operationCanceledException) {
                result.IsSuccess = false;
                result.Message = $"Вы не вошли, попробуйте снова...";
            } catch (Exception e) {
                result.IsSuccess = false;
                result.Message = $"{e.Message}";
            }

            return result;
        }

        /// <summary>
        /// Posts an empty form to account/{pingUrl} using a client built from the stored access
        /// token. Any 2xx status counts as success, whatever the body holds.
        /// </summary>
        public async Task<CustomResult<string>> Ping(string pingUrl) {
            var result = new CustomResult<string>();

            try {
                var contentValue = new List<KeyValuePair<string, string>> { };

                var apiEndpoint = $"{Settings.BaseApiEndpoint}/account/{pingUrl}";

                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, apiEndpoint) {
                    Content = new FormUrlEncodedContent(contentValue)
                };

                var httpResponse = await GetHttpClient(Settings.AccessToken).SendAsync(httpRequestMessage);

                var content = await httpResponse.Content.ReadAsStringAsync();

                if (httpResponse.IsSuccessStatusCode) {
                    result.IsSuccess = true;
                    try {
                        // The body is parsed only as a check. A non-JSON body is copied into
                        // Message while IsSuccess stays true.
                        var authResponse = JsonConvert.DeserializeObject<AuthResponse>(content);
                    } catch (Exception) {
                        result.Message = content;
                    }
                } else {
                    // Builds the message from the status enum name, the server's reason phrase and
                    // any body, e.g. "NotFound, Not Found: x".
                    result.Message = $"{httpResponse.StatusCode}, {httpResponse.ReasonPhrase}";
                    if (!string.IsNullOrWhiteSpace(content)) result.Message += $": {content}";
                }

            } catch (Exception e) {
                // Network and other exceptions leave IsSuccess false and carry their text.
                result.Message = e.Message;
            }

            return result;
        }
    }
}
