/*
 * Root of the servers JSON: the server groups and the minimum required mobile version.
 */
using System;

namespace galvaro.servers
{
	[Serializable]
	public class ServersJson
	{
	
	    public ServerGroup[] groups;
	    public int requiredMobileVersion;
	    
	}
}
