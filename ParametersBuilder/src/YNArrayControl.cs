/*
 * Holds a yes/no list such as "{y,n,y}" as a bindable collection of BooleanHelper items, parsing
 * the text on set and rebuilding it on get; any item change marks the control edited.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace ParametersBuilder
{
    public class YNArrayControl : ControlBase, IBoolHelperHolder
    {
        public override string Value
        {
            get { return "{" + string.Join(",", BoolValues.Select(b => b.Value ? "y" : "n").ToList()) + "}"; }
            set
            {
                // Pieces are not trimmed and empty ones are kept, and only an exact "y" is true:
                // "{y, y}" gives true, false, and "{}" gives a single false item.
                var list = value.Trim(new char[] { '{', '}' }).Replace("\r\n", "").Split(new char[] { ',' });
                BoolValues.Clear();
                foreach (var i in list)
                {
                    var boolHr = new BooleanHelper { Value = i == "y", Access = this.Access };
                    boolHr.PropertyChanged += Val_PropertyChanged;
                    BoolValues.Add(boolHr);
                }
                IsChanged = false;
            }
        }

        public ObservableCollection<BooleanHelper> BoolValues { get; set; } = new ObservableCollection<BooleanHelper>();

        protected virtual void Val_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsChanged = true;
        }

        public virtual string ArLabel
        {
            // Name must be at least 17 characters long; the rest of it becomes the label, with
            // slashes replaced by spaces.
            get { return this.Name.Substring(17).Replace("/", " "); }
        }

        public override bool IsList
        {
            get
            {
                return true;
            }
        }

    }
}
