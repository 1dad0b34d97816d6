/*
 * Lists one window type for the test dialog and opens at most one instance of it at a time. The
 * instance is created through its parameterless constructor. The reference is cleared on close, so
 * the window can be opened again.
 */
using System;
using System.Reflection;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Controls;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.Debugging
{
public class TestWindowItem
{
	private readonly Type _type;
	private readonly RequestWindowReferenceProxy _proxy;
	private UniformWindow _window;

	public TestWindowItem(Type type, RequestWindowReferenceProxy proxy)
	{
		_type = type;
		_proxy = proxy;
	}

	public string Name
	{
		get { return _type.Name; }
	}

	private RelayCommand _closeCommand;
	public RelayCommand CloseCommand
	{
		get
		{
			return _closeCommand
				?? (_closeCommand = new RelayCommand(Close));
		}
	}
	void Close()
	{
		_window?.Close();
		_window = null;
	}

	private RelayCommand _openCommand;
	public RelayCommand OpenCommand
	{
		get
		{
			return _openCommand
			       ?? (_openCommand = new RelayCommand(Open));
		}
	}

	void Open()
	{
		// A window that is already open is not opened a second time.
		if (_window != null)
		{
			return;
		}

		var c = _type.GetConstructor(Type.EmptyTypes);

		if (c == null)
		{
			UniformMessageBox.ShowError($"Cannot show window for {Name}.");
			return;
		}

		// A constructor result that is not a UniformWindow leaves _window null, so nothing is
		// shown.
		_window = c.Invoke(new object[] { }) as UniformWindow;

		if (_window == null)
		{
			return;
		}

		// The owner comes from the shared proxy, so the window centers over that owner.
		_window.Owner = _proxy.GetWindowReference(true);
		_window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
		_window.Closed += Window_Closed;
		_window.Show();
	}

	private void Window_Closed(object sender, EventArgs e)
	{
		// Unsubscribing and clearing the field lets a later Open create a fresh instance.
		_window.Closed -= Window_Closed;
		_window = null;
	}
}
}
