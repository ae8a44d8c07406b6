namespace DebugLib
{
	/// <summary>
	/// Shows how far a long task has come: a fraction from 0 to 1 and a message.
	/// </summary>
	public interface IProgressIndicator
	{
		float Percentage { get; set; }
		string TextMessage { get; set; }
		void Reset();
		void Reset(string message);
	}
}
