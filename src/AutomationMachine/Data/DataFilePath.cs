using System;
using System.IO;
using System.Security.AccessControl;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace AutomationMachine.Data
{
    /// <summary>
    /// Path format strings under the central share. {0} is normally the central path and {1} the
    /// environment name.
    /// </summary>
    public static class DataFilePath
    {
        #region String Formats
        /// <summary>
        /// File name of the action item template invocation PowerShell script.
        /// </summary>
        public const string ACTION_ITEM_TEMPLATE_INVOCATION_SCRIPT_NAME =
            "Invoke-ActionItem.ps1";

        /// <summary>
        /// File name of the action item template definition XML file.
        /// </summary>
        public const string ACTION_ITEM_TEMPLATE_XML_NAME =
            "Template.xml";

        /// <summary>
        /// Format string for the action item templates definition directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string ACTION_ITEM_TEMPLATES_DIRECTORY =
            @"{0}\{1}\config\actionitems";

        /// <summary>
        /// Format string for the auditing directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string AUDITING_DIRECTORY =
            @"{0}\{1}\auditing";

        /// <summary>
        /// Format string for the auditing record XML, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Guid based name of record.
        /// </summary>
        public const string AUDITING_RECORD_XML =
            @"{0}\{1}\auditing\{2}.xml";

        /// <summary>
        /// Format string for the configuration directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string CONFIG_DIRECTORY =
            @"{0}\{1}\config";


        /// <summary>
        /// Format string for the communication notifications directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string NOTIFICATIONS_DIRECTORY =
            @"{0}\{1}\monitoring\Notifications";

        /// <summary>
        /// Format string for target layer configuration directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string CONFIGURATION_CATEGORIES_DIRECTORY =
            @"{0}\{1}\config\categories";

        /// <summary>
        /// Format string for the collections configuration directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string COLLECTIONS_DIRECTORY =
            @"{0}\{1}\config\collections";

        /// <summary>
        /// Format string for the files configuration directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string FILES_DIRECTORY =
            @"{0}\{1}\config\files";

        /// <summary>
        /// Format string for the filters configuration directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string FILTERS_DIRECTORY =
            @"{0}\{1}\config\filters";

        /// <summary>
        /// Format string for the user layers directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string USER_TARGETED_LAYER_DIRECTORY =
            @"{0}\{1}\config\usertargetedlayers";

        /// <summary>
        /// Format string for the user targeted layer file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of user targeted layer.
        /// </summary>
        public const string USER_TARGETED_LAYER_XML =
            @"{0}\{1}\config\usertargetedlayers\{2}.xml";

        /// <summary>
        /// Format string for the layers configuration directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string LAYERS_DIRECTORY =
            @"{0}\{1}\config\layers";

        /// <summary>
        /// Format string for the package category configuration directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string PACKAGE_CATEGORIES_DIRECTORY =
            @"{0}\{1}\config\packagecategories";

        /// <summary>
        /// Format string for the packages configuration directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string PACKAGES_DIRECTORY =
            @"{0}\{1}\config\packages";

        /// <summary>
        /// Format string for the plugins configuration directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string PLUGINS_DIRECTORY =
            @"{0}\{1}\config\plugins";

        /// <summary>
        /// Format string for the computers configuration directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string COMPUTERS_DIRECTORY =
            @"{0}\{1}\config\systems";

        /// <summary>
        /// Format string for a configuration category file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => File name.
        /// </summary>
        public const string CONFIGURATION_CATEGORY_XML =
            @"{0}\{1}\config\categories\{2}.xml";

        /// <summary>
        /// Format string for a package configuration category file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of package.
        /// {3} => Name of action item.
        /// </summary>
        public const string ACTION_ITEM_VARIABLE_FILTERS_XML =
            @"{0}\{1}\config\packages\{2}\AI\{3}\Filters.xml";

        /// <summary>
        /// Format string for the action item file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of package.
        /// {3} => GUID of Action Item to identify.
        /// </summary>
        public const string ACTION_ITEM_XML =
            @"{0}\{1}\config\packages\{2}\AI\{3}\ActionItem.xml";

        /// <summary>
        /// Format string for a originated action item directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of package.
        /// {3} => Name of action item.
        /// Example: (ACTION_ITEM_DIRECTORY + "\" + ACTION_ITEM_XML_NAME)
        /// </summary>
        public const string ACTION_ITEM_DIRECTORY =
            @"{0}\{1}\config\packages\{2}\AI\{3}";

        /// <summary>
        /// Format string for a originated action items directory, token parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of package.
        /// </summary>
        public const string ACTION_ITEMS_DIRECTORY =
            @"{0}\{1}\config\packages\{2}\AI";

        /// <summary>
        /// Format string for an action item file name.
        /// </summary>
        public const string ACTION_ITEM_XML_NAME =
            "ActionItem.xml";

        /// <summary>
        /// Format string for an action items file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => GUID of Action to.
        /// </summary>
        public const string ACTIONS_XML =
            @"{0}\{1}\config\actions\{2}.xml";

        /// <summary>
        /// Format string for the actions directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => GUID of Action to.
        /// </summary>
        public const string ACTIONS_VIEW_DIRECTORY =
            @"{0}\{1}\config\actions\{2}";

        /// <summary>
        /// Format string for a collection definition file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => File name.
        /// </summary>
        public const string COLLECTION_XML =
            @"{0}\{1}\config\collections\{2}.xml";


        /// <summary>
        /// Format string for a client status file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Guid name of computer.
        /// </summary>
        public const string COMPUTER_XML =
            @"{0}\{1}\config\systems\{2}.xml";

        /// <summary>
        /// Format string for a computer status directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Guid name of computer.
        /// </summary>
        public const string COMPUTER_STATUS_DIRECTORY =
            @"{0}\{1}\monitoring\systems\{2}\status";

        /// <summary>
        /// Format string for a computer status file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Guid name of computer.
        /// {3} => File name.
        /// </summary>
        public const string COMPUTER_STATUS_FILE =
            @"{0}\{1}\monitoring\systems\{2}\status\{3}.xml";

        /// <summary>
        /// Format string for a computer errors directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Guid name of computer.
        /// </summary>
        public const string COMPUTER_ERRORS_DIRECTORY =
            @"{0}\{1}\monitoring\systems\{2}\errors";

        /// <summary>
        /// Format string for a computer errors file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Guid name of computer.
        /// {3} => File name.
        /// </summary>
        public const string COMPUTER_ERRORS_FILE =
            @"{0}\{1}\monitoring\systems\{2}\errors\{3}.xml";

        /// <summary>
        /// Format string for a client information file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Guid name of computer.
        /// </summary>
        public const string COMPUTER_INFO_DIRECTORY =
            @"{0}\{1}\monitoring\systems\{2}";

        /// <summary>
        /// Format string for the computers status directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string COMPUTERS_STATUS_DIRECTORY =
            @"{0}\{1}\monitoring\systems";

        /// <summary>
        /// Format string for the computers logging directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Guid name of computer.
        /// </summary>
        public const string COMPUTERS_LOG_DIRECTORY =
            @"{0}\{1}\logging\systems\{2}";

        /// <summary>
        /// Format string for the environment logging directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string ENVIRONMENT_LOG_DIRECTORY =
            @"{0}\{1}\logging\systems";

        /// <summary>
        /// Format string for the AM environment settings file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string ENVIRONMENT_XML =
            @"{0}\{1}\config\Environment.xml";

        /// <summary>
        /// Format string for the AM environments directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// </summary>
        public const string ENVIRONMENTS_DIRECTORY =
            @"{0}";

        /// <summary>
        /// Format string for a specific AM environment directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string ENVIRONMENT_DIRECTORY =
            @"{0}\{1}";

        /// <summary>
        /// Format string for the event maps directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string EVENTMAP_DIRECTORY =
            @"{0}\{1}\config\eventmaps";

        /// <summary>
        /// Format string for an event maps file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => event map GUID.
        /// </summary>
        public const string EVENTMAP_XML =
            @"{0}\{1}\config\eventmaps\{2}\EventMap.xml";

        /// <summary>
        /// Format string for an event map file name.
        /// </summary>
        public const string EVENTMAP_XML_NAME =
            "EventMap.xml";

        /// <summary>
        /// Format string for an events directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string EVENTS_DIRECTORY =
            @"{0}\{1}\config\events";

        /// <summary>
        /// Format string for the specific events file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string EVENTS_XML =
            @"{0}\{1}\config\events\Events.xml";

        /// <summary>
        /// Format string for the filter definition file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => File name.
        /// </summary>
        public const string FILTER_XML =
            @"{0}\{1}\config\filters\{2}.xml";

        /// <summary>
        /// Format string for a target layer definition file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => File name.
        /// </summary>
        public const string LAYER_XML =
            @"{0}\{1}\config\layers\{2}.xml";

        /// <summary>
        /// Format string for the license management directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string LICENSE_DIRECTORY =
            @"{0}\{1}\config";

        /// <summary>
        /// Format string for the package category definition file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => File name.
        /// </summary>
        public const string PACKAGE_CATEGORY_XML =
            @"{0}\{1}\config\packagecategories\{2}.xml";

        /// <summary>
        /// Format string for the package global variables file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of package.
        /// </summary>
        public const string PACKAGE_GLOBAL_VARIABLES_XML =
            @"{0}\{1}\config\packages\{2}\GlobalVariables.xml";

        /// <summary>
        /// Format string for the package private variables file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of package.
        /// </summary>
        public const string PACKAGE_PRIVATE_VARIABLES_XML =
            @"{0}\{1}\config\packages\{2}\PrivateVariables.xml";

        /// <summary>
        /// Format string for the package template file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Package template name.
        /// </summary>
        public const string PACKAGE_TEMPLATE_XML =
            @"{0}\{1}\config\Packages\templates\{2}.xml";

        /// <summary>
        /// Format string for a package configuration category file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of package.
        /// </summary>
        public const string PACKAGE_VARIABLE_FILTERS_XML =
            @"{0}\{1}\config\packages\{2}\VariableFilters.xml";

        /// <summary>
        /// Format string for a package configuration category file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of package.
        /// </summary>
        public const string PACKAGE_VARIABLES_XML =
            @"{0}\{1}\config\packages\{2}\Variables.xml";

        /// <summary>
        /// Format string for a package definition file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of package.
        /// </summary>
        public const string PACKAGE_XML =
            @"{0}\{1}\config\packages\{2}\Package.xml";

        /// <summary>
        /// Format string for the DTAP chains directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// Example file path: AM Central Path\DTAP
        /// </summary>
        public const string DTAP_CHAINS_DIRECTORY =
           @"{0}\DTAP";

        /// <summary>
        /// Format string for a DTAP chains file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => DTAP chain GUID
        /// Example file path: AM Central Path\DTAP\{DTAP_CHAIN_GUID}.xml 
        /// </summary>
        public const string DTAP_CHAINS_XML =
           @"{0}\DTAP\{1}.xml";

        /// <summary>
        /// Format string for a media directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// </summary>
        public const string IMPORTED_MEDIAS_DIRECTORY =
           @"{0}\media";
        /// <summary>
        /// Path.Combine keeps the "{0}" token, so this is still a format string:
        /// "{0}\media\MediaConfig.xml".
        /// </summary>
        public static readonly string MediaConfigXmlPath = Path.Combine(IMPORTED_MEDIAS_DIRECTORY, "MediaConfig.xml");
        /// <summary>
        /// Format string for a main configuration file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// </summary>
        public const string CONFIG_XML =
            @"{0}\config.xml";

        /// <summary>
        /// Format string for the location of an imported file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Guid file name.
        /// {3} => Extension.
        /// {4} => Archive file extension.
        /// </summary>
        public const string IMPORTED_FILE_PATH =
            @"{0}\{1}\config\files\{2}.{3}{4}";

        /// <summary>
        /// Format string for the location of an imported file , token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Package Name.
        /// {3} => Guid file name.
        /// {4} => Extension.
        /// {5} => Archive file extension.
        /// </summary>
        public const string IMPORTED_FILE_PATH_IN_PACKAGE =
            @"{0}\{1}\config\packages\{2}\Files\{3}.{4}{5}";

        /// <summary>
        /// Format string for the imported files directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string IMPORTED_FILES_DIRECTORY =
            @"{0}\{1}\config\files";

        /// <summary>
        /// Format string for the imported files directory in a package, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Package Name.
        /// </summary>
        public const string IMPORTED_FILES_DIRECTORY_IN_PACKAGE =
            @"{0}\{1}\config\packages\{2}\Files";

        /// <summary>
        /// Format string for the location of an imported folder, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of imported folder.
        /// {3} => Ticks of imported folder.
        /// </summary>
        public const string IMPORTED_FOLDER_PATH =
            @"{0}\{1}\config\files\{2}.{3}.zip";

        /// <summary>
        /// Format string for the location of an imported folder in package, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Package Name.
        /// {3} => Name of imported folder.
        /// {4} => Ticks of imported folder.
        /// </summary>
        public const string IMPORTED_FOLDER_PATH_IN_PACKAGE =
            @"{0}\{1}\config\packages\{2}\Files\{3}.{4}.zip";

        /// <summary>
        /// Format string for a plugins global variables file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of plugin.
        /// </summary>
        public const string PLUGIN_GLOBAL_VARIABLES_XML =
            @"{0}\{1}\config\plugins\{2}\GlobalVariables.xml";

        /// <summary>
        /// Format string for a plugins private variables file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of plugin.
        /// </summary>
        public const string PLUGIN_PRIVATE_VARIABLES_XML =
            @"{0}\{1}\config\plugins\{2}\PrivateVariables.xml";

        /// <summary>
        /// Format string for a remote plugins configuration category file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of plugin.
        /// </summary>
        public const string PLUGIN_VARIABLE_FILTERS_XML =
            @"{0}\{1}\config\plugins\{2}\VariableFilters.xml";

        /// <summary>
        /// Format string for a plugins configuration category file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of plugin.
        /// </summary>
        public const string PLUGIN_VARIABLES_XML =
            @"{0}\{1}\config\plugins\{2}\Variables.xml";

        /// <summary>
        /// Format string for a remote plugins definition file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Name of plugin.
        /// </summary>
        public const string PLUGIN_XML =
            @"{0}\{1}\config\plugins\{2}\Plugin.xml";

        /// <summary>
        /// Format string for the local log directory, replace token if environment variable is not desired. e.g. for an application service running under a specific user this variable cannot be used.
        /// {0} => Local AppData Folder e.g. C:\ProgramData.
        /// </summary>
        public const string LOCAL_LOG_DIRECTORY =
            @"{0}\Automation Machine\Logging";

        /// <summary>
        /// Format string for the remote share, there must be a share having the same name with C$ postfixed which must point to the root location (C:\)
        /// {0} => Computer Name.
        /// </summary>
        public const string REMOTE_LOCAL_SHARE =
            @"\\{0}\C$\ProgramData\Automation Machine";

        /// <summary>
        /// Format string for the remote share, there must be a share having the same name with C$ postfixed which must point to the root location (C:\)
        /// {0} => Computer Name.
        /// </summary>
        public const string REMOTE_LOG_DIRECTORY =
            @"\\{0}\C$\ProgramData\Automation Machine\Logging";

        /// <summary>
        /// Format string for the user count file, token replacement parameters are:
        /// {0} => AM Central Path.
        /// </summary>
        public const string USER_COUNT_FILE_PATH =
            @"{0}\licensing.info";

        /// <summary>
        /// Format string for usage reporting directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// </summary>
        public const string USAGE_REPORTING_DIRECTORY =
            @"{0}\Usage Reporting";

        /// <summary>
        /// Format string for the usage reporting SQLite database directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// </summary>
        public const string USAGE_REPORTING_DATABASE_DIRECTORY =
            @"{0}\db";

        /// <summary>
        /// String for the usage reporting directory name.
        /// </summary>
        public const string USAGE_REPORTING_DIRECTORY_NAME = "Usage Reporting";

        /// <summary>
        /// String for the usage reporting database directory name.
        /// </summary>
        public const string USAGE_REPORTING_DATABASE_DIRECTORY_NAME = "db";

        /// <summary>
        /// Format string for the usage reporting File, token replacement parameters are:
        /// {0} => Database Directory.
        /// </summary>
        public const string USAGE_REPORTING_DATABASE_FILE = @"{0}\db\UsageReporting.db";
        /// <summary>
        /// Format string for the usage reporting File, token replacement parameters are:
        /// {0} => Database Directory.
        /// </summary>
        public const string USAGE_REPORTING_DATABASE_DEMO_FILE = @"{0}\db\Demo.db";

        /// <summary>
        /// Format string for a year and month usage reporting directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => Year.
        /// {2} => Month.
        /// </summary>
        public const string USAGE_REPORTING_YEAR_MONTH_DIRECTORY =
            @"{0}\Usage Reporting\{1}-{2}";

        /// <summary>
        /// Format string for a usage reporting day log of information, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => Year.
        /// {2} => Month.
        /// {3} => Day.
        /// </summary>
        public const string USAGE_REPORTING_DAY_XML =
            @"{0}\Usage Reporting\{1}-{2}\{3}.xml";

        /// <summary>
        /// Format string for usage reporting showcase directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// </summary>
        public const string USAGE_REPORTING_SHOWCASE_DIRECTORY =
            @"{0}\Usage Reporting\Showcase";

        /// <summary>
        /// Format string for a year and month usage reporting showcase directory, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => Year.
        /// {2} => Month.
        /// </summary>
        public const string USAGE_REPORTING_SHOWCASE_YEAR_MONTH_DIRECTORY =
            @"{0}\Usage Reporting\Showcase\{1}-{2}";

        /// <summary>
        /// Format string for a usage reporting showcase day log of information, token replacement parameters are:
        /// {0} => AM Central Path.
        /// {1} => Year.
        /// {2} => Month.
        /// {3} => Day.
        /// </summary>
        public const string USAGE_REPORTING_SHOWCASE_DAY_XML =
            @"{0}\Usage Reporting\Showcase\{1}-{2}\{3}.xml";

        /// <summary>
        /// Project name of the Web Portal.
        /// </summary>
        public const string WEB_PORTAL_PROJECT_NAME =
            "AM.Web";

        /// <summary>
        /// Root folder where the Web Portal is being deployed.
        /// </summary>
        public const string WEB_PORTAL_DIRECTORY =
            @"{0}\Web";

        /// <summary>
        /// Full .NET package deployment folder path.
        /// </summary>
        public const string WEB_PORTAL_DEPLOYED_PACKAGE_DIRECTORY =
            @"{0}\Web\approot\packages\AM.Web";

        /// <summary>
        /// The registry key of AM configuration.
        /// </summary>
        public const string REGISTRY_KEY_ROOT =
            @"HKEY_LOCAL_MACHINE\Software\Automation Machine";

        /// <summary>
        /// The registry key of AM configuration without path root (HKLM).
        /// </summary>
        public const string REGISTRY_KEY_ROOT_WITHOUT_HIVE =
            @"Software\Automation Machine";

        /// <summary>
        /// The registry key name of AM configuration.
        /// </summary>
        public const string REGISTRY_KEY_ROOT_NAME =
            @"Automation Machine";

        /// <summary>
        /// AM Local Path registry value.
        /// </summary>
        public const string REGISTRY_VALUE_LOCAL_PATH =
            "AMLocalPath";

        /// <summary>
        /// AM Central Path registry value.
        /// </summary>
        public const string REGISTRY_VALUE_CENTRAL_PATH =
            "AMCentralPath";

        /// <summary>
        /// AM Environment registry value.
        /// </summary>
        public const string REGISTRY_VALUE_ENVIRONMENT =
            "AMEnvironment";

        /// <summary>
        /// AM Install Path registry value.
        /// </summary>
        public const string REGISTRY_VALUE_INSTALL_PATH =
            "InstallPath";

        /// <summary>
        /// Registry key for Machine Status value.
        /// </summary>
        public const string REGISTRY_SUBKEY_STATUS =
            "Status";

        /// <summary>
        /// Registry key value for System Event value.
        /// </summary>
        public const string REGISTRY_VALUE_SYSTEM_EVENT =
            "SystemEvent";

        /// <summary>
        /// Registry key for last collection id.
        /// </summary>
        public const string REGISTRY_COLLECTION_ID =
            "AMCollectionID";

        /// <summary>
        /// Registry key value for Tracking Subkey.
        /// </summary>
        public const string REGISTRY_SUBKEY_TRACKING =
            "Tracking";

        /// <summary>
        /// Registry value for reboot needed.
        /// </summary>
        public const string REGISTRY_VALUE_IS_REBOOT_NEEDED =
            "RebootNeeded";

        /// <summary>
        /// Format string for AM admin API binaries
        /// </summary>
        public const string ADMIN_API_BINARY = @"{0}\{1}\bin\modules\admin\AutomationMachine.Data.dll";

        /// <summary>
        /// Format string for AM executable
        /// </summary>
        public const string ADMIN_CONSOLE_EXECUTABLE = @"{0}\{1}\bin\Automation Machine.exe";

        /// <summary>
        /// Format string for AM admin api powershell module
        /// </summary>
        public const string ADMIN_MODULE_PATH = @"{0}\{1}\bin\modules\admin\Automation Machine.psm1";

        /// <summary>
        /// Format string for the AM GUI.
        /// </summary>
        public const string ADMIN_CONSOLE_DIRECTORY = @"{0}\{1}\bin";

        /// <summary>
        /// AM User Count Task Path.
        /// </summary>
        public const string AM_USER_COUNT_TASK_PATH = @"%windir%\System32\Tasks\Automation Machine\Automation Machine User Count";

        /// <summary>
        /// Format string for app usage report xml file names.
        /// </summary>
        public const string APP_USAGE_REPORT_XML = @"{0}\DTAP\{1}_AppReport.xml";
        /// <summary>
        /// Format string for the default app usage report xml file name.
        /// </summary>
        public const string APP_USAGE_REPORT_DEFAULT_XML = @"{0}\AppReport_Default.xml";

        /// <summary>
        /// Format string for location of maintenance directory per collection, token replacement:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Collection Guid Id. 
        /// </summary>
        public const string MAINTENANCE_COLLECTION_DIRECTORY = @"{0}\{1}\monitoring\maintenance\{2}";

        /// <summary>
        /// Format string for location of maintenance directory per client, token replacement:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// {2} => Collection Guid Id.
        /// {3} => Client Guid Id. 
        /// </summary>
        public const string MAINTENANCE_COMPUTER_DIRECTORY = @"{0}\{1}\monitoring\maintenance\{2}\{3}";

        /// <summary>
        /// Format string for location of image deployment directory, , token replacement:
        /// {0} => AM Central Path.
        /// {1} => AM Environment.
        /// </summary>
        public const string IMAGE_DEPLOYMENT_DIRECTORY = @"{0}\{1}\imagedeployment";
        #endregion

        #region Members
        /// <summary>
        /// Gets the ProgramData folder of an environment.
        /// </summary>
        /// <param name="computerName">Name of computer to fetch data path off of.</param>
        /// <returns>If empty, this method does not have permissions to fetch the remote registry, and we should avoid fetching files from the remote file share.</returns>
        private static string GetAppDataPath(string computerName)
        {
            // Returns empty on any failure, including access denied or an unreachable host,
            // because all exceptions are swallowed.
            string appData = "";

            try
            {
                // Reads the remote machine's Common AppData (ProgramData) location from the
                // Explorer shell folders key. Both keys are disposed.
                using (var baseKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, computerName))
                using (var remoteKey = baseKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadKey))
                {
                    if (remoteKey != null)
                    {
                        appData = (string)remoteKey.GetValue("Common AppData", string.Empty);
                    }
                }
            }
            catch (Exception)
            {
            }
            return appData;
        }

        /// <summary>
        /// Gets logging directory of an endpoint by using the admin share e.g. \\localhost\C$\ProgramData\Automation Machine
        /// </summary>
        /// <remarks>Replace machine name with localhost for relative pathing.</remarks>
        /// <param name="computerName">Name of system.</param>
        /// <returns>Path for an endpoint.</returns>
        public static async Task<string> GetLoggingFolder(string computerName)
        {
            var appData = await Task.Run(() => GetAppDataPath(computerName));
            // Empty means no remote registry access, so callers should not go on to the file
            // share.
            if (string.IsNullOrEmpty(appData))
            {
                return string.Empty;
            }

            // Turns a drive path into an admin-share path, e.g. host with C:\ProgramData gives
            // \\host\C$\ProgramData.
            var windowsAppData = $@"\\{computerName}\{
                appData.Replace(':', '$')}";

            // The result is \\host\C$\ProgramData\Automation Machine\Logging.
            return string.Format(LOCAL_LOG_DIRECTORY, windowsAppData);

        }

        public static string GetServersidePathToDb(string dbFileName)
        {
            var centralPath = Registry.GetCentralPath();
            // An empty central path yields "\db\name", which is rooted at the current drive.
            return $@"{centralPath}\db\" + dbFileName;
        }
        #endregion
    }
}
