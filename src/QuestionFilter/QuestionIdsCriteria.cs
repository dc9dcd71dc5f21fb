/*
 * Filters the input in memory to the allowed ids, keeping the original objects and their order. A
 * null or empty input or id list returns the input unchanged, so an empty id list means no
 * filtering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLibrary.Extensions;
using SQLite;
using DSDataModels = GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels;

namespace GroundSchool.Core.QuestionFilter
{
	public class QuestionIdsCriteria : ICriteria
	{
		readonly int[] questionIds;
		
		public QuestionIdsCriteria(int[] questionIds)
		{
			this.questionIds = questionIds;	
		}
		
		public Question[] MeetCriteria(Question[] questions)
		{	
			if (questions == null || questions.Length == 0 || questionIds == null || questionIds.Length == 0) {
				return questions;
			}
			
			var allowedIds = new HashSet<int>(questionIds);
			return questions.Where(q => allowedIds.Contains(q.Id)).ToArray();
		}
	}
}
