namespace SelsaRen.Recover
{
	/// <summary>
	/// Represents the method that will handle events for displaying recover progress on user interface.
	/// </summary>
	/// <param name="percentageDone">Indicates percentage done for current operation.</param>
	/// <param name="rowsRecovered">Indicates number of rows recovered so far.</param>
	/// <param name="objectsRecovered">Recovery progress, number of objects recovered so far.</param>
	/// <param name="nextStep">Indicates whether progress is to be reset due to a switch to another stage.</param>
	public delegate void RecoveryProgressEventHandler(double percentageDone, ulong rowsRecovered, uint objectsRecovered, bool nextStep);
}
