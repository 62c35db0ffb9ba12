// Stand-in for the game's online peers (not rebuilt): no session is ever opened here.
using UnityEngine;

public class GameHost
{
    private bool sessionOpen;

    public void Deinitialize()
    {
        if (!sessionOpen) return;
        sessionOpen = false;
        Debug.Log("GameHost: session closed");
    }
}

public class GameClient
{
    private bool sessionOpen;

    public void Deinitialize()
    {
        if (!sessionOpen) return;
        sessionOpen = false;
        Debug.Log("GameClient: session closed");
    }
}
