using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The sensitive values and passwords of an entry (the string properties of the entry and of its parts named ...Password, or ...Passphrase, ...Secret, ...SecretKey),
    /// encrypted each with the key of its kind. An encrypted value is kept as a JSON <see cref="SensitiveProperty"/> naming the entry whose key encrypts it.
    /// </summary>
    public partial class Connection
    {
        #region Methods
        public static SensitiveProperty LoadSensitivePropertyFromValue(string value)
        {
            if (!string.IsNullOrEmpty(value) && value.TrimStart().StartsWith("{", StringComparison.Ordinal))
            {
                try
                {
                    var property = JsonManager.LoadObjectFromString<SensitiveProperty>(value);
                    if (property != null && property.Data != null)
                    {
                        return property;
                    }
                }
                catch (Newtonsoft.Json.JsonException)
                {
                }
            }

            return new SensitiveProperty { Data = value };
        }

        public void DecryptPasswords(byte[] key)
        {
            this.DecryptOwn(SensitivePropertyType.Password, key);
        }

        public void DecryptSensitives(byte[] key)
        {
            this.DecryptOwn(SensitivePropertyType.Sensitive, key);
        }

        public string DecryptForeignSensitiveOrPassword(SensitiveProperty sensitiveProperty, byte[] key)
        {
            return Managed.DecryptWithKeyAsUtf8String(sensitiveProperty.Data, key);
        }

        public void EncryptPasswords(byte[] key)
        {
            this.EncryptOwn(SensitivePropertyType.Password, key);
        }

        public void EncryptSensitives(byte[] key)
        {
            this.EncryptOwn(SensitivePropertyType.Sensitive, key);
        }

        public IEnumerable<SensitivePropertyDefinition> GetForeignSensitivePropertyDefinitions(SensitivePropertyType type)
        {
            return this.GetSensitivePropertyDefinitions(type).Where(d => d.Value.IsEncrypted() && !this.IsOwn(d.Value)).ToList();
        }

        public bool IsAnyPasswordEncrypted()
        {
            return this.GetSensitivePropertyDefinitions(SensitivePropertyType.Password).Any(d => d.Value.IsEncrypted() && this.IsOwn(d.Value));
        }

        public bool IsAnySensitiveEncrypted()
        {
            return this.GetSensitivePropertyDefinitions(SensitivePropertyType.Sensitive).Any(d => d.Value.IsEncrypted() && this.IsOwn(d.Value));
        }

        public void PreparePasswords()
        {
            this.PrepareOwn(SensitivePropertyType.Password);
        }

        public void PrepareSensitives()
        {
            this.PrepareOwn(SensitivePropertyType.Sensitive);
        }

        public void SetSensitivePropertyValueFromString(SensitivePropertyDefinition definition, string value)
        {
            definition.Property.SetValue(definition.Owner, value, null);
        }

        private void DecryptOwn(SensitivePropertyType type, byte[] key)
        {
            if (key == null)
            {
                return;
            }

            foreach (var definition in this.GetSensitivePropertyDefinitions(type).Where(d => d.Value.IsEncrypted() && this.IsOwn(d.Value)))
            {
                this.SetSensitivePropertyValueFromString(definition, Managed.DecryptWithKeyAsUtf8String(definition.Value.Data, key));
            }
        }

        private void EncryptOwn(SensitivePropertyType type, byte[] key)
        {
            if (key == null)
            {
                return;
            }

            foreach (var definition in this.GetSensitivePropertyDefinitions(type).Where(d => !string.IsNullOrEmpty(d.Value.Data) && !d.Value.IsEncrypted()))
            {
                var property = new SensitiveProperty
                {
                    Data = Managed.EncryptWithKeyAsBase64String(definition.Value.Data, key),
                    Type = type,
                    SourceConnectionId = this.ID.ToString(),
                    SourceRepositoryId = this.RepositoryID
                };
                this.SetSensitivePropertyValueFromString(definition, JsonManager.SaveObjectToString(property));
            }
        }

        private IEnumerable<SensitivePropertyDefinition> GetSensitivePropertyDefinitions(SensitivePropertyType type)
        {
            var owners = new List<object> { this };
            owners.AddRange(typeof(Connection).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && p.PropertyType.IsClass && p.PropertyType != typeof(Connection) && p.PropertyType.Namespace == typeof(Connection).Namespace)
                .Select(p => p.GetValue(this, null))
                .Where(o => o != null));

            foreach (var owner in owners)
            {
                foreach (var property in owner.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.PropertyType != typeof(string) || !property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0 || GetSensitivePropertyType(property.Name) != type)
                    {
                        continue;
                    }

                    var value = (string)property.GetValue(owner, null);
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    var sensitiveProperty = LoadSensitivePropertyFromValue(value);
                    sensitiveProperty.Type = type;
                    yield return new SensitivePropertyDefinition(owner, property, type, sensitiveProperty);
                }
            }
        }

        private static SensitivePropertyType? GetSensitivePropertyType(string propertyName)
        {
            if (propertyName.EndsWith("Password", StringComparison.Ordinal))
            {
                return SensitivePropertyType.Password;
            }

            if (propertyName.EndsWith("Passphrase", StringComparison.Ordinal) || propertyName.EndsWith("Secret", StringComparison.Ordinal) || propertyName.EndsWith("SecretKey", StringComparison.Ordinal))
            {
                return SensitivePropertyType.Sensitive;
            }

            return null;
        }

        private bool IsOwn(SensitiveProperty sensitiveProperty)
        {
            return string.IsNullOrEmpty(sensitiveProperty.SourceConnectionId) || sensitiveProperty.SourceConnectionId == this.ID.ToString();
        }

        private void PrepareOwn(SensitivePropertyType type)
        {
            foreach (var definition in this.GetSensitivePropertyDefinitions(type).Where(d => d.Value.IsEncrypted() && string.IsNullOrEmpty(d.Value.SourceConnectionId)))
            {
                definition.Value.SourceConnectionId = this.ID.ToString();
                definition.Value.SourceRepositoryId = this.RepositoryID;
                this.SetSensitivePropertyValueFromString(definition, JsonManager.SaveObjectToString(definition.Value));
            }
        }
        #endregion
    }
}
