/*
 * Copies a service account from an environment's Environment.xml into the Active Directory
 * plugin's GlobalVariables.xml. Move reads the UserName and Password from
 * ServiceAccount/Credentials and, only when a user name was found, replaces the plugin's
 * service-account variable Value with a Credentials block. A read failure yields an empty account,
 * so nothing is written. A write failure becomes one generic exception. The plugin file is saved
 * only when the variable's Value was empty, so an account that is already set there is never
 * overwritten.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AM.Data.WellKnown;

namespace PatchWizard.Data.ServiceAccount
{
    internal class ServiceAccountMover
    {
        private const string ServiceAccountXmlElement = "ServiceAccount";
        private const string CredentialsXmlElement = "Credentials";
        private const string UserNameXmlElement = "UserName";
        private const string PasswordXmlElement = "Password";
        private const string VariableXmlElement = "Variable";
        private const string IdXmlElement = "Id";
        private const string ParentIdXmlElement = "ParentId";
        private const string ValueXmlElement = "Value";
        private const string UnableToMoveErrorMessage = "Unable to move service account to AD plugin.";

        /// <summary>
        /// Any missing file, root or element leaves the matching field null, and any exception is
        /// swallowed, so callers get an empty account instead of an error.
        /// </summary>
        private static ServiceAccount ReadServiceAccount(Guid environmentId)
        {
            var serviceAccount = new ServiceAccount();

            try
            {
                var path = $@"{AutomationMachine.Data.Registry.GetCentralPath()}\{environmentId}\config\Environment.xml";
                if (File.Exists(path))
                {
                    var environmentConfigurationDocument = XDocument.Load(path);
                    if (environmentConfigurationDocument.Root != null)
                    {
                        var serviceAccountElement = environmentConfigurationDocument.Root.Element(ServiceAccountXmlElement);
                        if (serviceAccountElement != null)
                        {
                            var credentialsElement = serviceAccountElement.Element(CredentialsXmlElement);
                            if (credentialsElement != null)
                            {
                                var nameElement = credentialsElement.Element(UserNameXmlElement);
                                if (nameElement != null)
                                {
                                    serviceAccount.Username = nameElement.Value;
                                }

                                // The password is read on its own, so an account can have a user
                                // name with a null password.
                                var passwordElement = credentialsElement.Element(PasswordXmlElement);
                                if (passwordElement != null)
                                {
                                    serviceAccount.Password = passwordElement.Value;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return serviceAccount;
        }

        private static void SaveServiceAccountToActiveDirectoryPlugin(Guid environmentId, ServiceAccount serviceAccount)
        {
            try
            {
                var path = $@"{AutomationMachine.Data.Registry.GetCentralPath()}\{environmentId}\config\plugins\{WellKnown.Plugins.ActiveDirectory.Id}\GlobalVariables.xml";
                if (File.Exists(path))
                {
                    var globalVariablesXmlDocument = XDocument.Load(path);
                    if (globalVariablesXmlDocument.Root != null)
                    {
                        // Takes the first Variable whose Id and ParentId match the service-account
                        // variable and the plugin id. A non-GUID Id or ParentId throws here and is
                        // reported through the generic message below.
                        var serviceAccountVariableElement = (from item in globalVariablesXmlDocument.Root.Elements(VariableXmlElement)
                            let idElement = item.Element(IdXmlElement)
                            let parentIdElement = item.Element(ParentIdXmlElement)
                            where idElement != null && parentIdElement != null && new Guid(idElement.Value) == WellKnown.Plugins.ActiveDirectory.ServiceAccountVariable.Id && new Guid(parentIdElement.Value) == WellKnown.Plugins.ActiveDirectory.Id
                            select item)
                            .FirstOrDefault();

                        if (serviceAccountVariableElement != null)
                        {
                            var valueElement = serviceAccountVariableElement.Element(ValueXmlElement);
                            // Only an empty Value is replaced; a Value with any text or child
                            // elements is left as it is.
                            if (valueElement != null && valueElement.Value == string.Empty)
                            {
                                // The new element is added before the old one is removed, so Value
                                // keeps its position among the variable's children.
                                valueElement.AddAfterSelf(GetValueAsXmlElement(serviceAccount));
                                valueElement.Remove();
                                globalVariablesXmlDocument.Save(path);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The original exception is dropped, so callers see only this message. A missing
                // plugin file or variable is not an error and returns quietly.
                throw new Exception(UnableToMoveErrorMessage);
            }
        }

        private static XElement GetValueAsXmlElement(ServiceAccount serviceAccount)
        {
            // Builds the same Credentials/UserName/Password layout that ReadServiceAccount reads,
            // wrapped in Value. A null password gives an empty Password element.
            return new XElement(ValueXmlElement,
                new XElement(CredentialsXmlElement,
                    new XElement(UserNameXmlElement, serviceAccount.Username),
                    new XElement(PasswordXmlElement, serviceAccount.Password)));
        }

        public static void Move(Guid environmentId)
        {
            var serviceAccount = ReadServiceAccount(environmentId);

            // IsEmpty looks only at Username, so an account with a name and no password is still
            // moved.
            if (!serviceAccount.IsEmpty)
            {
                SaveServiceAccountToActiveDirectoryPlugin(environmentId, serviceAccount);
            }
        }
    }
}
