/*
 * Declares one operation that applies an audio update described by an UpdateConfig.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using GroundSchool.Core;
using SQLite;

namespace GroundSchool.Core.Network.Update 
{ 
    public interface IAudioUpdateMethod
    {
        void UpdateAudio(UpdateConfig updateConfig);
    }
}
