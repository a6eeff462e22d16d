using UnityEngine;

namespace LibraryContent
{
	/// <summary>
	/// Provides an abstract interface to the ExaminationResults for courses done in projects which don't support the ExaminationResults, but have a dependency to the ExaminationResults.
	/// </summary>
	public static class ExaminationResults
	{
		static IExaminationResults examinationResults;

		/// <summary>
		/// Reports an answer.
		/// </summary>
		/// <param name="questionID">Question ID.</param>
		/// <param name="answerID">Answer ID.</param>
		public static void ReportAnswer (string questionID, int answerID)
		{
			// Without an implementation, answers are only logged.
			if (examinationResults != null)
				examinationResults.ReportAnswer(questionID, answerID);
			else
				Debug.LogFormat("ExaminationResults.ReportAnswer({0}, {1})", questionID, answerID);
		}

		/// <summary>
		/// Reports a batch of answers.
		/// </summary>
		/// <param name="questions">List of questions.</param>
		/// <param name="answers">List of responses.</param>
		public static void ReportAnswers (string[] questions, int[] answers)
		{
			if (examinationResults != null)
				examinationResults.ReportAnswers(questions, answers);
			else
				Debug.LogFormat("ExaminationResults.ReportAnswers({0}, {1})", string.Join(", ", questions), string.Join(", ", answers));
		}

		/// <summary>
		/// Sets the examination results. To be called only from DI code.
		/// </summary>
		/// <param name="impl">Examination Results implementation.</param>
		public static void SetExaminationResults (IExaminationResults impl)
		{
			// Passing null makes both calls fall back to logging.
			examinationResults = impl;
		}
	}
}
