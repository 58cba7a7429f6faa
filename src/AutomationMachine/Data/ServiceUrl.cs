/*
 * Builds service endpoint URLs from a base address stored in the HKLM product key. Most getters
 * resolve the relative segment AMServices against that base and then append a service path.
 * GetDataPortalUrl appends to the base directly, and GetDataPortalServiceAddress returns a fixed
 * localhost URL without reading the registry. Each call reads the registry again.
 */
using System;
using Microsoft.Win32;

namespace AutomationMachine.Data
{
    public static class ServiceUrl
    {
        //CONFIGURATION
        private const string RegistryPathToCentralShare =
            @"HKEY_LOCAL_MACHINE\Software\Automation Machine";
        private const string RootServiceAddress = "AMServices";
        private const string CountReportingService =
            "AMUsageReportingService.svc/AMUserCountReportingService";
        private const string UsageReportingService =
            "AMUsageReportingService.svc/AMUsageReportingService";

        //FILE SERVICE
        private const string FileService = "AMFileService.svc";

        //LICENSING SERVICE
        private const string LicensingService = "AMLicensingService.svc";

        //SYNC SERVICE
        private const string SyncServiceName = "AMSyncService";
        private const string ServiceBaseAddressRegistryKey = "ServiceBaseAddress";
        private const string ServiceBaseAddressRegistryDefaultValue = "ServiceBaseAddress";

        //DATAPORTAL SERVICE
        private const string DataPortalServiceName = "DataPortalService/";

        /// <summary>
        /// The stored value must be an absolute URI. If the value is absent, its default string is
        /// used, and new Uri throws UriFormatException on it. If the key itself is missing,
        /// GetValue returns null and ToString throws.
        /// </summary>
        internal static Uri GetBaseAddress()
        {
            var serviceBaseAddress = Microsoft.Win32.Registry.GetValue(
                RegistryPathToCentralShare,
                ServiceBaseAddressRegistryKey,
                ServiceBaseAddressRegistryDefaultValue);

            return new Uri(serviceBaseAddress.ToString());
        }

        public static string GetUmbrellaServiceAddress()
        {
            var serviceBaseAddress = GetBaseAddress();

            var umbrellaServiceAddress = new Uri(serviceBaseAddress, RootServiceAddress);

            return umbrellaServiceAddress.ToString();
        }

        public static string GetCountReportingServiceAddress()
        {
            var umbrellaServiceAddress = GetUmbrellaServiceAddress();

            return $"{umbrellaServiceAddress}/{CountReportingService}";
        }
        public static string GetUsageReportingService()
        {
            var umbrellaServiceAddress = GetUmbrellaServiceAddress();

            return $"{umbrellaServiceAddress}/{UsageReportingService}";
        }

        public static string GetFileServiceUrl()
        {
            var umbrellaServiceAddress = GetUmbrellaServiceAddress();

            return $"{umbrellaServiceAddress}/{FileService}";
        }

        public static string GetDataPortalUrl()
        {
            return $"{GetBaseAddress()}{DataPortalServiceName}";
        }
        public static string GetLicensingServiceUrl()
        {
            var umbrellaServiceAddress = GetUmbrellaServiceAddress();

            return $"{umbrellaServiceAddress}/{LicensingService}";
        }
        public static string GetSyncServiceBaseAddress()
        {
            var umbrellaServiceAddress = GetUmbrellaServiceAddress();

            return $"{umbrellaServiceAddress}/{SyncServiceName}";
        }

        public static string GetFullSyncServiceAddress(Guid environmentId)
        {
            // The Guid is written in its default hyphenated form, for example
            // .../AMServices/AMSyncService/xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx.
            return $"{GetSyncServiceBaseAddress()}/{environmentId}";
        }

        public static string GetDataPortalServiceAddress()
        {
            return $"http://localhost:8080/dataPortalService";
        }
    }
}
