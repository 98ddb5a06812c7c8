using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.ServiceModel.Channels;
using System.Web;

namespace Library.Data.Api.Http
{
    ///<summary>
    /// Helpers for filtering requests by IP address
    ///</summary>
    public static class IPFilterHelpers
    {

        /// <summary>
        /// Gets the ip.
        /// </summary>
        public static string GetIP(this HttpRequestMessage requestMessage)
        {
            // Web-hosted requests carry MS_HttpContext and take the address from
            // HttpContext.Current; self-hosted requests use the remote endpoint property instead.
            if (requestMessage.Properties.ContainsKey("MS_HttpContext"))
            {
                return HttpContext.Current != null ? HttpContext.Current.Request.UserHostAddress : "No IP Address found.";

            }
            else if (requestMessage.Properties.ContainsKey(RemoteEndpointMessageProperty.Name))
            {
                var prop = (RemoteEndpointMessageProperty)requestMessage.Properties[RemoteEndpointMessageProperty.Name];
                // When no address is found, the placeholder text is compared like an address. It
                // matches no whitelist entry, so the request is rejected when a whitelist is set
                // and allowed when only a blacklist is set.
                return prop != null ? prop.Address : "No IP Address found.";
            }
            else
                return "No IP Address found.";
        }

        /// <summary>
        /// Returns true if the request is allowed and the request should be completed; if false the request will not be processed
        /// </summary>
        public static bool AllowIP(this HttpRequestMessage request)
        {
            var whiteIPAddresses = ConfigurationManager.AppSettings["WhiteListedIPAddresses"];

            //Assume the request is valid until the white list and blackList are verified
            bool isValid = true;


            //If there is a white list of IP addresses last for this request and verify that the IP address matches otherwise reject the request
            if (!string.IsNullOrEmpty(whiteIPAddresses))
            {
                var whiteIPAddressList = whiteIPAddresses.Split(',').ToList<string>();
                var ipAddressString = GetIP(request);

                //Check if the requesting IP address is in the whiteIPAddressList
                bool isAllowed = whiteIPAddressList.Where(a => a.Trim().Equals(ipAddressString, System.StringComparison.InvariantCultureIgnoreCase)).Any();
                isValid = isValid && isAllowed;
            }


            //Check the black list
            var blackIPAddresses = ConfigurationManager.AppSettings["BlackListedIPAddresses"];

            //If there is a black list of IP addresses last for this request and verify that the IP address does not match otherwise reject the request
            if (!string.IsNullOrEmpty(blackIPAddresses))
            {
                var blackIPAddressList = blackIPAddresses.Split(',').ToList<string>();
                var ipAddressString = GetIP(request);

                //Check if the requesting IP address is in the blackIPAddressList
                bool isBlackListed = blackIPAddressList.Where(a => a.Trim().Equals(ipAddressString, System.StringComparison.InvariantCultureIgnoreCase)).Any();
                // The blacklist is checked even after a whitelist match, so an address listed in
                // both is rejected.
                isValid = isValid && !isBlackListed;
            }
            return isValid;

        }
    }
}
