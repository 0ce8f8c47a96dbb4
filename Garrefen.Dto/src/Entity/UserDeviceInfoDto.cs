namespace Garrefen.Dto.Entity
{
    /// <summary>
    /// The device a user signs in from, as DeviceHelper reads it.
    /// </summary>
    public class UserDeviceInfoDto
    {
        public int UserId { get; set; }
        public string DeviceId { get; set; }
        public string Manufacturer { get; set; }
        public string Idiom { get; set; }
        public string DeviceType { get; set; }
        public string DeviceModel { get; set; }
        public string OsVersion { get; set; }
        public string Platform { get; set; }
        public string DeviceName { get; set; }
    }
}
