/*
 * Maps enum values to the text of their Description attribute and back, for display and for
 * matching user selections. GetDescription and GetLocalizedDescription both look up the member
 * named by the value's ToString and fall back to that name. The second one also logs exceptions
 * and returns null when they occur. LocalizedEnumAttribute feeds both lookups: it derives from
 * DescriptionAttribute and takes its text from a resource property once NameResourceType is set.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Linq;

namespace Utilities
{
    public static class EnumExtender
    {
        /// <summary>
        /// Возвращает строковое значение, указанное в атрибуте Description перечислителя
        /// </summary>
        /// <param name="descrEnum">Перечислитель</param>
        /// <returns>Строковое значение атрибута или название перечислителя, если таковой отсутствует</returns>
        public static string GetDescription(this Enum descrEnum)
        {
            Type type = descrEnum.GetType();
            // A combined flags value or a number outside the enum gives a name with no matching
            // member, such as "A, B" or "5". The array is then empty and the name itself is
            // returned.
            MemberInfo[] members = type.GetMember(descrEnum.ToString());
            if (members != null && members.Length > 0)
            {
                // The false argument limits the search to attributes declared on the member
                // itself.
                object[] attributes = members[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes != null && attributes.Count() > 0)
                {
                    return ((DescriptionAttribute)attributes.ElementAt(0)).Description;
                }
            }
            return descrEnum.ToString();
        }


        /// <summary>
        /// Возвращает локализованное описание перечислителя
        /// </summary>
        /// <param name="enum">Перечислитель</param>
        /// <returns>Локализованное значение или названия перечислителя, если отсутствует</returns>
        public static string GetLocalizedDescription(this Enum @enum) 
        { 
            try
            {
                if (@enum == null) return null;
                string str = @enum.ToString();
                // GetField returns null for names that are not fields, such as "A, B" for flags,
                // so those values come back as their ToString text.
                FieldInfo field = @enum.GetType().GetField(str);
                if (field == null) { return str; }

                DescriptionAttribute[] attribs = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                // Only the first attribute found is used; for a LocalizedEnumAttribute its
                // overridden Description supplies the resource text.
                return attribs.Any() ? attribs[0].Description : str;
            }
            catch (Exception ex)
            {
                Logger.TraceError("GetLocalizedDescription " + @enum?.ToString());
                Logger.TraceError(ex);
                Debug.WriteLine("attr error " + @enum?.ToString());
                // Null comes back both for a null enum and for a lookup that threw, so callers
                // cannot tell the two apart.
                return null;
            }
        }


        /// <summary>
        /// Возвращает значение, соответствующее локализованному описанию
        /// </summary>
        /// <param name="enum">Перечислитель</param>
        /// <param name="localString">Описание на локализованном языке</param>
        /// <returns>Значение перечислителя</returns>
        public static bool GetValueByLocalizedDescription(this Enum @enum, string localString)
        {
            if (localString == null) return false;

            string str = @enum.ToString();
            FieldInfo field = @enum.GetType().GetField(str);
            if (field == null) return false;
            DescriptionAttribute[] attribs = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Compares only this value's own description, exactly and case-sensitively. Finding
            // the value for a string means calling this on each candidate until one returns true.
            // A null enum is not caught here.
            return attribs.Any() && attribs[0].Description == localString;
        }
    }



    /// <summary>
    /// Локализованное описание из файла локализации
    /// </summary>
    public class LocalizedEnumAttribute : DescriptionAttribute
    {
        private PropertyInfo _nameProperty;
        private Type _resourceType;
 
        public LocalizedEnumAttribute(string displayNameKey) : base(displayNameKey)
        {
 
 
        }
 
        public Type NameResourceType
        {
            get
            {
                return _resourceType;
            }
            set
            {
                _resourceType = value;
                // On the first assignment _nameProperty is still null, so this.Description yields
                // the key passed to the constructor. GetProperty returns null when no public
                // property has that name, and Description then keeps returning the key.
                _nameProperty = _resourceType.GetProperty(this.Description);
            }
        }
 
        public override string Description
        {
            get
            {
                // если не все проинициализированно то вернутся обычные Description
                if (_nameProperty == null)
                {
                    return base.Description;
                }
                // The declaring Type is passed as the target, and GetValue ignores the target when
                // the property is static.
                return (string)_nameProperty.GetValue(_nameProperty.DeclaringType, null);
            }
        } 
    }
}
