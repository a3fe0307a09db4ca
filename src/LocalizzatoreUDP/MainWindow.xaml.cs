using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows;

namespace LocalizzatoreUDP
{
	/// <summary>
	/// Finestra principale del programma.
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Both the listening port and the destination port of every send, so all peers must use
		/// the same value.
		/// </summary>
		const int portaUdpRicezione = 4100;
		/// <summary>
		/// Sending here works only because InviaMessaggio sets EnableBroadcast.
		/// </summary>
		const string indirizzoBroadcast = "10.0.255.255";
		/// <summary>
		/// Splits command from name; a name containing this character is cut at its first
		/// occurrence, because only the second piece is read.
		/// </summary>
		const char separatore = '|';
		/// <summary>
		/// While true, replies to NUOVO carry a placeholder instead of the name. Set false by
		/// btnRileva and back to true on every edit of the name.
		/// </summary>
		bool faseModificaNome = true;

		/// <summary>
		/// Il costruttore della classe.
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Aggiunge alla Lista di visualizzazione una nuova connessione o ne aggiorna una esistente.
		/// </summary>
		/// <param name="indirizzo"> indirizzo IP associato al PC. </param>
		/// <param name="utente"> nome utente associato al computer. </param>
		void AggiungiNuovaInfo(string indirizzo, string utente)
		{
			/////Variabile di controllo
			bool rimpiazzato = false;

			/////Elenco dei computer connessi
			foreach (Info i in elenco.Items)
			{
				////se tra gli elementi è presente un IP inviato allora sostituisco l'informazione esistente
				if (i.IndirizzoIP.Equals(indirizzo))
				{
					// Info raises no change notification, so the Refresh below is what shows the
					// new name.
					i.NomeUtente = utente;
					rimpiazzato = true;
					// Entries are unique per address because this method is the only one that adds
					// them, so the first match is the only one.
					break;
				}
			}

			/////Se l'indirizzo non è presente allora lo aggiungo alla lista
			if (!rimpiazzato)
				elenco.Items.Add(new Info()
				{
					IndirizzoIP = indirizzo,
					NomeUtente = utente
				});

			/////Aggiorno il contenuto della lista
			elenco.Items.Refresh();
		}

		/// <summary>
		/// Rimuove dall'elenco di computer connessi un elemento.
		/// </summary>
		/// <param name="indirizzo"> indirizzo IP associato al PC da rimuovere. </param>
		void RimuoviInfo(string indirizzo)
		{
			/////Scorrimento dell'elenco
			foreach (Info i in elenco.Items)
			{
				///// test per verificare se l'elemento da eliminare è presente
				if (i.IndirizzoIP.Equals(indirizzo))
				{
					elenco.Items.Remove(i);
					// Stop right after Remove; the enumeration must not continue over the modified
					// Items.
					break;
				}
			}

			elenco.Items.Refresh();
		}

		/// <summary>
		/// Elabora i dati ricevuti dell'UDP
		/// </summary>
		/// <param name="hostRemoto"> Informazioni sull'endpoint del computer remoto </param>
		/// <param name="messaggio"> Dati ricevuti </param>
		void ElaboraDatiRicevuti(IPEndPoint hostRemoto, string messaggio)
		{
			/////Estrapolazione dei dati dalla stringa di messaggio
			string[] argomenti = messaggio.Split(separatore);
			// ToUpper makes commands case-insensitive. Example: "nuovo|pc1" gives comando "NUOVO"
			// and utente "pc1".
			string comando = argomenti.Length > 0 ? argomenti[0].ToUpper() : "";
			// A message with no separator, such as "CHIUDI", gives an empty name.
			string utente = argomenti.Length > 1 ? argomenti[1] : "";

			/////Controllo del tipo di messaggio
			if (comando.Equals("NUOVO"))
			{
				/////Aggiunta dell'elemento alla lista
				AggiungiNuovaInfo(hostRemoto.Address.ToString(), utente);

				///// Discrimino il fatto che ti stiano richiedendo il tuo nome se è la prima volta che si lancia l'applicazione e non hai ancora scritto il nome
				string nomeRisposta = !faseModificaNome ? tbUtente.Text : "<Non disponibile>";

				/////Invio di un pacchetto di risposta
				InviaMessaggio(hostRemoto.Address, string.Concat("RISPOSTA", separatore, nomeRisposta));
			}
			else if (comando.Equals("RISPOSTA"))
			{
				/////Aggiunta dell'elemento alla lista
				AggiungiNuovaInfo(hostRemoto.Address.ToString(), utente);
			}
			else if (comando.Equals("CHIUDI"))
			{
				/////Rimozione dell'elemento dalla lista
				RimuoviInfo(hostRemoto.Address.ToString());
			}
		}

