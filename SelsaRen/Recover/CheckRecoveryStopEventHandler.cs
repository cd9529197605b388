namespace SelsaRen.Recover
{
	/// <summary>
	/// Represents the method that will handle event raised during a pause-and-check interval
	/// or directly by the user pressing stop button, in order to check if recovery process
	/// should be canceled.
	/// </summary>
	/// <param name="wizard">RecoveryWizard object.</param>
	/// <returns>True is stop signal has been requested by the user, otherwise false.</returns>
	public delegate bool CheckRecoveryStopEventHandler(RecoveryWizard wizard);
}
