using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AuxControls
{
	/// <summary>
	/// Searches of the visual tree.
	/// </summary>
	public static class UiHelper
	{
		/// <summary>
		/// Nearest ancestor of type T, or null.
		/// </summary>
		public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
		{
			var parent = GetParent(child);
			while (parent != null)
			{
				if (parent is T found)
					return found;
				parent = GetParent(parent);
			}
			return null;
		}

		/// <summary>
		/// Visual children of the element; with recursive, all descendants depth first.
		/// </summary>
		public static IEnumerable<DependencyObject> GetChildren(DependencyObject parent, bool recursive)
		{
			if (parent == null || !(parent is Visual || parent is System.Windows.Media.Media3D.Visual3D))
				yield break;

			int count = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < count; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				yield return child;
				if (recursive)
				{
					foreach (var grandChild in GetChildren(child, true))
						yield return grandChild;
				}
			}
		}

		/// <summary>
		/// First descendant of type T whose Name is name (any T when name is empty), or null.
		/// </summary>
		public static T FindChild<T>(DependencyObject parent, string name) where T : DependencyObject
		{
			foreach (var child in GetChildren(parent, true))
			{
				if (!(child is T found))
					continue;
				if (string.IsNullOrEmpty(name) || (child is FrameworkElement fe && fe.Name == name))
					return found;
			}
			return null;
		}

		/// <summary>
		/// Element named name inside the generated container of the item at index, or null when
		/// the container is not generated yet.
		/// </summary>
		public static object FindElementInItemsControlItemAtIndex(ItemsControl itemsControl, int index, string name)
		{
			var container = itemsControl.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement;
			if (container == null)
				return null;

			container.ApplyTemplate();
			var presenter = container as ContentPresenter ?? FindChild<ContentPresenter>(container, null);
			if (presenter != null)
			{
				presenter.ApplyTemplate();
				var template = presenter.ContentTemplate;
				if (template != null)
				{
					var element = template.FindName(name, presenter);
					if (element != null)
						return element;
				}
			}

			return FindChild<FrameworkElement>(container, name);
		}

		private static DependencyObject GetParent(DependencyObject child)
		{
			if (child is Visual || child is System.Windows.Media.Media3D.Visual3D)
			{
				var parent = VisualTreeHelper.GetParent(child);
				if (parent != null)
					return parent;
			}
			return LogicalTreeHelper.GetParent(child);
		}
	}
}
