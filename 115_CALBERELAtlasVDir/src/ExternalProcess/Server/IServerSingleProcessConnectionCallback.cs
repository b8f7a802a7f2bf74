/*
 * Declares two callbacks on an untyped channel object, one that initializes it and one that checks
 * it, each returning a bool.
 */
using System;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public interface IServerSingleProcessConnectionCallback
    {
        bool InitializeChannel(Object a_channel);

        bool OnCheckChannel(Object a_channel);
    }
}
