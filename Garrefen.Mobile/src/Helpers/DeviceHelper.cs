/*
 * Gathers facts about the current device. GetKind and GetStoreName map Xamarin.Forms' runtime
 * platform name to the DTO platform enum and to a store label. GetDeviceInfoAsync picks a device
 * id from the registered IPlatformHelper, from iOS secure storage or finally from
 * Settings.DeviceId, then fills a UserDeviceInfoDto from Xamarin.Essentials DeviceInfo.
 * GetDeviceInfoValue flattens that DTO into name/value pairs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Garrefen.Dto.Entity;
using Garrefen.Dto.Validation;
using Garrefen.Mobile.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using DevicePlatform = Garrefen.Dto.Validation.DevicePlatform;

namespace Garrefen.Mobile.Helpers
{
    public class DeviceHelper
    {
        public static T OnPlatform<T>(T iOS, T Android, T WinPhone)
        {
            return default(T);
        }

        /// <summary>
        /// Any platform other than iOS, Android and UWP throws, so callers elsewhere must expect an
        /// exception.
        /// </summary>
        public static DevicePlatform GetKind()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return DevicePlatform.Ios;
                case Device.Android:
                    return DevicePlatform.Android;
                case Device.UWP:
                    return DevicePlatform.Uwp;
                default:
                    throw new Exception("Unsupported Device Platform");
            }
        }

        public static string GetStoreName()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return "App Store";
                case Device.Android:
                    return "Google Play";
                case Device.UWP:
                    return "Windows Store";

                // Unlike GetKind, an unknown platform gets a generic label instead of an
                // exception.
                default:
                    return "Store";
            }
        }

        public static async Task<UserDeviceInfoDto> GetDeviceInfoAsync()
        {
            var platformHelper = DependencyService.Get<IPlatformHelper>();
            // Null when no IPlatformHelper is registered; the settings fallback below then
            // supplies the id.
            var deviceId = platformHelper?.GetDeviceId();

            if (Device.RuntimePlatform.Equals(Device.iOS))
            {
                // On iOS the stored value replaces whatever the platform helper returned, so once
                // saved the id stays the same across calls.
                deviceId = await SecureStorage.GetAsync("DeviceId");

                if (string.IsNullOrEmpty(deviceId))
                {
                    var uniqueId = Guid.NewGuid().ToString();
                    try
                    {
                        // A new GUID is saved and used only on a physical device; on a simulator
                        // the id stays empty for the fallback.
                        if (DeviceInfo.DeviceType != DeviceType.Virtual)
                        {
                            await SecureStorage.SetAsync("DeviceId", uniqueId);
                            deviceId = uniqueId;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only an error whose message contains "MissingEntitlement" is swallowed,
                        // which leaves the id empty; any other error, or one with no message, is
                        // rethrown.
                        if ((ex.Message?.IndexOf("MissingEntitlement") ?? -1) < 0)
                        {
                            throw;
                        }
                    }
                }
            }

            // Catches every path that ends without an id, such as no helper, a simulator or a
            // swallowed storage error.
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                deviceId = Settings.DeviceId;
            }
            return new UserDeviceInfoDto
            {
                DeviceId = deviceId,
                Manufacturer = DeviceInfo.Manufacturer,
                Idiom = DeviceInfo.Idiom.ToString(),
                DeviceType = DeviceInfo.DeviceType.ToString(),
                DeviceModel = DeviceInfo.Model,
                OsVersion = DeviceInfo.VersionString,
                Platform = DeviceInfo.Platform.ToString(),
                DeviceName = DeviceInfo.Name
            };
        }

        public static async Task<List<KeyValuePair<string,string>>> GetDeviceInfoValue()
        {
            var deviceInfo = await GetDeviceInfoAsync();

            // Eight pairs in fixed order, each keyed by the DTO property name via nameof.
            var list = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string,string>(nameof(deviceInfo.DeviceModel), deviceInfo.DeviceModel),
                new KeyValuePair<string,string>(nameof(deviceInfo.Manufacturer), deviceInfo.Manufacturer),
                new KeyValuePair<string,string>(nameof(deviceInfo.DeviceName), deviceInfo.DeviceName),
                new KeyValuePair<string,string>(nameof(deviceInfo.OsVersion), deviceInfo.OsVersion),
                new KeyValuePair<string,string>(nameof(deviceInfo.Platform), deviceInfo.Platform),
                new KeyValuePair<string,string>(nameof(deviceInfo.Idiom), deviceInfo.Idiom),
                new KeyValuePair<string,string>(nameof(deviceInfo.DeviceType), deviceInfo.DeviceType),
                new KeyValuePair<string,string>(nameof(deviceInfo.DeviceId), deviceInfo.DeviceId),
            };

            return list;
        }
    }
}
