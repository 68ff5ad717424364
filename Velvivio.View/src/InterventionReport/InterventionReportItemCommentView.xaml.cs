/*
 * Sizes the comment Editor to the space left by the on-screen keyboard and reports whether the
 * comment is being edited. Keyboard and focus events act only on Android, while size changes act
 * on every platform. All three lead to CalculateEditorHeight, which reads the keyboard state
 * cached by OnKeyboardVisible.
 */
using System;

using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Ioc;
using Velvivio.Toolkit.Keyboard;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.InterventionReport
{
	public partial class InterventionReportItemCommentView : ContentView
	{
		public static readonly BindableProperty IsCommentEditingProperty =
			BindableProperty.Create(nameof(IsCommentEditing), typeof(bool), typeof(InterventionReportItemCommentView),
				default(bool), BindingMode.OneWay);

		/// <summary>
		/// Only written on Android, so on other platforms it stays false and the non-editing layout
		/// is always applied.
		/// </summary>
		private bool _isKeyboardVisible;
		private double _keyboardHeight;

		public InterventionReportItemCommentView()
		{
			InitializeComponent();

			var keyboardService = Resolver.Resolve<IKeyboardService>();
			if (keyboardService != null)
			{
				keyboardService.KeyboardVisible += OnKeyboardVisible;
			}

			SizeChanged += ViewSizeChanged;

			Editor.Focused += OnEditorFocus;
			Editor.Unfocused += OnEditorFocus;
		}

		public bool IsCommentEditing
		{
			get => (bool) GetValue(IsCommentEditingProperty);
			set => SetValue(IsCommentEditingProperty, value);
		}

		private void OnKeyboardVisible(object? sender, KeyboardArgs e)
		{
			if ("Android" != Device.RuntimePlatform)
			{
				return;
			}

			_isKeyboardVisible = e.IsVisible;
			_keyboardHeight = e.Height;
			CalculateEditorHeight();
		}

		private void OnEditorFocus(object? sender, EventArgs e)
		{
			if ("Android" != Device.RuntimePlatform)
			{
				return;
			}

			CalculateEditorHeight();
		}

		private void ViewSizeChanged(object? sender, EventArgs e)
		{
			CalculateEditorHeight();
		}

		private void CalculateEditorHeight()
		{
			// Posts the work to the main thread, where it reads the cached keyboard state. The
			// comment counts as being edited only while the keyboard is up and the Editor has
			// focus; for example, a Height of 800 with a 300 keyboard gives a HeightRequest of
			// 500.
			Device.BeginInvokeOnMainThread(() =>
			{
				if (_isKeyboardVisible && Editor.IsFocused)
				{
					IsCommentEditing = true;
					CommentEditing?.Invoke(this, true);

					Editor.HeightRequest = Height - _keyboardHeight;
				}
				else
				{
					IsCommentEditing = false;
					CommentEditing?.Invoke(this, false);

					// With exactly six children the Editor takes the height left after
					// Container.Height(3, 5) and a further 57 units; any other count gets a fixed
					// 300.
					if (Container.Children.Count == 6)
					{
						Editor.HeightRequest = Height - Container.Height(3, 5) - 57;
					}
					else
					{
						Editor.HeightRequest = 300;
					}
				}
			});
		}

		public event EventHandler<bool>? CommentEditing;
	}
}
