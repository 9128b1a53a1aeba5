/*
 * Describes a labelled container of parameter controls that may be a tab container, be collapsed
 * and load lazily through IsLoaded. Its query methods return string-keyed dictionaries of
 * ControlBase instances: all controls, and the edited, configuration, read-only and dependent
 * subsets, which callers read separately.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections;

namespace ParametersBuilder
{
    public interface IControlContainer
    {
        string Label { get; set; }

        object Content { get; set; }

        bool IsLoaded { get; set; }

        bool IsTabContainer { get; set; }

        IEnumerable Items { get; set; }

        bool IsCollapsed { get; }

        string Name { get; }

        System.Windows.Style Style { get; }

        /// <summary>
        /// Each query returns a dictionary keyed by string, so a key maps to at most one control.
        /// </summary>
        Dictionary<string, ControlBase> GetControls();

        Dictionary<string, ControlBase> GetEditedControls();

        Dictionary<string, ControlBase> GetConfigurationControls();

        Dictionary<string, ControlBase> GetReadOnlyControls();

        Dictionary<string, ControlBase> GetDependentControls();
    }
}
