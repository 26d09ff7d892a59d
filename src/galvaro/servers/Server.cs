/*
 * Address of one server and its lobbies, as read from JSON.
 */
using System;

namespace galvaro.servers
{
	
  [Serializable]
  public class Server {

      public string ip;
      public Lobby[] lobbies;

  }
  
}
