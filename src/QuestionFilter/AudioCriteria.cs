/*
 * Keeps the questions whose audio file path, looked up by question id, is non-empty and points to
 * a file larger than 6 bytes, then reloads the survivors by id; an empty input array is returned
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using CommonLibrary.Extensions;
using GroundSchool.Core.DataModels;
using CommonLibrary.FileSystem;
using UserDB = GroundSchool.Core.DataModels.UserDatabase;

namespace GroundSchool.Core.QuestionFilter
{
	public class AudioCriteria : ICriteria
	{
		public AudioCriteria() {}

		public Question[] MeetCriteria(Question[] questions)
		{
			var result = questions; 
			if (questions.Length > 0)
			{
				var lstId = new List<int>();
				foreach (Question q in questions)
				{
					string pathFile = UserDB.Audio.PathForId(q.Id);
					if (!string.IsNullOrEmpty(pathFile) && DSFile.GetFileSize(pathFile) > 6)
					{
						lstId.Add(q.Id);
					}
				}
				result = Question.GetList(lstId.ToArray());
			}
			return result;
		}
	}
}
