namespace Garrefen.Mobile.Helpers
{
    /// <summary>
    /// Replace the string with your own connection details trom Azure 
    /// </summary>
    public class AzureConstants
    {
        /// <summary>
        /// The listen key is a placeholder value and has to be replaced.
        /// </summary>
        public const string ListenConnectionString =
            "Endpoint=sb://sellara-hub-ns.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<YOUR_SHARED_ACCESS_KEY>";

        // Get the name from your Azure
        public const string NotificationHubName = "sellara-hub-dev";
    }
}
