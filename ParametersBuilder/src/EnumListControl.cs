/*
 * Control whose Value is a braced, comma-separated list of names. Each read of Value also
 * refreshes EnumValues with the items that parse into the enum chosen by the control's Name
 * suffix.
 */
using System.Collections.Generic;
using System.Linq;
using NetFwBase;

namespace ParametersBuilder
{
    internal class EnumListControl : ControlBase
    {
        private IEnumerable<object> _enumValues;
        public IEnumerable<object> EnumValues
        {
            get { return _enumValues; }
            set
            {
                _enumValues = value;
                RaisePropertyChanged("EnumValues");
            }
        }

        public override string Value
        {
            get
            {
                // The braces are trimmed and the rest is split on commas, so "{a,b}" gives "a" and
                // "b".
                var values = base.Value.Trim(new[] { '{', '}' }).ToString().Split(new[] { ',' });

                // The "pole/err" and "ins/err" checks must stay ahead of the plain "err" check,
                // because those names also end with "err". A name that matches none of the checks
                // leaves EnumValues as it was.
                if (Name.EndsWith("pole/err"))
                {
                    EnumValues = GetEnumList<PoleErrEnum>(values).Cast<object>();
                }
                else if (Name.EndsWith("ins/err"))
                {
                    EnumValues = GetEnumList<InsErrEnum>(values).Cast<object>();
                }
                else if (Name.EndsWith("err"))
                {
                    EnumValues = GetEnumList<ErrEnum>(values).Cast<object>();
                }
                else if (Name.EndsWith("warn"))
                {
                    EnumValues = GetEnumList<WarnEnum>(values).Cast<object>();
                }
                return base.Value;
            }
            set
            {
                base.Value = value;
            }
        }

        private IEnumerable<T> GetEnumList<T>(IEnumerable<string> vals)
            where T : struct
        {
            var result = new List<T>();
            foreach (var val in vals)
            {
                T parsed;
                // Items that fail to parse are dropped, and the rest of the list is still kept.
                if (System.Enum.TryParse(val, out parsed))
                {
                    result.Add(parsed);
                }
            }

            return result;
        }
    }
}
