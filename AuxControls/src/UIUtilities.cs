using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace AuxControls
{
	/// <summary>
	/// Message boxes, file dialogs and file operations confirmed by the user.
	/// Dialog helpers return null when the user cancels.
	/// </summary>
	public static class UIUtilities
	{
		public static MessageBoxResult ShowConfirmationMessageBox(string text, string caption = "Confirmation")
		{
			return MessageBox.Show(text, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
		}

		public static void ShowErrorMessageBox(string text)
		{
			MessageBox.Show(text, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
		}

		public static void ShowInfoMessageBox(string text)
		{
			MessageBox.Show(text, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
		}

		public static void ShowWarningMessageBox(string text, string caption)
		{
			MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
		}

		public static void ShowReportErrorMessageBox(string text)
		{
			MessageBox.Show(text, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
		}

		/// <summary>
		/// Open dialog without a filter; title is the dialog caption.
		/// </summary>
		public static string OpenFile(string initialDir, string title)
		{
			return OpenFile(initialDir, null, title);
		}

		/// <summary>
		/// initialDir may also be a file path; its folder is then used.
		/// </summary>
		public static string OpenFile(string initialDir, string filter, string title, string defaultName = null)
		{
			var dialog = new OpenFileDialog { Title = title, CheckFileExists = true };
			if (!string.IsNullOrEmpty(filter))
				dialog.Filter = filter;
			if (!string.IsNullOrEmpty(defaultName))
				dialog.FileName = defaultName;
			var dir = GetExistingFolder(initialDir);
			if (dir != null)
				dialog.InitialDirectory = dir;

			return dialog.ShowDialog() == true ? dialog.FileName : null;
		}

		public static string GetSaveFilePath(string defaultName, string title, string initialDir, string filter)
		{
			var dialog = new SaveFileDialog { Title = title, FileName = defaultName, OverwritePrompt = true };
			if (!string.IsNullOrEmpty(filter))
				dialog.Filter = filter;
			var dir = GetExistingFolder(initialDir);
			if (dir != null)
				dialog.InitialDirectory = dir;

			return dialog.ShowDialog() == true ? dialog.FileName : null;
		}

		/// <summary>
		/// Asks where to save a copy of sourcePath and copies it there.
		/// </summary>
		public static void SaveToFile(string sourcePath, string defaultName, string filter)
		{
			var path = GetSaveFilePath(defaultName, null, Path.GetDirectoryName(sourcePath), filter);
			if (string.IsNullOrEmpty(path) || string.Equals(Path.GetFullPath(path), Path.GetFullPath(sourcePath), StringComparison.OrdinalIgnoreCase))
				return;

			try
			{
				File.Copy(sourcePath, path, true);
			}
			catch (Exception ex)
			{
				ShowErrorMessageBox(ex.Message);
			}
		}

		/// <summary>
		/// Asks for a folder in which a folder named <paramref name="folder"/> will be saved.
		/// </summary>
		public static string GetNewSaveFolderPath(string folder)
		{
			using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = folder, ShowNewFolderButton = true })
			{
				return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
			}
		}

		/// <summary>
		/// Asks for a target folder and copies the content of <paramref name="folder"/> into a
		/// subfolder of the same name there.
		/// </summary>
		public static void CopyFolderContentToFolder(string folder)
		{
			var name = Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
			var target = GetNewSaveFolderPath(name);
			if (string.IsNullOrEmpty(target))
				return;

			try
			{
				CopyDirectory(folder, Path.Combine(target, name));
			}
			catch (Exception ex)
			{
				ShowErrorMessageBox(ex.Message);
			}
		}

		/// <summary>
		/// True when the user agreed and the file is deleted.
		/// </summary>
		public static bool DeleteFileWithConfirmation(string path)
		{
			if (ShowConfirmationMessageBox(string.Format("Delete {0}?", Path.GetFileName(path))) != MessageBoxResult.Yes)
				return false;

			try
			{
				File.Delete(path);
				return true;
			}
			catch (Exception ex)
			{
				ShowErrorMessageBox(ex.Message);
				return false;
			}
		}

		/// <summary>
		/// True when the user agreed and every file of the folder is deleted.
		/// </summary>
		public static bool DeleteAllFilesWithConfirmation(string folder, string name)
		{
			if (!Directory.Exists(folder))
				return false;

			if (ShowConfirmationMessageBox(string.Format("Delete all files of {0}?", name)) != MessageBoxResult.Yes)
				return false;

			try
			{
				foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
					File.Delete(file);
				return true;
			}
			catch (Exception ex)
			{
				ShowErrorMessageBox(ex.Message);
				return false;
			}
		}

		private static void CopyDirectory(string source, string target)
		{
			Directory.CreateDirectory(target);
			foreach (var file in Directory.GetFiles(source))
				File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
			foreach (var dir in Directory.GetDirectories(source))
				CopyDirectory(dir, Path.Combine(target, Path.GetFileName(dir)));
		}

		private static string GetExistingFolder(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			if (Directory.Exists(path))
				return path;
			var dir = Path.GetDirectoryName(path);
			return !string.IsNullOrEmpty(dir) && Directory.Exists(dir) ? dir : null;
		}
	}
}
