/*
 * Event data carrying the authenticated Player and an IsNew flag, both fixed when constructed.
 */
using System;

public class AuthenticatedEventArgs : EventArgs
{
  public AuthenticatedEventArgs(Player profile, bool isNew)
  {
    this.Player = profile;
    IsNew = isNew;
  }

  public Player Player
  {
    get;
    private set;
  }

  public bool IsNew
  {
    get;
    private set;
  }
}
