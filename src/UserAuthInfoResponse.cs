/*
 * SSH message carrying the user's answers; callers fill the list from GetResponses before the
 * message is sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Defines SSH_MSG_USERAUTH_INFO_RESPONSE message.
/// </summary>
[SshMessage("SSH_MSG_USERAUTH_INFO_RESPONSE", 61)]
internal sealed class UserAuthInfoResponse : EncoderBase
{
    /// <summary>
    /// Response array.
    /// </summary>
    private IList<string> responses;

    public UserAuthInfoResponse()
    {
        this.SetResponses(new List<string>());
    }

    public IList<string> GetResponses()
    {
        return this.responses;
    }

    private void SetResponses(IList<string> value)
    {
        this.responses = value;
    }

    protected override int ChunkLength
    {
        get { return -1; }
    }

    /// <summary>
    /// Writes a uint count, then each string in list order, so the list order is the order the
    /// server reads. RemoteCommand adds the answers sorted by entry index.
    /// </summary>
    protected override void Serialize()
    {
        this.Write((uint)this.GetResponses().Count);
        foreach (string response in this.GetResponses())
        {
            this.Write(response);
        }
    }
}
