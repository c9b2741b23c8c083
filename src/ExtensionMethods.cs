using System;
using System.Windows;
using System.Windows.Threading;

namespace Office365Checker {
	public static class ExtensionMethods {
		/// <summary>
		/// The shared no-op delegate avoids allocating a new one on each call.
		/// </summary>
		private static Action EmptyDelegate = delegate () { };

		public static void Refresh(this UIElement uiElement) {
			// The synchronous Invoke at Render priority returns only after the dispatcher has run
			// the pending layout and render work and then the no-op delegate.
			uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
		}
	}
}
