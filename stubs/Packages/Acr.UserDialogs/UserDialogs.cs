// Stands in for the Acr.UserDialogs package (only the members the app calls). It draws nothing: it
// keeps the spinner, toast and pending dialogs as state, which a phone stand-in shows and answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
	/// <summary>The app only passes null (no mask is drawn here).</summary>
	public enum MaskType { }

	public static class UserDialogs
	{
		public static UserDialogsImpl Instance { get; } = new UserDialogsImpl();
	}

	/// <summary>A modal dialog waiting for an answer; Buttons in display order.</summary>
	public class PendingDialog
	{
		internal readonly TaskCompletionSource<string> Result = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
		public string Title { get; internal set; }
		public string Message { get; internal set; }
		public IReadOnlyList<string> Buttons { get; internal set; }
	}

	public class UserDialogsImpl
	{
		readonly object gate = new object();
		readonly List<PendingDialog> dialogs = new List<PendingDialog>();
		int toastId;

		/// <summary>Spinner title while a loading spinner is shown (may be ""), null when hidden.</summary>
		public string LoadingTitle { get; private set; }
		/// <summary>Current toast text and its kind ("Error" or "Success"); null once it timed out.</summary>
		public string Toast { get; private set; }
		public string ToastKind { get; private set; }
		/// <summary>The dialog on top (the newest unanswered one), or null.</summary>
		public PendingDialog Dialog { get { lock (gate) return dialogs.LastOrDefault(); } }

		/// <summary>Answers the top dialog with one of its Buttons.</summary>
		public void Answer(string button)
		{
			var dialog = Dialog;
			lock (gate)
				dialogs.Remove(dialog);
			dialog.Result.TrySetResult(button);
		}

		public IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
		{
			ShowLoading(title);
			return new Hider(this);
		}

		sealed class Hider : IDisposable
		{
			readonly UserDialogsImpl owner;
			public Hider(UserDialogsImpl owner) { this.owner = owner; }
			public void Dispose() => owner.HideLoading();
		}

		public void ShowLoading(string title = null, MaskType? maskType = null) => LoadingTitle = title ?? "";

		public void HideLoading() => LoadingTitle = null;

		public void ShowError(string message, int timeoutMillis) => ShowToast("Error", message, timeoutMillis);

		public void ShowSuccess(string message, int timeoutMillis) => ShowToast("Success", message, timeoutMillis);

		void ShowToast(string kind, string message, int timeoutMillis)
		{
			int id;
			lock (gate)
			{
				id = ++toastId;
				Toast = message;
				ToastKind = kind;
			}
			Task.Delay(timeoutMillis).ContinueWith(_ =>
			{
				lock (gate)
					if (id == toastId)
						Toast = ToastKind = null;
			});
		}

		public Task AlertAsync(string message, string title, string okText)
		{
			return Show(new PendingDialog { Title = title, Message = message, Buttons = new[] { okText ?? "OK" } });
		}

		public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken, params string[] buttons)
		{
			var all = new List<string>();
			if (destructive != null)
				all.Add(destructive);
			all.AddRange(buttons);
			if (cancel != null)
				all.Add(cancel);
			return Show(new PendingDialog { Title = title, Buttons = all });
		}

		Task<string> Show(PendingDialog dialog)
		{
			lock (gate)
				dialogs.Add(dialog);
			return dialog.Result.Task;
		}
	}
}
