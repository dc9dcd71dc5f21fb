/*
 * Declares stepping backward and forward through quizzes with HasNext and HasPrevious checks, and
 * rendering a quiz into a caller-chosen type T.
 */
namespace GroundSchool.Core 
{ 
    public interface IQuizIterator
    {
        bool HasNext();
        Quiz MoveNext();
        bool HasPrevious();
        Quiz MovePrevious();
    }

    public interface IQuizRenderer<T> 
    {
        T RenderQuiz(Quiz quiz);
    }
}
