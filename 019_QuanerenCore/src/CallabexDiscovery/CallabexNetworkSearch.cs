/*
 * Runs one background search for devices of a given type, filling a shared results object, and
 * reports its state through IsSearching and two events. DetectDevices clears the results, starts
 * the task with a new cancellation source and attaches a completion handler. CancelSearch cancels
 * the task, waits up to five seconds and resets the state. On completion the handler records any
 * exception and raises CallabexSearchFailedWithException, or shows a message box when no handler
 * is attached.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Core.Properties;

namespace Quaneren.Core.CallabexDiscovery;

public class CallabexNetworkSearch<T>
{
	private bool _isSearching;
	private CancellationTokenSource _cancelToken;
	private Task _callabexSearchTask;
	public Exception CallabexSearchException;

	public CallabexNetworkSearch(CallabexNetworkSearchResults<T> results)
	{
		DeviceResults = results;
	}

	public CallabexNetworkSearchResults<T> DeviceResults { get; }

	public bool IsSearching
	{
		get => _isSearching;
		set {
			// Raises the event only when the value changes, so if CancelSearch and the completion
			// handler both set false, it fires once.
			if (_isSearching != value) {
				_isSearching = value;
				SearchStartOrStopped?.Invoke(this, new());
			}
		}
	}

	public event EventHandler SearchStartOrStopped;

	public void CancelSearch()
	{
		if (_cancelToken != null) {
			_cancelToken.Cancel();
			_cancelToken = null;
		}

		if (_callabexSearchTask != null) {
			if (!_callabexSearchTask.IsCompleted) {
				try {
					// A faulted or cancelled task surfaces as an AggregateException here, which is
					// swallowed.
					_callabexSearchTask.Wait(TimeSpan.FromSeconds(5));
				}
				catch (AggregateException) {
				}
			}
			_callabexSearchTask = null;
		}

		IsSearching = false;
	}

	public void DetectDevices(CallabexDiscoveryConstants.DiscoveryDeviceType deviceType)
	{
		CallabexSearchException = null;
		DeviceResults.Clear();
		_cancelToken = new();
		_callabexSearchTask = CallabexDiscoveryHelpers.FindCallabexDevicesAsync<T>(deviceType, DeviceResults, _cancelToken.Token);
		// Set before the completion handler is registered, so a fast completion clears the flag
		// afterwards.
		IsSearching = true;
		_callabexSearchTask.ContinueWith(CallabexDiscoveryCompleted);
	}

	public event EventHandler CallabexSearchFailedWithException;

	private void CallabexDiscoveryCompleted(Task obj)
	{
		// If CancelSearch has already cleared the task, no exception is recorded and no failure is
		// reported.
		if (_callabexSearchTask != null) {
			CallabexSearchException = _callabexSearchTask.Exception;
			_callabexSearchTask = null;
		}
		IsSearching = false;

		if (CallabexSearchException != null) {
			EventHandler handler = CallabexSearchFailedWithException;
			if (handler != null) {
				handler(this, new());
			}
			else {
				MessageBox.Show(string.Format(Resources.UnableToOpenCallabexUdpPort, 9460), Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
	}
}
