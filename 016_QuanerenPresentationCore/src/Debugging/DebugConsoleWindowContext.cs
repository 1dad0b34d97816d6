/*
 * Backs a small debug console: text written to Text is parsed as a command and its output is
 * appended to Items. Two commands are recognized, and any other input is ignored.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Debugging
{
public class DebugConsoleWindowContext : ObservableObject
{
	private readonly object _debugContext;

	public ObservableCollection<DebugLineItem> Items { get; } = new ObservableCollection<DebugLineItem>();

	public DebugConsoleWindowContext(object debugContext)
	{
		_debugContext = debugContext;
	}

	public string DebugContextString
	{
		get { return _debugContext.ToString(); }
	}

	private void ProcessReflect(IEnumerable<string> lines)
	{
		// Reflect only acts when no arguments follow it, and then lists the public property names
		// of the wrapped object.
		if (lines.ToList().Count == 0)
		{
			var properties = _debugContext.GetType().GetProperties();
			foreach (var property in properties)
			{
				Items.Add(new DebugLineItem(property.Name));
			}
		}
	}

	private void Process(string value)
	{
		if (string.IsNullOrWhiteSpace(value))
		{
			return;
		}

		// Splits on single spaces, so the first word is the command, matched case-insensitively.
		var splitValue = value.Split(' ');
		var command = splitValue[0].ToLower();

		switch (command)
		{
			case "reflect":
				ProcessReflect(splitValue.Skip(1));
				break;
			case "clear":
				Items.Clear();
				break;
		}
	}

	public string Text
	{
		// Returning an empty string, together with the notification in the setter, clears a bound
		// input box after each command.
		get { return ""; }
		set
		{
			Process(value.Trim('\n'));
			RaisePropertyChanged(() => Text);
		}
	}
}
}
