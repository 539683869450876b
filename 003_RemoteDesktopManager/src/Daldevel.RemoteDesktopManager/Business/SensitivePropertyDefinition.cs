using System.Reflection;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A sensitive value or password of an entry: the part of the entry that holds it, the property, and the value as stored.
    /// </summary>
    public class SensitivePropertyDefinition
    {
        #region Constructors
        public SensitivePropertyDefinition(object owner, PropertyInfo property, SensitivePropertyType type, SensitiveProperty value)
        {
            this.Owner = owner;
            this.Property = property;
            this.Type = type;
            this.Value = value;
        }
        #endregion

        #region Properties
        public object Owner { get; private set; }

        public PropertyInfo Property { get; private set; }

        public SensitivePropertyType Type { get; private set; }

        public SensitiveProperty Value { get; private set; }
        #endregion
    }
}
