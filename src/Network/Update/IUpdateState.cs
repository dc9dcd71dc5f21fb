/*
 * Declares the steps of an update: reachability check, download, database update, removal of the
 * update database, and audio update.
 */
using System.IO.Compression;
using System.Security.Cryptography;
 
namespace GroundSchool.Core.Network.Update
{
    public interface IUpdateState
    {
        void CheckReachability();
        void DownloadUpdate();
        void UpdateDatabase();
        void RemoveUpdateDatabase();
        void AudioUpdate();
    }
}