		/// <summary>
		/// Invia un messaggio UDP al destinatario contenente il testo specificato.
		/// </summary>
		/// <param name="destinatario"> Indirizzo IP del destinatario. </param>
		/// <param name="messaggio"> Testo del messaggio da inviare. </param>
		void InviaMessaggio(IPAddress destinatario, string messaggio)
		{
			/////Preparazione del modo per invio dati
			using (UdpClient invio = new UdpClient())
			{
				/////Abilitazione dell'invio all'indirizzo di broadcast
				invio.EnableBroadcast = true;

				/////Conversione del messaggio in byte
				byte[] bytesDaInviare = Encoding.UTF8.GetBytes(messaggio);

				/////Invio dei dati sulla specifica porta
				invio.Send(bytesDaInviare, bytesDaInviare.Length,
					new IPEndPoint(destinatario, portaUdpRicezione));
			}
		}

		/// <summary>
		/// Attiva l'ascoltatore di messaggi UDP.
		/// </summary>
		async void Ascolta()
		{
			///// Preparazione della variabile del client UDP dichiarandola nel suo utilizzo e distruzione nel suo eventuale uso
			using (UdpClient ascolto = new UdpClient(portaUdpRicezione))
			{
				while (true)
				{
					// A failed receive or processing error is swallowed and the loop waits for the
					// next packet. One bad datagram never stops listening.
					try
					{
						/////Attesa della ricezione di un pacchetto UDP
						UdpReceiveResult info = await ascolto.ReceiveAsync();
						// The continuation resumes on the UI thread that started Ascolta, so the
						// list and text box can be touched here directly.
						ElaboraDatiRicevuti(info.RemoteEndPoint, Encoding.UTF8.GetString(info.Buffer));
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Attiva/disattiva il bottone in base al fatto che il nome sia stato inserito.
		/// </summary>
		void ControllaBottone()
		{
			/////Gestione dell'attivazione del bottone
			if (btnRileva != null && tbUtente != null)
			{
				// Trimming keeps the button disabled for a name made only of spaces.
				string testo = tbUtente.Text.Trim();
				btnRileva.IsEnabled = testo.Length > 0;
			}
		}

		/////EVENTI

		/// <summary>
		/// Evento che permette di attivare/disattivare il pulsante in base al fatto che il nome utente sia scritto
		/// o meno.
		/// </summary>
		/// <param name="sender"> oggetto che ha generato l'evento. </param>
		/// <param name="e"> informazioni sull'evento. </param>
		private void tbUtente_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			//// Modifica la variabile d'ambito per permettermi di discriminare le risposte al momento della partenza visto che sto inserendo ancora il nome del client
			faseModificaNome = true;

			/////Controllo dell'attivazione del bottone
			ControllaBottone();
		}


		/// <summary>
		/// Evento che fa partire l'ascoltatore al caricamento dela finestra.
		/// </summary>
		/// <param name="sender"> oggetto che ha generato l'evento. </param>
		/// <param name="e"> informazioni sull'evento. </param>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Returns at the first await; listening then continues for the life of the window.
			Ascolta();
		}

		/// <summary>
		/// Evento che permette di ricercare altri PC in ascolto.
		/// </summary>
		/// <param name="sender"> oggetto che ha generato l'evento. </param>
		/// <param name="e"> informazioni sull'evento. </param>
		private void btnRileva_Click(object sender, RoutedEventArgs e)
		{
			//// Mette la finestra in una modalità in cui risponde con il nome inserito
			faseModificaNome = false;
			/////invia un messaggio in broadcast a tutta la rete
			InviaMessaggio(IPAddress.Parse(indirizzoBroadcast), 
				string.Concat("NUOVO", separatore, tbUtente.Text));
		}

		/// <summary>
		/// Evento che comunica agli altri PC la chiusura del programma.
		/// </summary>
		/// <param name="sender"> oggetto che ha generato l'evento. </param>
		/// <param name="e"> informazioni sull'evento. </param>
		private void Window_Closed(object sender, EventArgs e)
		{
			/////invia un messaggio di chiusura in broadcast
			InviaMessaggio(IPAddress.Parse(indirizzoBroadcast), "CHIUDI");
		}
	}
}
