/*
 * Singleton that creates one CUser in its constructor and exposes it as owner, so every caller
 * shares that player data.
 */
using UnityEngine;

//-------------------------------------------------------------------------
public class CUserManager : CSingleton<CUserManager>
{
    //-------------------------------------------------------------------------
    public CUserManager() : base()
    {
        this.owner = new CUser();
    }

    //-------------------------------------------------------------------------
    public CUser owner { get; private set; }
}
