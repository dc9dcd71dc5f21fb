/*
 * Declares one operation that updates the database from an UpdateConfig.
 */
namespace GroundSchool.Core.Network.Update
{
    public interface IDataUpdateMethod
    {
        void UpdateDatabase(UpdateConfig config);
    }
}
