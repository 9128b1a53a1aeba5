using System.Collections;
using System.Reflection;

namespace Utilities
{
    /// <summary>
    /// Settings that are edited on a copy, so the original stays as it was until the copy is
    /// taken over.
    /// </summary>
    public abstract class EditedSettings
    {
        public abstract EditedSettings CopySettings();

        /// <summary>
        /// Copies every public read-write property of this object that the target also has and
        /// returns the target. A dictionary value is copied into a new dictionary, so editing the
        /// copy's entries leaves this object's entries alone.
        /// </summary>
        protected EditedSettings CopySettingProperties(EditedSettings target)
        {
            if (target == null) throw new System.ArgumentNullException("target");
            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length != 0)
                    continue;
                var targetProperty = target.GetType().GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
                if (targetProperty == null || !targetProperty.CanWrite || !targetProperty.PropertyType.IsAssignableFrom(property.PropertyType))
                    continue;
                var value = property.GetValue(this, null);
                if (value is IDictionary)
                    value = System.Activator.CreateInstance(value.GetType(), value);
                targetProperty.SetValue(target, value, null);
            }
            return target;
        }
    }
}
