/*
 * For a passed result with sound on, plays applause when the score is above 90, otherwise clapping
 * when more than 3 were solved, and nothing else.
 */
using CommonLibrary.Media;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;

namespace GroundSchool.Core
{
    public class ResultService
    {
        public static void PlaySoundIfNeeded(QuizResult quizResult)
        {
            if (!SessionManager.Current.SoundOn || !quizResult.IsPassed)
            {
                return;
            }

            if (quizResult.Score > 90)
            {
                DSSound.Play(Sounds.APPLAUSE);
            }
            else if (quizResult.Solved > 3)
            {
                DSSound.Play(Sounds.CLAP);
            }
        }
    }
}
