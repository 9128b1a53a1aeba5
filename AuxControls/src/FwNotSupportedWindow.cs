using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AuxControls
{
	/// <summary>
	/// Dialog shown when the receiver refuses a firmware file. The DataContext is the device
	/// view model; its ActivityStatus.ActionError (the receiver's reply) is shown.
	/// </summary>
	public class FwNotSupportedWindow : Window
	{
		public FwNotSupportedWindow()
		{
			Title = "Firmware not supported";
			SizeToContent = SizeToContent.WidthAndHeight;
			ResizeMode = ResizeMode.NoResize;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
			MaxWidth = 600;

			var text = new TextBlock
			{
				Text = "The receiver does not support this firmware file.",
				Margin = new Thickness(10, 10, 10, 5),
				TextWrapping = TextWrapping.Wrap
			};

			var error = new TextBox
			{
				IsReadOnly = true,
				TextWrapping = TextWrapping.Wrap,
				Margin = new Thickness(10, 0, 10, 5),
				MinHeight = 40
			};
			error.SetBinding(TextBox.TextProperty, new Binding("ActivityStatus.ActionError") { Mode = BindingMode.OneWay });

			var ok = new Button
			{
				Content = "OK",
				IsDefault = true,
				IsCancel = true,
				MinWidth = 75,
				Margin = new Thickness(10),
				HorizontalAlignment = HorizontalAlignment.Right
			};
			ok.Click += (s, e) => Close();

			var panel = new StackPanel();
			panel.Children.Add(text);
			panel.Children.Add(error);
			panel.Children.Add(ok);
			Content = panel;
		}
	}
}
