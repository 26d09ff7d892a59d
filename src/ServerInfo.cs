/*
 * Holds the group, server and lobby chosen together for one connection.
 */
using galvaro.servers;
  
public class ServerInfo {

	public ServerGroup serverGroup;
	public Server server;
	public Lobby lobby;
	
	public ServerInfo(ServerGroup serverGroup, Server server, Lobby lobby) {
		this.serverGroup = serverGroup;
		this.server = server;
		this.lobby = lobby;
	}

}
