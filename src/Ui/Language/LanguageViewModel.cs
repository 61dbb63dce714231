/*
 * Holds a locale code and a selected flag. Every assignment to Selected raises SelectionChanged,
 * even when the value does not change, so bound views refresh.
 */
namespace Ui.Language {
	using System;
	using Base;

	public class LanguageViewModel : IViewModel {
		public event Action SelectionChanged = delegate {};

		public LanguageViewModel(string code) {
			LocaleCode = code;
		}

		public string LocaleCode { get; private set; }

		bool _selected;
		public bool Selected {
			get {
				return _selected;
			}
			set {
				_selected = value;
				SelectionChanged.Invoke();
			}
		}

		#region IViewModel implementation
		public void ProcessViewReady() {}
		public void ProcessBeforeViewClosed() {}
		#endregion
	}
}
