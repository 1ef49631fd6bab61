/*
 * A flag that is true while at least one requester holds it. Each requester counts once, however
 * many times it requests, and a single false request from that requester releases it.
 */
using System.Collections.Generic;

public class MultiUserBool
{
    private readonly HashSet<object> requesters = new();

    public static implicit operator bool(MultiUserBool mub)
    {
        return mub.requesters.Count > 0;
    }

    public void Request(bool isTrue, object requester)
    {
        if (isTrue)
        {
            requesters.Add(requester);
        }
        else
        {
            requesters.Remove(requester);
        }
    }
}
