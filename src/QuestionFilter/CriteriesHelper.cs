/*
 * Builds lists of filter criteria from the current session's settings and the unlock state.
 * Chapter-test mode filters by chapters plus the session's test, and other modes filter by ACS
 * code ids. A locked group adds DemoCriteria, and the image-reference option adds
 * ReferImagesCriteria. Each list holds its criteria in the order they are added.
 */
using System.Collections.Generic;
using System.Linq;
using GroundSchool.Core.Unlock;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;

namespace GroundSchool.Core.QuestionFilter
{
	public class CriteriesHelper
	{
		/// <summary>
		/// Demo selection uses NullCriteria and reads no session settings.
		/// </summary>
		public static ICriteria GetDemoCriteriaForQuestionSelection()
		{
			return new NullCriteria();
		}

		/// <summary>
		/// Picks chapter ids or ACS code ids to match the session's selection mode, so the ids
		/// handed to GetGenericCriteriaList fit the criterion it creates for that mode.
		/// </summary>
		public static List<ICriteria> GetCriteriaListForSelectedOptions()
		{
			if (SessionManager.Current.QuestionSelectionMode == QuestionSelectionMode.ChapterTestMode)
			{
				return GetGenericCriteriaList(SessionManager.Current.ChapterIds.ToArray());
			}
			else
			{
				return GetGenericCriteriaList(SessionManager.Current.AcsCodeIds.ToArray());
			}

		}

		/// <summary>
		/// Unlike the other builders, this adds no chapter, test or ACS criterion, only the demo,
		/// stack and image options.
		/// </summary>
		public static List<ICriteria> GetCriteriaListForQuestionSelection()
		{
			var criteries = new List<ICriteria>();
			if (!UnlockManager.Instance.IsCurrentGroupUnlocked) 
			{
				criteries.Add(new DemoCriteria());
			}
			
			criteries.Add(new StacksCriteria(SessionManager.Current.EnabledStacks.ToArray()));
			
			 if(SessionManager.Current.OnlyImageRelatedQuestions)
			{
				criteries.Add(new ReferImagesCriteria(SessionManager.Current.ImageReferVariant));
			}
			
			return criteries;
		}

		/// <summary>
		/// The image criterion is added only when both the session option and withReferImages are
		/// set; the stack number criterion always comes last.
		/// </summary>
		public static List<ICriteria> GetCriteriaListForStack(int stackNumber, bool withReferImages)
		{
			var criteries = new List<ICriteria>();
			if (SessionManager.Current.QuestionSelectionMode == QuestionSelectionMode.ChapterTestMode)
			{
				criteries.Add(new ChaptersAndTestCriteria(SessionManager.Current.ChapterIds.ToArray(), SessionManager.Current.TestId));	
			}
			else
			{
				criteries.Add(new AcsCodesCriteria(SessionManager.Current.AcsCodeIds));
			}

			if (SessionManager.Current.OnlyImageRelatedQuestions && withReferImages)
			{
				criteries.Add(new ReferImagesCriteria(SessionManager.Current.ImageReferVariant));
			}
			
			criteries.Add(new StackNumberCriteria(stackNumber));

			return criteries;
		}
		
		static List<ICriteria> GetGenericCriteriaList(int[] ids)
		{
			var criteries = new List<ICriteria>();
			if (SessionManager.Current.QuestionSelectionMode == QuestionSelectionMode.ChapterTestMode)
			{
				criteries.Add(new ChaptersAndTestCriteria(ids, SessionManager.Current.TestId));	
			}
			else
			{
				criteries.Add(new AcsCodesCriteria(ids));
			}
			
			if (!UnlockManager.Instance.IsCurrentGroupUnlocked) 
			{
				criteries.Add(new DemoCriteria());
			}
			
			criteries.Add(new StacksCriteria(SessionManager.Current.EnabledStacks.ToArray()));
			
			if(SessionManager.Current.OnlyImageRelatedQuestions)
			{
				criteries.Add(new ReferImagesCriteria(SessionManager.Current.ImageReferVariant));
			}
			
			return criteries;
		}
	}
}
