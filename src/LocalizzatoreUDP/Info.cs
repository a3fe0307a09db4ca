namespace LocalizzatoreUDP
{
	/// <summary>
	/// Struttura contenente le informazioni necessarie alla connessione tra più PC.
	/// </summary>
	public class Info
	{
		/// <summary>
		/// IndirizzoIP is the key matched on add and remove; NomeUtente gets overwritten.
		/// </summary>
		string indirizzoIP;
		string nomeUtente;

		/// <summary>
		/// Indirizzo IP associato al PC.
		/// </summary>
		public string IndirizzoIP { get => indirizzoIP; set => indirizzoIP = value; }

		/// <summary>
		/// Nome associato al PC.
		/// </summary>
		public string NomeUtente { get => nomeUtente; set => nomeUtente = value; }
	}
}
