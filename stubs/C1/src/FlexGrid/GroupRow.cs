// Stand-in for ComponentOne C1.WPF (C1.WPF.FlexGrid), written from the project's calls.
using System.Windows.Data;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// The header row of one group of the grid's collection view; collapsing it hides the
    /// group's rows.
    /// </summary>
    public class GroupRow : Row
    {
        private bool _isCollapsed;

        internal GroupRow(CollectionViewGroup group, int level)
            : base(group)
        {
            Group = group;
            Level = level;
        }

        public CollectionViewGroup Group { get; }

        /// <summary>
        /// Nesting depth of the group; 0 for a top-level group.
        /// </summary>
        public int Level { get; }

        public bool IsCollapsed
        {
            get { return _isCollapsed; }
            set
            {
                if (_isCollapsed == value)
                    return;
                _isCollapsed = value;
                Grid?.OnGroupCollapsedChanged(this);
            }
        }

        /// <summary>
        /// A group row holds no values of its own.
        /// </summary>
        public override object this[int column]
        {
            get { return null; }
        }

        /// <summary>
        /// Restores a remembered state without reporting it as a change.
        /// </summary>
        internal void RestoreCollapsed(bool collapsed)
        {
            _isCollapsed = collapsed;
        }
    }
}
