/*
 * Declares saving and loading of one string value, with no key or id involved.
 */
namespace GroundSchool.Core.Unlock
{
    public interface IConfettiRepository
    {
        void Save(string confetti);
        string Load();
    }
}
