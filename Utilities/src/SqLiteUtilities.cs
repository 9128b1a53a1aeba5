using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;

namespace Utilities
{
    /// <summary>
    /// Marker attributes with no members of their own; each carries only the inherited description.
    /// </summary>
    public class Db : System.ComponentModel.DescriptionAttribute
    {
        
    }

    public class DbObject : System.ComponentModel.DescriptionAttribute
    {
        
    }

    public class XmlField : System.ComponentModel.DescriptionAttribute
    {

    }

    /// <summary>
    /// Formats one column definition as a SQL fragment for table creation.
    /// </summary>
    public class Field
    {
        private readonly bool _isPrimaryKey;
        private readonly bool _isAutoIncrement;
        private readonly bool _isNotNull;

        /// <summary>
        /// Имя.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Тип.
        /// </summary>
        public string Type { get; private set; }

        /// <summary>
        /// Флаг первичного ключа.
        /// </summary>
        public string IsPrimaryKey
        {
            get
            {
                // Empty when false, so the formatted column text then contains extra spaces.
                return this._isPrimaryKey ? "PRIMARY KEY" : string.Empty;
            }
        }

        /// <summary>
        /// Флаг автоинкремента.
        /// </summary>
        public string IsAutoIncrement
        {
            get
            {
                return _isAutoIncrement ? "AUTOINCREMENT" : string.Empty;
            }
        }

        /// <summary>
        /// Флаг запрета нулового значения.
        /// </summary>
        public string IsNotNull
        {
            get
            {
                return _isNotNull ? "NOT NULL" : string.Empty;
            }
        }

        /// <summary>
        /// Создает экземпляр.
        /// </summary>
        /// <param name="name">Имя.</param>
        /// <param name="type">Тип.</param>
        /// <param name="isNull">Флаг запрета нулевого значения.</param>
        /// <param name="isPrimaryKey">Флаг первичного ключа.</param>
        /// <param name="autoIncrement">Флаг автоинкремента.</param>
        public Field(string name, string type, bool isNull, bool isPrimaryKey, bool autoIncrement)
        {
            this.Name = name;
            this.Type = type;
            this._isPrimaryKey = isPrimaryKey;
            this._isAutoIncrement = autoIncrement;
            this._isNotNull = isNull;
        }

        /// <summary>
        /// Преобразует значения свойст в строку.
        /// </summary>
        /// <returns>Строковое описание поля.</returns>
        public override string ToString()
        {
            // Example: name "Id", type "INTEGER", key and autoincrement on, null allowed gives
            // "[Id] INTEGER PRIMARY KEY AUTOINCREMENT " with a trailing space.
            return string.Format(CultureInfo.CurrentCulture, "[{0}] {1} {2} {3} {4}", this.Name, this.Type, this.IsPrimaryKey, this.IsAutoIncrement, this.IsNotNull);
        }

        /// <summary>
        /// Преобразует в строку коллецию полей.
        /// </summary>
        /// <param name="fields">Коллекция полей.</param>
        /// <returns>Строку, содержащую данные о полях.</returns>
        public static string FieldCollectionToString(Collection<Field> fields)
        {
            // Null throws; an empty collection gives an empty string rather than an error.
            if (fields == null) throw new ArgumentNullException("fields");
            if (fields.Count == 0) return string.Empty;

            StringBuilder buff = new StringBuilder();
            foreach (Field field in fields)
            {
                buff.AppendFormat(CultureInfo.CurrentCulture, "{0},", field);
            }

            string tmp = buff.ToString();
            // Removes the comma left after the last field; a field whose own text ends in a comma
            // would lose that too.
            return tmp.TrimEnd(new char[] { ',' });
        }
    }

    /// <summary>
    /// Описывает поле таблицы.
    /// </summary>
    public class FieldValue
    {
        /// <summary>
        /// Имя.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Значения.
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Тип.
        /// </summary>
        public Type DbType { get; set; }

        /// <summary>
        /// Создает экземпляр.
        /// </summary>
        /// <param name="name">Имя.</param>
        /// <param name="value">Значения.</param>
        public FieldValue(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
    }
}
