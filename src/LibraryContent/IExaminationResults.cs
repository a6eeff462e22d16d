namespace LibraryContent
{
	/// <summary>
	/// Receives the answers that content reports through ExaminationResults.
	/// </summary>
	public interface IExaminationResults
	{
		/// <summary>Reports an answer.</summary>
		void ReportAnswer(string questionID, int answerID);

		/// <summary>Reports a batch of answers.</summary>
		void ReportAnswers(string[] questions, int[] answers);
	}
}
