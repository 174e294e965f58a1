// Stand-in for Photon PUN 1's PhotonTargets: who an RPC goes to.
public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	/// <summary>
	/// PUN's AllViaServer and AllBufferedViaServer are absent from this stub.
	/// </summary>
	OthersBuffered
}
