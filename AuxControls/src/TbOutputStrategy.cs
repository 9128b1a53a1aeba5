using System.Windows.Controls;

namespace AuxControls
{
	/// <summary>
	/// Appends text to a TextBox and keeps it scrolled to the end. When the text grows past
	/// maxChars, the oldest text is cut in whole chunks so at most maxChars remain.
	/// </summary>
	public class TbOutputStrategy
	{
		private readonly TextBox _target;
		private readonly int _maxChars;
		private readonly int _chunk;

		public TbOutputStrategy(TextBox target, int maxChars, int chunk)
		{
			_target = target;
			_maxChars = maxChars;
			_chunk = chunk > 0 ? chunk : 1;
		}

		public void AddData(string data)
		{
			if (string.IsNullOrEmpty(data))
				return;

			_target.AppendText(data);

			int excess = _target.Text.Length - _maxChars;
			if (excess > 0)
			{
				int cut = (excess + _chunk - 1) / _chunk * _chunk;
				_target.Text = cut >= _target.Text.Length ? string.Empty : _target.Text.Substring(cut);
			}

			_target.CaretIndex = _target.Text.Length;
			_target.ScrollToEnd();
		}

		public void ClearData()
		{
			_target.Clear();
		}
	}
}
