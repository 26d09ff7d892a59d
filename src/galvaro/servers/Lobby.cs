/*
 * Port and hash of one lobby, as read from the servers JSON.
 */
using System;

namespace galvaro.servers
{
  
  [Serializable]
  public class Lobby {

      public int port;
      public string hash;

  }
  
}
