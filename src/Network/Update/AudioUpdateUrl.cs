/*
 * Builds the query for one question's audio file: an audio flag of 1 plus the question id passed
 * through Audio.GetEncryptedId.
 */
using GroundSchool.Core.DataModels.UserDatabase;

namespace GroundSchool.Core.Network.Update
{
    public class AudioUpdateUrl : UpdateUrl
    {
        public AudioUpdateUrl(UpdateTask.AudioUpdateType audioUpdateType, int questionId)
        {
            AddParameter("audio", 1);
            AddParameter("qid", Audio.GetEncryptedId(questionId));
        }
    }
}
