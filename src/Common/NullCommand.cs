/*
 * CanExecute is always false, so a bound button stays disabled. Execute throws if it is called
 * anyway, and CanExecuteChanged is never raised, so that state never changes.
 */
using System;
using System.Windows.Input;

namespace RalleVan.Common
{
/// <summary>
/// Commend binding specifically to trap a Null beginning state for the button
/// and not cause a crash
/// </summary>
	public class NullCommand : ICommand 
	{
		public bool CanExecute(object parameter)
		{
			return false;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter)
		{
			throw new NotImplementedException("NullCommand cannot be executed.");
		}
	}
}
