/*
 * Wraps a System.Diagnostics.Process behind IProcessModel, passing through its id, name, main
 * window handle and exit state. It forwards the process's Exited event to the settable Exited
 * handler. The constructor subscribes once, and Process raises Exited only after
 * EnableRaisingEvents is set to true.
 */
using System;
using System.Diagnostics;

using Intel.Alrovel.Utilities.Extension;

namespace Intel.Alrovel.Utilities.Model
{
	public class ProcessModel : IProcessModel
	{
		private Process Process { get; }

		public bool EnableRaisingEvents
		{
			get => Process.EnableRaisingEvents;
			set => Process.EnableRaisingEvents = value;
		}

		public EventHandler Exited { get; set; }

		public bool HasExited => Process.HasExited;

	    public int Id => Process.Id;

	    public string ProcessName => Process.ProcessName;

	    public IntPtr MainWindowHandle => Process.MainWindowHandle;

	    public ProcessModel(Process process)
		{
			Process = process ?? throw new ArgumentNullException("process");
			Process.Exited += ProcessOnExited;
		}

		public void Kill()
		{
			Process.Kill();
		}

		private void ProcessOnExited(object sender, EventArgs eventArgs)
		{
			try
			{
				// Exceptions from the handler are swallowed so they don't escape the process's
				// event callback.
				Exited?.SafeInvoke(sender, eventArgs);
			}
			catch
			{
			}
		}
		public override string ToString()
		{
		    var message = $@"ProcessModel:{Environment.NewLine}ProcessName: {ProcessName}{Environment.NewLine}{nameof(Id)}: {Id}";
			// HasExited can throw when the process state can't be read, so that line is simply
			// left out of the text.
			try
			{
				message += $"{Environment.NewLine}{nameof(HasExited)}: {HasExited}";
			}
			catch
			{
			}
			return message;
		}
	}
}
