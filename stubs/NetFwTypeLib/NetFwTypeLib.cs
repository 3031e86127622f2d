// Stand-in for the Windows Firewall type library (hnetcfg.dll, interop NetFwTypeLib): the interfaces and
// enums that 017's CustomInstaller calls. The firewall objects themselves are COM classes that only
// Windows has; here Activator.CreateInstance(Type.GetTypeFromCLSID(...)) fails as on a machine without
// the firewall service, and the custom actions go on without firewall rules.
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
	public enum NET_FW_IP_PROTOCOL_
	{
		NET_FW_IP_PROTOCOL_TCP = 6,
		NET_FW_IP_PROTOCOL_UDP = 17,
		NET_FW_IP_PROTOCOL_ANY = 256
	}

	public enum NET_FW_SCOPE_
	{
		NET_FW_SCOPE_ALL = 0,
		NET_FW_SCOPE_LOCAL_SUBNET = 1,
		NET_FW_SCOPE_CUSTOM = 2
	}

	[ComImport, Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface INetFwMgr
	{
		INetFwPolicy LocalPolicy { get; }
	}

	[ComImport, Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface INetFwPolicy
	{
		INetFwProfile CurrentProfile { get; }
	}

	[ComImport, Guid("174A0DDA-E9F9-449D-993B-21AB667CA456"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface INetFwProfile
	{
		bool UnicastResponsesToMulticastBroadcastDisabled { get; set; }
		INetFwOpenPorts GloballyOpenPorts { get; }
		INetFwAuthorizedApplications AuthorizedApplications { get; }
	}

	[ComImport, Guid("C0E9D7FA-E07E-430A-B19A-090CE82D92E2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface INetFwOpenPorts
	{
		void Add(INetFwOpenPort port);
		void Remove(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol);
	}

	[ComImport, Guid("E0483BA0-47FF-4D9C-A6D6-7741D0B195F7"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface INetFwOpenPort
	{
		string Name { get; set; }
		NET_FW_IP_PROTOCOL_ Protocol { get; set; }
		int Port { get; set; }
		NET_FW_SCOPE_ Scope { get; set; }
		bool Enabled { get; set; }
	}

	[ComImport, Guid("644EFD52-CCF9-486C-97A2-39F352570B30"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface INetFwAuthorizedApplications
	{
		void Add(INetFwAuthorizedApplication app);
		void Remove(string imageFileName);
	}

	[ComImport, Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface INetFwAuthorizedApplication
	{
		string Name { get; set; }
		string ProcessImageFileName { get; set; }
		NET_FW_SCOPE_ Scope { get; set; }
		bool Enabled { get; set; }
	}
}
