// Stands in for the Acr.UserDialogs package (only the members the app calls). The default
// implementation draws nothing: it keeps the spinner, toast and pending dialogs as state, raises
// UserDialogsImpl.Changed on every change, and a phone stand-in shows them and calls Answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
	public enum MaskType { Black, Clear, Gradient, None }

	public interface IUserDialogs
	{
		IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
		void ShowLoading(string title = null, MaskType? maskType = null);
		void HideLoading();
		void ShowError(string message, int timeoutMillis = 2000);
		void ShowSuccess(string message, int timeoutMillis = 2000);
		Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
		Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
	}

	public static class UserDialogs
	{
		/// <summary>The dialogs the app uses; replaceable, by default a UserDialogsImpl.</summary>
		public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();
	}

	/// <summary>
	/// A modal dialog waiting for an answer. Buttons lists every choice in display order
	/// (destructive first, cancel last); Answer takes one of them.
	/// </summary>
	public class PendingDialog
	{
		readonly TaskCompletionSource<string> answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
		public string Kind { get; internal set; }
		public string Title { get; internal set; }
		public string Message { get; internal set; }
		public string Cancel { get; internal set; }
		public string Destructive { get; internal set; }
		public IReadOnlyList<string> Buttons { get; internal set; }
		internal Task<string> Result => answer.Task;
		internal bool TrySetAnswer(string button) => answer.TrySetResult(button);
	}

	/// <summary>Default implementation: observable state instead of native dialogs.</summary>
	public class UserDialogsImpl : IUserDialogs
	{
		readonly object gate = new object();
		readonly List<PendingDialog> dialogs = new List<PendingDialog>();
		int toastId;

		/// <summary>Raised (sender = this instance) after every change of the state below.</summary>
		public static event EventHandler Changed;

		/// <summary>Spinner title while a loading spinner is shown (may be ""), null when hidden.</summary>
		public string LoadingTitle { get; private set; }
		public bool IsLoading => LoadingTitle != null;
		/// <summary>Current toast text and its kind ("Error" or "Success"); null once it timed out.</summary>
		public string Toast { get; private set; }
		public string ToastKind { get; private set; }
		/// <summary>The dialog on top (the newest unanswered one), or null.</summary>
		public PendingDialog Dialog { get { lock (gate) return dialogs.LastOrDefault(); } }

		/// <summary>Answers the top dialog with one of its Buttons.</summary>
		public void Answer(string button)
		{
			var dialog = Dialog ?? throw new InvalidOperationException("No dialog is pending.");
			if (!dialog.Buttons.Contains(button))
				throw new ArgumentException($"'{button}' is not a button of the pending dialog.", nameof(button));
			Close(dialog, button);
		}

		void Close(PendingDialog dialog, string button)
		{
			lock (gate)
			{
				if (!dialogs.Remove(dialog))
					return;
			}
			dialog.TrySetAnswer(button);
			Raise();
		}

		void Raise() => Changed?.Invoke(this, EventArgs.Empty);

		public IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
		{
			if (show)
				ShowLoading(title, maskType);
			return new Hider(this);
		}

		sealed class Hider : IDisposable
		{
			readonly UserDialogsImpl owner;
			public Hider(UserDialogsImpl owner) { this.owner = owner; }
			public void Dispose() => owner.HideLoading();
		}

		public void ShowLoading(string title = null, MaskType? maskType = null)
		{
			LoadingTitle = title ?? "";
			Raise();
		}

		public void HideLoading()
		{
			if (LoadingTitle == null)
				return;
			LoadingTitle = null;
			Raise();
		}

		public void ShowError(string message, int timeoutMillis = 2000) => ShowToast("Error", message, timeoutMillis);

		public void ShowSuccess(string message, int timeoutMillis = 2000) => ShowToast("Success", message, timeoutMillis);

		void ShowToast(string kind, string message, int timeoutMillis)
		{
			int id;
			lock (gate)
			{
				id = ++toastId;
				Toast = message;
				ToastKind = kind;
			}
			Raise();
			Task.Delay(timeoutMillis).ContinueWith(_ =>
			{
				lock (gate)
				{
					if (id != toastId)
						return;
					Toast = ToastKind = null;
				}
				Raise();
			});
		}

		public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
		{
			var ok = okText ?? "OK";
			return Show(new PendingDialog { Kind = "Alert", Title = title, Message = message, Cancel = ok, Buttons = new[] { ok } }, cancelToken);
		}

		/// <summary>Completes with the chosen button, or with the cancel text when cancelled.</summary>
		public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
		{
			var all = new List<string>();
			if (destructive != null)
				all.Add(destructive);
			all.AddRange(buttons ?? new string[0]);
			if (cancel != null)
				all.Add(cancel);
			return Show(new PendingDialog { Kind = "ActionSheet", Title = title, Cancel = cancel, Destructive = destructive, Buttons = all }, cancelToken);
		}

		Task<string> Show(PendingDialog dialog, CancellationToken? cancelToken)
		{
			lock (gate)
				dialogs.Add(dialog);
			Raise();
			cancelToken?.Register(() => Close(dialog, dialog.Cancel));
			return dialog.Result;
		}
	}
}
